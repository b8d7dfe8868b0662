/*
 * Boss action that finishes only when the configured global event fires. It registers a temporary
 * listener whose response unregisters itself and calls FinishAction; skipping finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossWaitForGlobalEvent", menuName = "BossAction/Util/BossWaitForGlobalEvent")]
public class BossWaitForGlobalEventAction : BossAction
{
    public GlobalEvent GlobalEvent;
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        var listener = new GlobalEventListener()
        {
            Event = GlobalEvent
        };
        
        GlobalEvent.AddListener(listener);
        listener.Response.AddListener(info =>
        {
            // Unregistering on the first response makes the action complete only once per run.
            GlobalEvent.RemoveListener(listener);
            listener.Response.RemoveAllListeners();
            FinishAction();
        });
        
        yield return new WaitForEndOfFrame();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        FinishAction();
        return true;
    }
}
