/*
 * Boss action that waits one frame and then finishes, or finishes immediately when skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DoNothing", menuName = "BossAction/Util/DoNothing")]
public class BossDoNothingAction : BossAction
{
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        yield return null;
        
        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        FinishAction();
        return true;
    }
}
