/*
 * Deals damage on physical 2D collisions. When this object collides with something whose layer is
 * in _layerToDoDamage while damage is active, it finds a DamageableBehaviour on that object or its
 * parent. It then hands that component a DamageInfo built from the serialized damage, source and
 * attack type, with the Collision2D attached.
 */
using UnityEngine;

public class DamageOnCollisionBehaviour : MonoBehaviour
{
    [SerializeField]
    private LayerMask _layerToDoDamage;
    [SerializeField]
    private int _damage;
    [SerializeField]
    private AttackType _attackType;
    [SerializeField]
    private bool _damageActive;
    [SerializeField]
    private GameObject _from;

    public int Damage { get { return _damage; } }

    public void SetDamageActive(bool value)
    {
        _damageActive = value;
    }

    public GameObject From()
    {
        return _from;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Both checks must pass. Inactive damage or a layer outside the mask ignores the collision
        // entirely.
        if (CheckLayerIsInLayersToDamage(collision.gameObject.layer) && _damageActive)
        {
            var damageableBehaviour = DamageableBehaviour.TryGetDamageableBehaviourSelfThenParent(collision.gameObject);
            if (damageableBehaviour == null)
            {
                return;
            }

            DoDamage(damageableBehaviour, collision);
        }
    }

    private bool CheckLayerIsInLayersToDamage(int layer)
    {
        // Tests whether the layer's bit is set: OR-ing the bit in leaves the mask unchanged only
        // if it was already there. Example: mask 0b1010 with layer 3 gives 8, and 10 | 8 = 10, so
        // true. Layer 2 gives 4, and 10 | 4 = 14 ≠ 10, so false.
        return _layerToDoDamage.value == (_layerToDoDamage.value | (1 << layer));
    }

    private void DoDamage(DamageableBehaviour damageableBehaviour, Collision2D collision)
    {
        DamageInfo damageInfo = DamageInfo.CreateDamageInfo(_damage, _from, gameObject, _attackType);
        // Attaching the collision lets damage handlers read contact points, as
        // BulletSpawnerOnDie's collision branch does.
        damageInfo.SetCollisionInfo(collision);

        damageableBehaviour.ProcessDamageLogic(damageInfo);
    }
}
