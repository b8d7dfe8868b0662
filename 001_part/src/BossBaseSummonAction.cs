/*
 * Abstract base for summon actions that stores which summon stage should end the action.
 */
using UnityEngine;

public abstract class BossBaseSummonAction : BossAction
{
  public enum FinishWhen
  {
    StartSummon,
    FinishSummon,
    DestroySummon
  }

  [SerializeField]
  protected FinishWhen _onFinishWhen = FinishWhen.FinishSummon;
}
