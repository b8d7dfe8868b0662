/*
 * Lets strike and damage callbacks fire a VoidGameEvent chosen by attack type, read from
 * StrikeInfo.AtkType or DamageInfo.AttackType.
 */
using System.Collections.Generic;
using UnityEngine;

public class CondicionalAttackTypeVoidGameEvent : MonoBehaviour
{
    [SerializeField]
    private List<CondicionalAttackTypeVoidEvent> _condicionalAttackTypeEvents;

    public void TriggerCondicinalAttackTypeEventByStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
    {
        TriggerCondicinalAttackTypeEvent(strikeInfo.AtkType);
    }

    public void TriggerCondicinalAttackTypeEventByDamage(DamageInfo damageInfo)
    {
        TriggerCondicinalAttackTypeEvent(damageInfo.AttackType);
    }

    public void TriggerCondicinalAttackTypeEvent(AttackType value)
    {
        // Find returns the first entry with that type, so later duplicates never fire; with no
        // match it returns null and nothing triggers.
        var eventCheck = _condicionalAttackTypeEvents.Find(x => x.AttackType == value);
        eventCheck?.Events.Trigger();
    }
}

[System.Serializable]
public class CondicionalAttackTypeVoidEvent
{
    public AttackType AttackType;
    public VoidGameEvent Events;
}
