/*
 * Enables or disables every Collider2D on the boss and its children, including inactive ones, then
 * finishes at once. Skipping applies the same setting, so both paths leave the colliders in the
 * same state.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "SetColisionAction", menuName = "BossAction/Util/SetColisionAction")]
public class BossSetColisionAction : BossAction
{
  [SerializeField]
  private bool _enabled;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    foreach (var colisions in boss.gameObject.GetComponentsInChildren<Collider2D>(true)) {
      colisions.enabled = _enabled;
    }

    FinishAction();
    yield return null;
  }

  protected override bool SkipAction(BossEnemy boss) {
    foreach (var colisions in boss.gameObject.GetComponentsInChildren<Collider2D>(true)) {
      colisions.enabled = _enabled;
    }

    FinishAction();
    return true;
  }
}
