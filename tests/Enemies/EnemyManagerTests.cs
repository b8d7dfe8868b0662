/*
 * Checks EnemyManager's bookkeeping through its events and static queries. Enemies register as
 * they are enabled, and a kill by a hero-owned bullet raises the kill counter and the hero's
 * statistics. DestroyAllEnemies removes the rest. Losing the last ball-shooting enemy raises the
 * no-balls global event that the BulletManager is configured with.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class EnemyManagerTests : Host
{
    [Fact]
    public void EnemyManagerRegistersEnemiesCountsKillsAndCreditsTheHero()
    {
        GameLayout.MainCamera();
        var kills = Kills();
        var enabled = new List<EnemyBase>();
        var killed = new List<EnemyBase>();
        EnemyManager.Instance.OnEnemyEnableEvent.Register(enabled.Add);
        EnemyManager.Instance.OnEnemyKillEvent.Register(killed.Add);
        var hero = Hero();
        var a = Enemy<EnemyBase>(new Vector3(1f, 0f, 0f));
        var b = Enemy<EnemyBase>(new Vector3(2f, 0f, 0f), 3);
        var far = Enemy<EnemyBase>(new Vector3(30f, 0f, 0f));
        // One step lets the three enemies enable; the enemy at x = 30 registers too, so distance
        // plays no part.
        EngineLoop.Step();
        Assert.Equal(new[] { a, b, far }, enabled);

        var shot = Object.Instantiate(Bullet<BulletBasic>());
        // The bullet's owner is the hero, which is how the kill below is credited to hero
        // statistics.
        shot.SetOwner(hero.gameObject);
        a.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, shot.gameObject, shot.gameObject, AttackType.Player));
        EngineLoop.Step();
        Assert.True(a == null);
        Assert.Equal(1, kills.Value);
        Assert.Equal(1, hero.LevelStatistics.EnemiesKilled);

        EnemyManager.Instance.DestroyAllEnemies();
        EngineLoop.Step();
        Assert.True(b == null && far == null);
        // The kill event lists a and b but not the far enemy, and DestroyAllEnemies leaves the
        // hero's kill count at 1.
        Assert.Equal(new[] { a, b }, killed);
        Assert.Equal(1, hero.LevelStatistics.EnemiesKilled);
        Assert.False(EnemyManager.HaveAnyEnemy());
    }

    [Fact]
    public void LastBallShooterLeavingWithNoBallsLeftRaisesNoBalls()
    {
        Kills();
        var noBalls = Loader.Asset<GlobalEvent>();
        int heard = 0;
        noBalls.AfterExecute.Register(info => heard++);
        // BulletManager raises noBalls when no balls are left.
        Set(Make<BulletManager>(), "_globalEventWhenNotHaveBalls", noBalls);
        var ball = Bullet<BulletBall>();
        var shooter = Enemy<EnemyShooter>(setup: e => ShotSpawner(e, ball, 1, "Attack1"));
        var plain = Enemy<EnemyShooter>(setup: e => ShotSpawner(e, Bullet<BulletBasic>(), 1, "Attack1"));
        EngineLoop.Step();
        Assert.True(EnemyManager.HaveBallSource());

        plain.ForceDestroy();
        EngineLoop.Step();
        // Removing the shooter of plain bullets keeps a ball source alive, so the event stays
        // silent until the ball shooter goes too.
        Assert.Equal(0, heard);
        shooter.ForceDestroy();
        EngineLoop.Step();
        Assert.False(EnemyManager.HaveBallSource());
        Assert.Equal(1, heard);
    }
}
