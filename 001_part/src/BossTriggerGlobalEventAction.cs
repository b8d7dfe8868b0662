/*
 * Boss action that waits one frame, triggers the configured global event with itself as the
 * sender, and finishes; skipping before start triggers the event immediately.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "BossTriggerGlobalEvent", menuName = "BossAction/Util/TriggerGlobalEvent")]
public class BossTriggerGlobalEventAction : BossAction
{
    [SerializeField] 
    private GlobalEvent globalEvent;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        yield return null;
        globalEvent.Trigger(this);
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            globalEvent.Trigger(this);
        }
        
        FinishAction();
        return true;
    }
}
