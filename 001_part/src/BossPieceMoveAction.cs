/*
 * Runs a piece move through the boss's MoveManager and finishes through its callback. The config's
 * Boss is set before moving or skipping. Skipping stops a started move, jumps it to its end and
 * finishes at once.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "MovePieceAction", menuName = "BossAction/Move/PieceMoveAction")]
public class BossPieceMoveAction : BossAction
{
  [SerializeField]
  private BossPieceMoveConfig _config;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    _config.Boss = boss;
    boss.MoveManager.MovePiece(_config, FinishAction);
    yield return null;
  }

  protected override bool SkipAction(BossEnemy boss) {
    if (IsStarted) {
      boss.MoveManager.StopMovePiece(_config);
    }

    _config.Boss = boss;
    boss.MoveManager.SkipMovePiece(_config);
    FinishAction();
    return true;
  }
}
