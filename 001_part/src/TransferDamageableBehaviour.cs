/*
 * Passes damage on to other damageables instead of taking it here. Each call prunes the target
 * list, may ignore attackers that carry NonStrikeableShot, marks this object as the damaged one,
 * adds the flat extra damage and clamps the result to _maxHitDamage. It then picks receivers among
 * the targets that are not immortal by TransferPriority and runs their damage logic with the same
 * DamageInfo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TransferDamageableBehaviour : DamageableBehaviour
{
    [SerializeField] private List<DamageableBehaviour> _damageableBehavioursToTransfer;
    [SerializeField] private TransferPriority _transferPriority;
    [SerializeField] private bool _transferWhenAllIsImmortal;
    [SerializeField] private bool _ignoreNonStrikeableShots;
    [SerializeField] private int _transferAditionalDamage;

    public VoidGameEvent OnIgnoreNonStrikeableShot;
    public VoidGameEvent OnTransferDamage;
    
    public override bool ProcessDamageLogic(DamageInfo damageInfo)
    {
        bool isDamaged = false;
        // The loop runs backwards so that RemoveAt does not skip the entry after a removed one;
        // pruned entries stay gone until they are added again with
        // AddDamageableBehaviourToTransfer.
        for (int i = _damageableBehavioursToTransfer.Count - 1; i >= 0; i--)
        {
            if (_damageableBehavioursToTransfer[i] == null || !_damageableBehavioursToTransfer[i].isActiveAndEnabled ||
                _damageableBehavioursToTransfer[i].IsDie)
            {
                _damageableBehavioursToTransfer.RemoveAt(i);
            }
        }
        
        if (_damageableBehavioursToTransfer.Count == 0)
        {
            Debug.LogError("Try Damage in TransferDamageableBehaviour Without _damageableBehavioursToTransfer");
            return isDamaged;
        }

        if (_ignoreNonStrikeableShots && damageInfo.Attacker.GetComponent<NonStrikeableShot>() != null)
        {
            OnIgnoreNonStrikeableShot.Trigger();
            return isDamaged;
        }
        
        damageInfo.SetDamagedInfo(gameObject);

        // The extra damage is added before the clamp. Example: damage 3, extra 2 and a max of 4
        // give 5, which is clamped to 4. A _maxHitDamage of 0 or less turns the clamp off.
        if (_transferAditionalDamage != 0)
        {
            damageInfo.SetAttackInfo(damageInfo.Damage + _transferAditionalDamage,
                damageInfo.Attacker,
                damageInfo.DamageSource,
                damageInfo.AttackType);
        }
        
        if (_maxHitDamage > 0 && damageInfo.Damage > _maxHitDamage)
        {
            damageInfo.SetAttackInfo(_maxHitDamage,
                damageInfo.Attacker,
                damageInfo.DamageSource,
                damageInfo.AttackType);
        }

        List<DamageableBehaviour> damageablesToTransfer = new List<DamageableBehaviour>();
        switch (_transferPriority)
        {
            case TransferPriority.HIGH_HP:
                // Find returns null when every target is immortal; the null is removed further
                // down. Targets with equal Hp keep their list order because OrderByDescending is
                // stable.
                damageablesToTransfer.Add(_damageableBehavioursToTransfer.OrderByDescending(x => x.Hp).ToList().Find(x => !x.Immortal));
                break;
            case TransferPriority.LOWER_HP:
                damageablesToTransfer.Add(_damageableBehavioursToTransfer.OrderBy(x => x.Hp).ToList().Find(x => !x.Immortal));
                break;
            case TransferPriority.ALL:
                damageablesToTransfer = _damageableBehavioursToTransfer.FindAll(x => !x.Immortal);
                break;
            case TransferPriority.ANYONE:
                // ANYONE takes the first target in list order that is not immortal; the pick is
                // not random.
                damageablesToTransfer.Add(_damageableBehavioursToTransfer.Find(x=>!x.Immortal));
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        // This drops the null that a single-target priority adds when no target qualified.
        damageablesToTransfer = damageablesToTransfer.FindAll(x => x != null);
        
        if (_transferWhenAllIsImmortal && damageablesToTransfer.Count == 0)
        {
            // As a fallback the first target receives the damage even though it is immortal; its
            // own ProcessDamageLogic then decides the result.
            damageablesToTransfer.Add(_damageableBehavioursToTransfer[0]);
        }

        
        if (damageablesToTransfer.Count > 0)
        {
            OnTransferDamage.Trigger();
            foreach (DamageableBehaviour damageableBehaviour in damageablesToTransfer)
            {
                // Every receiver gets the same DamageInfo instance.
                damageableBehaviour.ProcessDamageLogic(damageInfo);
            }
            // The result is true whenever the damage was passed on, whatever the receivers
            // returned.
            isDamaged = true;
        }

        return isDamaged;
    }

    public void AddDamageableBehaviourToTransfer(DamageableBehaviour damageableBehaviourToTransfer)
    {
        // Null is ignored, but duplicates are kept, so under ALL a target added twice is damaged
        // twice.
        if (damageableBehaviourToTransfer != null)
        {
            _damageableBehavioursToTransfer.Add(damageableBehaviourToTransfer);
        }
    }
    
    public enum TransferPriority
    {
        HIGH_HP,
        LOWER_HP,
        ALL,
        ANYONE
    }
}
