/*
 * When the object's DamageableBehaviour reports death, spawns a bullet from _spawnObject at this
 * object, makes the damage's attacker the bullet's owner, and launches it using the first kind of
 * data the DamageInfo carries. Strike info wins over speed info, which wins over collision info.
 * If none of the three is present, the bullet is spawned and owned but not launched.
 */
using UnityEngine;

[RequireComponent(typeof(DamageableBehaviour))]
public class BulletSpawnerOnDie : MonoBehaviour
{
    [SerializeField]
    protected BulletSpawner _spawnObject;
    [SerializeField]
    protected bool _spawnEnabled = true;

    private DamageableBehaviour _damageableBehaviour;

    /// <summary>
    /// Registration happens in Awake, so OnDie is connected once for the component's lifetime.
    /// RequireComponent ensures GetComponent finds a DamageableBehaviour.
    /// </summary>
    private void Awake()
    {
        _damageableBehaviour = GetComponent<DamageableBehaviour>();
        _damageableBehaviour.OnDie.Register(OnDie);
    }

    public void SetSpawnEnabled(bool spawnEnabled)
    {
        _spawnEnabled = spawnEnabled;
    }

    protected void OnDie(DamageInfo damageInfo)
    {
        // When spawning is off, death still happens but produces no bullet.
        if (!_spawnEnabled)
        {
            return;
        }

        var bullet = _spawnObject.Spawn(gameObject);
        var bulletBasic = bullet.gameObject.GetComponent<BulletBasic>();
        bulletBasic.SetOwner(damageInfo.Attacker);
        if (damageInfo.HaveStrikeInfo)
        {
            bullet.gameObject.GetComponent<StrikeBehaviour>().Strike(damageInfo.StrikeInfo);
        }
        else if (damageInfo.HaveSpeedInfo)
        {
            bulletBasic.Shot(damageInfo.Direction, damageInfo.Speed);
        }
        else if (damageInfo.HaveCollisionInfo)
        {
            // Reads the first contact, so the collision must contain at least one contact point.
            // The direction runs from that contact's otherCollider transform toward its collider
            // transform.
            var contact = damageInfo.Collision.contacts[0];
            var direction = (contact.collider.transform.position - contact.otherCollider.transform.position).normalized;
            bulletBasic.Shot(direction, float.MinValue);
        }
    }
}
