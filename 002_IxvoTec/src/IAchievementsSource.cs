/*
 * Base component for achievement back ends: initialize with a user, then process or clear events
 * asynchronously.
 */
using UniRx.Async;
using UnityEngine;

public abstract class IAchievementsSource : MonoBehaviour
{
    public abstract void Initialize(AchievementsBaseUser user);
    public abstract UniTask Process(AchievementsEvent achievementEvent);
    public abstract UniTask Clear(AchievementsEvent achievementEvent);
}
