using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keyed events of a boss, fired by BossEventTriggerAction, in the same form as AnimatorManager's
/// animation frame events.
/// </summary>
public class BossEventManager : MonoBehaviour
{
    [SerializeField] private List<AnimatorFrameEvents> _events = new List<AnimatorFrameEvents>();

    public void ExecuteEvent(string key)
    {
        // Only the first entry with a matching key fires. An unknown key does nothing.
        _events.Find(x => x.EventKey.Equals(key))?.Events.Trigger();
    }
}
