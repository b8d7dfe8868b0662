/*
 * Boss action that runs one nested action ExecutionNumber times in sequence, awaiting each run,
 * then finishes. A zero count or a missing action logs an error and finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossRepeatAction", menuName = "BossAction/Util/BossRepeatAction")]
public class BossRepeatAction : BossAction
{
    public int ExecutionNumber;
    public BossAction ActionToRepeat;
    
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        if (ExecutionNumber == 0)
        {
            Debug.LogError("Trying Execute Boss Repeat Action Without ExecutionNumber 0 value! ScriptableName: " + this.name);
            FinishAction();
            yield break;
        }
        if (ActionToRepeat == null)
        {
            Debug.LogError("Trying Execute Boss Repeat Action Without ActionToRepeat Definition! ScriptableName: " + this.name);
            FinishAction();
            yield break;
        }

        // A negative ExecutionNumber passes the zero check, but the loop body never runs, so the
        // action just finishes.
        for (int i = 0; i < ExecutionNumber; i++)
        {
            yield return ActionToRepeat.Execute(boss);
        }
        
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted && ActionToRepeat != null)
        {
            // Skipping skips the nested action once, not once per repetition.
            ActionToRepeat.Skip(boss);
        }
        
        FinishAction();
        return true;
    }
}
