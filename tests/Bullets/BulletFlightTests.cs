/*
 * Tests the flight of three bullet types: plain travel and hit, a mine stopping at its aim point,
 * and a homing shot reaching its goal. Fire spawns a bullet prefab with the given speed.
 */
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class BulletFlightTests : Host
{
    private static T Fire<T>(Vector3 at, float speed) where T : BulletBasic
    {
        var bullet = Object.Instantiate(Bullet<T>(speed), at, Quaternion.identity);
        return bullet;
    }

    [Fact]
    public void BasicBulletKeepsItsSpeedAndIsDestroyedAfterItHurtsTheHero()
    {
        var hero = Hero(new Vector3(3f, 0f, 0f));
        var prefab = Bullet<BulletBasic>(2f);
        Set(prefab.gameObject.AddComponent<DamageCircleTrigger>(), "_layer", (LayerMask)(1 << GameLayout.Hero));
        // The prefab's damage trigger tells the bullet it hit (inspector wiring).
        hero.GetDamageableBehaviour().OnTryDamageTaken.Register(info => info.DamageSource.GetComponent<BulletBasic>().OnTryDamage(info));
        var bullet = Object.Instantiate(prefab);
        // The speed stays at the prefab's 2 whatever the second argument, and 2 * 0.5 = 1 unit
        // travelled.
        bullet.Shot(new Vector2(1f, 0f), 5f);
        Assert.Equal(2f, bullet.GetVelocity().magnitude, 3);

        EngineLoop.Run(0.5f);
        Assert.Equal(2f, bullet.GetVelocity().magnitude, 3);
        Assert.Equal(1f, bullet.transform.position.x, 1);

        EngineLoop.Run(1.5f);
        // The hit costs the hero 1 hp, and the bullet is destroyed once it hits.
        Assert.Equal(2, hero.GetDamageableBehaviour().Hp);
        Assert.True(bullet == null);
    }

    [Fact]
    public void MineBrakesToAStopAtItsAimPointThenGoes()
    {
        var mine = Fire<BulletMine>(Vector3.zero, 3f);
        mine.AimShot(new Vector2(0f, 3f));

        EngineLoop.Run(2.5f);
        // The mine should stop at its aim point and be gone within the next second.
        Assert.True(mine.GetVelocity() == Vector2.zero);
        Assert.Equal(3f, mine.transform.position.y, 1);

        EngineLoop.Run(1f);
        Assert.True(mine == null);
    }

    [Fact]
    public void TanoukenHomesOnItsDestinationAndGoesOnArrival()
    {
        var shot = Fire<BulletTanouken>(Vector3.zero, 4f);
        Set(shot, "_minDistanceToDestination", 0.1f);
        shot.SetDestination(new Vector2(-2f, 2f));
        shot.Shot(0f);

        EngineLoop.Run(0.3f);
        // The destination (-2, 2) lies at 135 degrees, about 2.83 units away, which takes about
        // 0.71 s at speed 4, before the 0.9 s check.
        Assert.Equal(135f, Angle(shot.GetVelocity()));
        EngineLoop.Run(0.6f);
        Assert.True(shot == null);
    }
}
