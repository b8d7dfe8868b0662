/*
 * Hands a configured move to the boss's MoveManager, which calls FinishAction when done. Skipping
 * stops a started move, jumps it to its end state and finishes at once.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "MoveAction", menuName = "BossAction/Move/MoveAction")]
public class BossMoveAction : BossAction
{
  [SerializeField]
  protected BossMoveConfig _moveConfig;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    boss.MoveManager.Move(_moveConfig, FinishAction);
    yield return null;
  }

  protected override bool SkipAction(BossEnemy boss) {
    if (IsStarted) {
      boss.MoveManager.StopMove(_moveConfig);
    }

    boss.MoveManager.SkipMove(_moveConfig);
    FinishAction();
    return true;
  }
}
