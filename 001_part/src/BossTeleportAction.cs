/*
 * Teleports the boss to a fixed position, or to a fixed world X with a random Y inside a viewport
 * band. In full mode it runs _teleportTimes jumps. Before each jump it waits until the out
 * animation's finish callback sets _finishedTeleporting, then places the boss and pauses. It
 * replays the out animation after every jump except the last. With _justTeleportIn it places the
 * boss once and plays the in animation without waiting. FinishAction runs when either path ends.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "TeleportAction", menuName = "BossAction/Move/Teleport")]
public class BossTeleportAction : BossAction
{
  [SerializeField]
  private bool _justTeleportIn;

  [SerializeField]
  private bool _flipSpriteOnFirst = true;

  [SerializeField]
  private float _teleportXPositions;

  [SerializeField]
  private float _teleportYMin;

  [SerializeField]
  private float _teleportYMax = 1f;

  [SerializeField]
  private float _minimumTeleportDistance = 0.2f;

  [SerializeField]
  private int _teleportTimes;

  [SerializeField]
  private float _delayToNextTeleport;

  [SerializeField]
  private bool _useFixedPosition;

  [SerializeField]
  private Vector3 _fixedPosition;

  [SerializeField]
  private string _inAnimation = "LuchanukiTeleportInAnim";

  [SerializeField]
  private string _outAnimation = "LuchanukiTeleportOutAnim";

  [SerializeField]
  private string _startIfIgnoreInAnimation = "LuchanukiTeleportFromIdleAnim";

  [SerializeField]
  private string _teleportBoolParam = "Teleporting";

  [SerializeField]
  private bool _stayInTeleportingState;

  private bool _finishedTeleporting;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    if (!_justTeleportIn) {
      boss.AnimatorManager.RegisterOnFinishAnimation(_outAnimation, FinishTeleporting);

      boss.AnimatorManager.Play(_startIfIgnoreInAnimation);
      boss.AnimatorManager.SetBool(_teleportBoolParam, !_useFixedPosition);

      // Cleared before the loop so a flag left over from an earlier run cannot release the first
      // wait.
      _finishedTeleporting = false;

      // Starts far below any viewport value, so the first jump is never adjusted.
      float previousYposition = float.MinValue;

      for (int i = 0; i < _teleportTimes; i++) {
        while (!_finishedTeleporting) {
          yield return null;
        }

        if ((_flipSpriteOnFirst && i == 0)) {
          foreach (var rend in boss.gameObject.GetComponentsInChildren<SpriteRenderer>(true)) {
            rend.flipX = true;
          }
        }

        _finishedTeleporting = false;

        float randomY = Random.Range(_teleportYMin, _teleportYMax);

        // If the new Y is too close to the previous one, it shifts by the minimum distance up or
        // down at random, and moves twice as far the other way if that leaves the band. Example:
        // with band 0 to 1, distance 0.2 and previous 0.9, a roll of 0.95 shifted up gives 1.15,
        // so it becomes 0.75.
        if (Mathf.Abs(randomY - previousYposition) < _minimumTeleportDistance) {
          int randomOffset = Random.Range(0, 2) * 2 - 1;
          
          randomY += _minimumTeleportDistance * randomOffset;

          if (randomY > _teleportYMax || randomY < _teleportYMin) {
            randomY += 2 * -randomOffset * _minimumTeleportDistance;
          }
        }

        previousYposition = randomY;

        float yPosition = Camera.main.ViewportToWorldPoint(new Vector3(0,
            randomY,
            0)).y;

        boss.gameObject.transform.position = _useFixedPosition
            ? _fixedPosition
            : new Vector3(_teleportXPositions, yPosition, 0f);

        boss.gameObject.transform.SetRotationZ(0f);

        yield return new WaitForSeconds(_delayToNextTeleport);

        // There is no out animation after the last jump because nothing waits for it.
        if (i < _teleportTimes - 1) {
          boss.AnimatorManager.Play(_outAnimation);
        }
      }

      if (!_stayInTeleportingState) {
        boss.AnimatorManager.SetBool(_teleportBoolParam, false);
      }
    }
    else {
      float yPosition = Camera.main.ViewportToWorldPoint(new Vector3(0,
          Random.Range(_teleportYMin, _teleportYMax),
          0)).y;

      boss.gameObject.transform.position = _useFixedPosition
          ? _fixedPosition
          : new Vector3(_teleportXPositions, yPosition, 0f);
      boss.AnimatorManager.Play(_inAnimation);
      boss.AnimatorManager.SetBool(_teleportBoolParam, false);
    }

    FinishAction();
  }

  public void FinishTeleporting() {
    _finishedTeleporting = true;
  }

  protected override bool SkipAction(BossEnemy boss) {
    // Each pass overwrites the position, so only the last random placement remains, and its Y can
    // fall anywhere in the full viewport height.
    for (int i = 0; i < _teleportTimes; i++) {
      float yPosition = Camera.main.ViewportToWorldPoint(new Vector3(0,
          Random.Range(0, 1f),
          0)).y;

      boss.gameObject.transform.position = new Vector3(_teleportXPositions, yPosition, 0f);
    }

    FinishAction();
    return true;
  }
}
