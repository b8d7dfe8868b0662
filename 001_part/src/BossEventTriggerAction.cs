/*
 * Boss action that fires a named event on the boss's event manager and finishes. A missing key or
 * missing manager is logged as an error, but the action still finishes.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "BossEventTrigger", menuName = "BossAction/Util/BossEventTrigger")]
public class BossEventTriggerAction : BossAction
{
    public string EventKey;
    public bool DoEventOnSkip;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        if (string.IsNullOrEmpty(EventKey))
        {
            Debug.LogError("Trying Execute Boss Event Without EventKey Definition!");
            FinishAction();
            yield break;
        }

        if (boss.EventManager != null)
        {
            boss.EventManager.ExecuteEvent(EventKey);
        }
        else
        {
            Debug.LogError("Trying Execute Boss Event Without Boss Event Manager on the boss gameobject!");
        }
        
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        // Skipping fires the event only when DoEventOnSkip is set, the action has not started, a
        // key is given and the manager exists.
        if (DoEventOnSkip && !IsStarted && !string.IsNullOrEmpty(EventKey) && boss.EventManager != null)
        {
            boss.EventManager.ExecuteEvent(EventKey);
        }
        
        FinishAction();
        return true;
    }
}
