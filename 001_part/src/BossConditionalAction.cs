/*
 * Boss action that reads a boolean global event and runs one of two nested actions, finishing
 * after the chosen one completes; skipping before start skips the chosen branch instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossConditionalAction", menuName = "BossAction/Util/BossConditionalAction")]
public class BossConditionalAction : BossAction
{
    [SerializeField] private BossAction _onIsTrueAction;
    [SerializeField] private BossAction _onIsFalseAction;
    [SerializeField] private BooleanGlobalEvent _event;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        // The branch is picked once when the action runs, so later changes to the event do not
        // switch it mid-run.
        var action = _event.IsActivate() ? _onIsTrueAction:_onIsFalseAction;
        yield return action.Execute(boss);
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            var action = _event.IsActivate() ? _onIsTrueAction:_onIsFalseAction;
            action.Skip(boss);
        }
        
        FinishAction();
        return true;
    }
}
