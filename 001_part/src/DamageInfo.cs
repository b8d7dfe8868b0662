using UnityEngine;

/// <summary>
/// Data for one hit, built through CreateDamageInfo and completed along the way: the damaged
/// object, the collision or strike behind it, and whether a buddy or a shield took it. When the
/// damage source moves, its direction and speed are kept as the speed info.
/// </summary>
public class DamageInfo
{
    public int Damage { get; private set; }
    public GameObject Attacker { get; private set; }
    public GameObject DamageSource { get; private set; }
    public GameObject Damaged { get; private set; }
    public AttackType AttackType { get; private set; }

    public Collision2D Collision { get; private set; }
    public bool HaveCollisionInfo => Collision != null;

    public StrikeInfo StrikeInfo { get; private set; }
    public bool HaveStrikeInfo => StrikeInfo != null;

    public Vector2 Direction { get; private set; }
    public float Speed { get; private set; }
    public bool HaveSpeedInfo { get; private set; }

    public bool ProtectedByBuddy { get; private set; }
    public bool ProtectedByShield { get; private set; }

    private DamageInfo()
    {
    }

    public static DamageInfo CreateDamageInfo(int damage, GameObject attacker = null, GameObject source = null, AttackType attackType = AttackType.None)
    {
        var damageInfo = new DamageInfo();
        damageInfo.SetAttackInfo(damage, attacker, source, attackType);
        return damageInfo;
    }

    public void SetAttackInfo(int damage, GameObject attacker, GameObject source, AttackType attackType)
    {
        Damage = damage;
        Attacker = attacker;
        DamageSource = source;
        AttackType = attackType;

        var body = source != null ? source.GetComponent<Rigidbody2D>() : null;
        HaveSpeedInfo = body != null && body.velocity != Vector2.zero;
        if (HaveSpeedInfo)
        {
            Direction = body.velocity.normalized;
            Speed = body.velocity.magnitude;
        }
    }

    public void SetDamagedInfo(GameObject damaged)
    {
        Damaged = damaged;
    }

    public void SetCollisionInfo(Collision2D collision)
    {
        Collision = collision;
    }

    public void SetStrikeInfo(StrikeInfo strikeInfo)
    {
        StrikeInfo = strikeInfo;
    }

    public void SetProtectByBuddy(bool protectedByBuddy)
    {
        ProtectedByBuddy = protectedByBuddy;
    }

    public void SetProtectByShield(bool protectedByShield)
    {
        ProtectedByShield = protectedByShield;
    }
}
