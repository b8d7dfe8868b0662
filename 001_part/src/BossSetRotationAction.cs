/*
 * Sets the boss's rotation to the configured Z angle with X and Y zeroed, then finishes at once;
 * skipping applies the same rotation.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "RotateAction", menuName = "BossAction/Move/RotateAction")]
public class BossSetRotationAction : BossAction
{
  [SerializeField]
  private float _rotation;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    boss.transform.eulerAngles = Vector3.zero.WithZ(_rotation);

    FinishAction();
    yield return null;
  }

  protected override bool SkipAction(BossEnemy boss) {
    boss.transform.eulerAngles = Vector3.zero.WithZ(_rotation);

    FinishAction();
    return true;
  }
}
