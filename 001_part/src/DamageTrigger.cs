/*
 * A base for damage-dealing triggers. Each collider reported by the inherited OnTrigger event is
 * looked up for a DamageableBehaviour, and one that is found receives a DamageInfo built from this
 * trigger's damage, attack type and source. The source is this object itself unless SetFrom
 * assigned another.
 */
using System.Linq;
using UnityEngine;

public abstract class DamageTrigger : CustomTrigger
{
    [SerializeField]
    protected int           _damage = 1;
    
    [SerializeField]
    private AttackType      _attackType;
    
    protected GameObject    _from;
    
    public int Damage { get { return _damage; } }

    /// <summary>
    /// Returns the object credited with the damage. A null _from, whether never set, cleared
    /// through SetFrom(null) or destroyed, falls back to this trigger's own object.
    /// </summary>
    public GameObject From()
    {
        if(_from == null)
        {
            return gameObject;
        }
        return _from;
    }
    
    public void SetFrom(GameObject from)
    {
        _from = from;
    }
    
    protected override void Awake()
    {
        OnTrigger.Register(OnTriggerCollider);
        base.Awake();
    }

    private void OnTriggerCollider(Collider2D other)
    {
        var damageableBehaviour = DamageableBehaviour.TryGetDamageableBehaviourSelfThenParent(other.gameObject);

        // Colliders for which the lookup finds no DamageableBehaviour are ignored.
        if(damageableBehaviour == null)
        {
            return;
        }

        DoDamage(damageableBehaviour, other);
    }

    private void DoDamage(DamageableBehaviour damageableBehaviour, Collider2D collider)
    {
        // From() and this trigger's own object are passed separately, so the credited source and
        // the hitting object can differ.
        var damageInfo = DamageInfo.CreateDamageInfo(_damage, From(), gameObject, _attackType);
        damageableBehaviour.ProcessDamageLogic(damageInfo);
    }
}
