/*
 * Base component for analytics back ends: initialize with a user, then process events.
 */
using UniRx.Async;
using UnityEngine;

public abstract class IAnalyticsSource : MonoBehaviour
{
    public abstract void Initialize(AnalyticsUser user);
    public abstract UniTask Process(AnalyticsInformation analyticsInformation);
}
