/*
 * Boss action that runs its nested actions one after another, awaiting each before the next
 * starts, and finishes after the last. Skipping before start skips every nested action in list
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossExecuteListAction", menuName = "BossAction/Util/BossExecuteListAction")]
public class BossExecuteListAction : BossAction
{
    public List<BossAction> Actions;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        // An empty list logs an error and finishes without waiting.
        if (Actions.Count == 0)
        {
            Debug.LogError("Trying Execute Boss Repeat Action Without Actions Definition! ScriptableName: " + this.name);
            FinishAction();
            yield break;
        }

        for (int i = 0; i < Actions.Count; i++)
        {
            // Yielding the nested coroutine makes this routine resume only after that action's
            // routine ends.
            yield return Actions[i].Execute(boss);
        }
        
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                Actions[i].Skip(boss);
            }
        }
        
        FinishAction();
        return true;
    }
}
