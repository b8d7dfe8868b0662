/*
 * Deals damage through ContactBehaviour's overlap-based contact system instead of physics
 * callbacks. It supplies the overlap query from its own box or circle collider, filtered by the
 * inherited _layer. For each reported contact it damages the DamageableBehaviour found on the
 * other object or its parent, as long as damage is active. Setup lets spawning code replace the
 * damage amount, layer mask and source object at runtime. No collision data is attached, unlike
 * DamageOnCollisionBehaviour.
 */
using UnityEngine;

public class DamageOnTriggerBehaviour : ContactBehaviour
{
    [SerializeField]
    private int _dmg;
    [SerializeField]
    private bool _damageActive;
    [SerializeField]
    private AttackType _attackType;

    /// <summary>
    /// Not serialized, so it is only set through Setup. Until then From() returns null.
    /// </summary>
    protected GameObject _from;

    public int Damage { get { return _dmg; } }

    protected override void Awake()
    {
        base.Awake();

        // The colliders are looked up after base.Awake, so OverlapArea can choose whichever shape
        // is present.
        _boxCollider = GetComponent<BoxCollider2D>();
        _circleCollider = GetComponent<CircleCollider2D>();
    }

    public void SetDamageActive(bool value)
    {
        _damageActive = value;
    }

    public GameObject From()
    {
        return _from;
    }

    public void Setup(int dmg, LayerMask layer, GameObject from)
    {
        _dmg = dmg;
        _layer = layer;
        _from = from;
    }

    /// <summary>
    /// Writes hits into the inherited _results buffer and returns how many were written. A box
    /// collider is used in preference to a circle. With neither, it reports 0 hits.
    /// </summary>
    protected override int OverlapArea()
    {
        if (_boxCollider != null)
        {
            return Physics2D.OverlapAreaNonAlloc(_boxCollider.bounds.min, _boxCollider.bounds.max, _results, _layer);
        }
        else if (_circleCollider != null)
        {
            // The circle query uses the collider's bounds centre and its radius field.
            return Physics2D.OverlapCircleNonAlloc(_circleCollider.bounds.center, _circleCollider.radius, _results, _layer);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Contacts are ignored while damage is inactive. Contacts with objects that have no
    /// DamageableBehaviour on themselves or a parent do nothing.
    /// </summary>
    public override void OnDoContact(ContactBehaviour other)
    {
        if (_damageActive)
        {
            var damageableBehaviour = DamageableBehaviour.TryGetDamageableBehaviourSelfThenParent(other.gameObject);
            if (damageableBehaviour == null)
            {
                return;
            }

            DoDamage(damageableBehaviour);
        }
    }

    private void DoDamage(DamageableBehaviour damageableBehaviour)
    {
        DamageInfo damageInfo = DamageInfo.CreateDamageInfo(_dmg, _from, gameObject, _attackType);

        damageableBehaviour.ProcessDamageLogic(damageInfo);
    }
}
