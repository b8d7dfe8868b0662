/*
 * Boss action that tells the boss to stop its other running routines, passing itself as the one to
 * keep, then finishes.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "BossStopAll", menuName = "BossAction/Util/StopAll")]
public class BossStopAllRoutinesAction : BossAction
{
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        boss.StopAllExcept(this);
        FinishAction();

        yield return null;
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            boss.StopAllExcept(this);
        }
        
        FinishAction();
        return true;
    }
}
