/*
 * Hands this action's tanouken definitions to the boss's BossTanoukenController, plays the
 * configured boss animation and finishes when that animation ends. Skipping finishes at once
 * without playing the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BossSummonTanouken", menuName = "BossAction/Summon/Tanouken")]
public class BossSummonTanoukenAction : BossBaseSummonAction
{
  [SerializeField]
  private string _animation = "LuchanukiShootAnim";

  [SerializeField]
  private List<TanoukenDefinition> _tanoukenDefinitions;

  protected override IEnumerator ExecuteAction(BossEnemy boss) {
    // ReleaseTanouken spawns from whichever list was stored last, so this call sets what the next
    // release uses.
    boss.GetComponent<BossTanoukenController>().StoreDefinition(_tanoukenDefinitions);

    // If the state cannot be registered, the action ends at once so the routine goes on.
    if (!boss.AnimatorManager.RegisterOnFinishAnimation(_animation, FinishCallback)) {
      Debug.LogError("Don't can find boss Animation State " + _animation + " ! ScriptableObject: " + name);
      FinishAction();
      yield break;
    }
    boss.AnimatorManager.Play(_animation);
    yield return null;
  }

  protected override bool SkipAction(BossEnemy boss) {
    bool hasCoroutine = IsStarted;

    FinishAction();
    return true;
  }

  private void FinishCallback() {
    FinishAction();
  }
}
