/*
 * Checks two shooting enemies by counting live bullets and attack attempts as time passes. The
 * looping shooter must wait until it is moved onto the screen, then keep its one-second minimum
 * delay between attacks. The slot enemy absorbs shots, reports its state once, fires more shots
 * afterwards and spawns coins when it dies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class EnemyShooterTests : Host
{
    /// <summary>
    /// Scales the shooter's Visual sprite renderer to half size.
    /// </summary>
    private static void Visible(EnemyShooter shooter) => Part<SpriteRenderer>(shooter, "Visual").transform.localScale = new Vector3(0.5f, 0.5f, 1f);

    [Fact]
    public void ShooterAttacksInLoopOnlyOnScreenAndOffCooldown()
    {
        GameLayout.MainCamera();
        Kills();
        var shooter = Enemy<EnemyShooter>(new Vector3(20f, 0f, 0f), setup: e =>
        {
            Visible(e);
            ShotSpawner(e, Bullet<BulletBasic>(), 1, "Attack1");
            Set(e, "_attackByAnimation", false);
            Set(e, "_attackInLoop", true);
            Set(e, "_minDelayBetweenAttack", 1f);
        });
        int tries = 0;
        shooter.OnTryAttack.Register(() => tries++);

        EngineLoop.Run(0.5f);
        // At x = 20 it makes no attempt during the first half second.
        Assert.Equal(0, tries);

        shooter.transform.position = Vector3.zero;
        EngineLoop.Run(0.5f);
        Assert.Single(Alive<BulletBasic>());
        EngineLoop.Run(0.7f);
        // Moved to the origin, it fires once within 0.5 s; 1.2 s after the move, the 1 s minimum
        // delay has passed, so there are two bullets from two attempts.
        Assert.Equal(2, Alive<BulletBasic>().Count);
        Assert.Equal(2, tries);
    }

    [Fact]
    public void SlotDrawsItsStateAndTurnsAbsorbedShotsIntoThatAction()
    {
        Kills();
        var coin = EngineLoop.NewPrefab("Coin");
        var slot = Enemy<EnemySlot>(setup: e =>
        {
            ShotSpawner(e, Bullet<BulletBasic>(), 2, "Attack1", "Attack2", "FriendAttack");
            e.weightForShot2 = 1;
            e.coinsSpawnedOnDeath = 2;
            Set(e, "_deathCoinsSpawner", ObjectSpawner(coin));
        });
        var states = new List<int>();
        ((IntGameEvent)Get(slot, "_onStateChange")).Register(states.Add);
        var foreign = Object.Instantiate(Bullet<BulletBasic>());
        var own = Object.Instantiate(Bullet<BulletBasic>());
        own.SetOwner(slot.gameObject);

        // Its own bullet is absorbed first, then the foreign one; after 2.5 s the foreign bullet
        // is gone, state 1 has been reported once and one bullet is alive.
        slot.AbsorbShot(own.GetComponent<Collider2D>());
        slot.AbsorbShot(foreign.GetComponent<Collider2D>());
        EngineLoop.Run(2.5f);
        Assert.True(foreign == null);
        Assert.Equal(new[] { 1 }, states);
        Assert.Single(Alive<BulletBasic>());

        EngineLoop.Run(1f);
        // A further second brings the live bullets to three.
        Assert.Equal(3, Alive<BulletBasic>().Count);

        slot.OnDying();
        EngineLoop.Run(0.5f);
        Assert.True(slot == null);
        // Half a second after OnDying the slot is destroyed and two Coin objects exist, matching
        // coinsSpawnedOnDeath.
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Coin")));
    }
}
