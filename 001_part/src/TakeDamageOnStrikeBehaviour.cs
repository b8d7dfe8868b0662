/*
 * Turns a strike into damage. It finds the DamageableBehaviour on or above the struck body, builds
 * a DamageInfo carrying the fixed _damageCount with the striking object as both attacker and
 * source, and runs that damageable's damage logic. The two-argument overload also raises
 * OnStrikeEvent afterwards.
 */
using UnityEngine;

public class TakeDamageOnStrikeBehaviour : MonoBehaviour
{
    [SerializeField] private int _damageCount = 1;

    public OnStrikeGameEvent OnStrikeEvent = new OnStrikeGameEvent();

    public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        OnStrike(strikeInfo);
        OnStrikeEvent.Setup(strikeObject, strikeInfo);
        OnStrikeEvent.Trigger();
    }

    public void OnStrike( StrikeInfo strikeInfo)
    {
        // When inactive or disabled, no damage is dealt, but the two-argument overload still
        // raises OnStrikeEvent.
        if (!isActiveAndEnabled) return;
        
        DamageableBehaviour damageableBehaviour = strikeInfo.To.Body.GetComponentInParent<DamageableBehaviour>();
        if (damageableBehaviour != null)
        {
            DamageInfo damageInfo = CreateDamageInfoByStrike(strikeInfo);
            damageableBehaviour.ProcessDamageLogic(damageInfo);
        }
        else
        {
            Debug.LogWarning("Don't was possible localize DamageableBehaviour on Strike Object! " +
                             "StrikeObject: " + strikeInfo.To.Body.name +
                             " StrikeFrom: " + strikeInfo.From.name);
        }
    }

    private DamageInfo CreateDamageInfoByStrike(StrikeInfo strikeInfo)
    {
        DamageInfo damageInfo = DamageInfo.CreateDamageInfo(_damageCount,
            strikeInfo.From, strikeInfo.From, strikeInfo.AtkType);
        
        damageInfo.SetStrikeInfo(strikeInfo);

        return damageInfo;
    }
}
