/*
 * Tests services that work alongside bullets. BulletManager keeps track of balls and raises a
 * global event when the last one is gone. DestroyBulletsAction clears bullets and leaves an
 * effect, BulletSpawnerOnDie fires a bullet when an enemy dies, and BulletRainBehaviour drops
 * shots from the top of the screen. Each test builds its objects directly, steps the engine loop
 * so registrations and destructions take effect, then checks the resulting bullets and events.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class BulletServiceTests : Host
{
    /// <summary>An enemy on the level, so running out of balls is what ends the stage.</summary>
    private static EnemyBase Enemy(Vector3 at = default, int hp = 1)
    {
        var enemy = new GameObject("Enemy");
        enemy.transform.position = at;
        // With hp 1, the single point of damage dealt in the on-die test kills this enemy.
        Set(enemy.AddComponent<DamageableBehaviour>(), "_maxHp", hp);
        return enemy.AddComponent<EnemyBase>();
    }

    [Fact]
    public void BulletManagerTracksBallsAndSaysWhenTheLastOneIsGone()
    {
        var noBalls = Loader.Asset<GlobalEvent>();
        int heard = 0;
        noBalls.AfterExecute.Register(info => heard++);
        Set(Make<BulletManager>(), "_globalEventWhenNotHaveBalls", noBalls);
        Enemy();
        var prefab = Bullet<BulletBall>();
        var a = Object.Instantiate(prefab);
        var b = Object.Instantiate(prefab);
        // The flag is set on the prefab after a and b exist, so only other is created with
        // _ignoreBallList on. The asserts show it still counts for GetBalls and HaveAnyBall but
        // not for HaveSimpleBalls.
        Set(prefab, "_ignoreBallList", true);
        var other = Object.Instantiate(prefab);
        // A basic bullet is not a ball, so it is left out of GetBalls.
        Object.Instantiate(Bullet<BulletBasic>());
        EngineLoop.Step();

        Assert.True(BulletManager.HaveSimpleBalls());
        Assert.Equal(new[] { a, b, other }, BulletManager.GetBalls());
        a.DestroyThis();
        b.DestroyThis();
        EngineLoop.Step();
        Assert.False(BulletManager.HaveSimpleBalls());
        Assert.True(BulletManager.HaveAnyBall());
        // The no-balls event stays silent while any ball, even an ignored one, remains.
        Assert.Equal(0, heard);

        other.DestroyThis();
        EngineLoop.Step();
        Assert.False(BulletManager.HaveAnyBall());
        // The event is raised exactly once, when the last ball goes.
        Assert.Equal(1, heard);
    }

    [Fact]
    public void DestroyBulletsActionClearsTheBulletsOutsideItsLayersLeavingAnEffect()
    {
        var effect = EngineLoop.NewPrefab("Puff");
        // The mask selects only the Ball layer. The asserts show that bullets on the selected
        // layer are kept and the rest are destroyed.
        var action = Loader.Asset<DestroyBulletsAction>(("_selectedLayers", (LayerMask)(1 << GameLayout.Ball)), ("_effectOnDestroy", Source(effect)));
        var kept = Object.Instantiate(Bullet<BulletBall>());
        kept.gameObject.layer = GameLayout.Ball;
        var shot = Object.Instantiate(Bullet<BulletBasic>(), new Vector3(2f, 1f, 0f), Quaternion.identity);

        action.Trigger(this);
        EngineLoop.Step();

        Assert.True(shot == null);
        Assert.False(kept == null);
        var puff = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("Puff"));
        // The effect appears where the destroyed shot was, at (2, 1, 0).
        Assert.Equal(new Vector3(2f, 1f, 0f), puff.position);
    }

    [Fact]
    public void EnemyDyingToAMovingShotSpawnsABulletOfTheAttackerAlongThatShot()
    {
        var hero = Hero();
        var enemy = Enemy(new Vector3(2f, 0f, 0f));
        var onDie = enemy.gameObject.AddComponent<BulletSpawnerOnDie>();
        Set(onDie, "_spawnObject", Spawner(Bullet<BulletBasic>(3f)));
        var shot = Object.Instantiate(Bullet<BulletBasic>());
        // The attacking shot is moving straight up at speed 2.
        shot.Shot(new Vector2(0f, 1f), 2f);

        enemy.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, hero.gameObject, shot.gameObject, AttackType.Player));

        var spawned = Alive<BulletBasic>().Single(b => b != shot);
        Assert.Equal(new Vector3(2f, 0f, 0f), spawned.transform.position);
        // The new bullet takes its speed of 3 from the spawner's bullet and its direction from the
        // killing shot, giving (0, 3). Its owner is the attacker named in the damage info.
        Assert.Equal(new Vector2(0f, 3f), spawned.GetVelocity());
        Assert.Same(hero.gameObject, spawned.GetOwner());
    }

    [Fact]
    public void BulletRainShootsItsCountFromTheTopOfTheScreenWhileSpawningIsOn()
    {
        GameLayout.MainCamera();
        var canSpawn = Loader.Asset<BoolReactiveScriptable>();
        Set(Make<BulletManager>(), "_canSpawnBulletsRS", canSpawn);
        var rain = Make<BulletRainBehaviour>();
        Set(rain, "_definitions", new List<BulletRainDefinition>
        {
            new BulletRainDefinition
            {
                spawnSource = Source(Bullet<BulletBasic>(3f).gameObject), shotMinAmount = 3, shotMaxAmount = 3,
                viewportYSpawnPosition = 1f, direction = Vector3.down, minShotVelocity = 0.5f, maxShotVelocity = 0.5f
            }
        });

        // The spawn flag has not been set yet, so this call drops nothing.
        rain.StartRainingShots();
        Assert.Empty(Alive<BulletBasic>());

        canSpawn.SetValue(true);
        rain.StartRainingShots();
        EngineLoop.Run(0.2f);
        var drops = Alive<BulletBasic>();
        Assert.Equal(3, drops.Count);
        Assert.All(drops, d => Assert.Equal(new Vector2(0f, -0.5f), d.GetVelocity()));
        Assert.All(drops, d => Assert.Equal(4.9f, d.transform.position.y, 3));
        // Only y and velocity are fixed; x may fall anywhere across the asserted width.
        Assert.All(drops, d => Assert.InRange(d.transform.position.x, -12.5f, 12.5f));
    }
}
