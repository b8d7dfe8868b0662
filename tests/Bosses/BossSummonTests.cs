/*
 * Tests of the boss summon actions, each run on an instantiated boss: wave summons, timed
 * on-screen summons that aim at the hero, and the Tanouken summon driven by an animation. They
 * check the completion flag from BossKit.Execute against what appears in the scene, and how each
 * summoned object later behaves.
 */
using System.Collections.Generic;
using System.Linq;
using IxvoTec;
using UnityEngine;
using Xunit;
using static BossKit;
using static LevelLayout;
using static Loader;
using FinishWhen = BossBaseSummonAction.FinishWhen;

public class BossSummonTests : Host
{
    [Fact]
    public void WaveSummons_FinishAsTheWaveStarts_OrOnlyOnceItIsGone()
    {
        // The scene gets an EnemyManager whose kill counter is a fresh asset.
        Set(Make<EnemyManager>(), "_totalEnemiesKilled", Asset<IntReactiveScriptable>());
        var boss = Object.Instantiate(Boss());
        // With FinishSummon, the action is done as soon as the wave has been summoned, even though
        // both shooters are still alive.
        var started = Execute(boss, false, Asset<BossSummonWaveAction>(("Wave", TwoShooters()), ("_onFinishWhen", FinishWhen.FinishSummon)));
        EngineLoop.Run(0.1f);
        Assert.True(started());
        Assert.Equal(2, Object.FindObjectsOfType<EnemyShooter>().Length);

        var gone = Execute(boss, false, Asset<BossSummonWaveFromList>(("_waves", new List<WaveData> { TwoShooters() }), ("_onFinishWhen", FinishWhen.DestroySummon)));
        EngineLoop.Run(0.5f);
        var shooters = Object.FindObjectsOfType<EnemyShooter>();
        // Four shooters in total: the first wave's two plus this wave's two.
        Assert.Equal(4, shooters.Length);
        Assert.False(gone());
        // Every shooter is killed, including those of the first wave, so the outcome does not
        // depend on which shooters the action tracks.
        foreach (var shooter in shooters)
            shooter.GetDamageableBehaviour().ForceDie();
        EngineLoop.Run(0.1f);
        Assert.True(gone());
    }

    [Fact]
    public void ScreenSummons_WarnWhereTheyAimAtTheHero_ThenFireALaser_AndRaiseASpikeThatGoesAway()
    {
        GameLayout.MainCamera();
        var hero = GameLayout.HeroObject(position: new Vector3(2f, 1f, 0f));
        var warning = Prefab(new GameObject("Warning")).AddComponent<AnimationTrigger>();
        // The laser and the spike both play the warning animation before acting; the laser stays
        // on for 0.5 s.
        var laser = Set(Set(Prefab(new GameObject("Laser")).AddComponent<BossLaserPointObject>(), "_animationPrefab", warning), "_laserDuration", 0.5f);
        var spike = Set(Prefab(new GameObject("Spike")).AddComponent<BossSpikePointObject>(), "_animationPrefab", warning);
        spike.InToOutDelay = 0.2f;
        // The laser aims at the hero on both axes, and the spike only on x, so it keeps y = -5.
        var entries = new List<BossSummonOnScreen.SpawnScreenPointEntry>
        {
            new BossSummonOnScreen.SpawnScreenPointEntry { Prefab = laser, WorldPosition = new Vector3(-2f, -2f, 0f), AimHeroX = true, AimHeroY = true },
            new BossSummonOnScreen.SpawnScreenPointEntry { Prefab = spike, WorldPosition = new Vector3(0f, -5f, 0f), AimHeroX = true }
        };
        var boss = Object.Instantiate(Boss());
        // The two entries are spawned 0.1 s apart, and the action must be done within one second.
        var done = Execute(boss, false, Asset<BossSummonOnScreen>(("entryPointsInfo", entries), ("spawnInterval", 0.1f)));
        Assert.True(EngineLoop.RunUntil(done, 1f));

        var fired = Object.FindObjectOfType<BossLaserPointObject>();
        var raised = Object.FindObjectOfType<BossSpikePointObject>();
        // The laser's up vector points straight at the hero, to within 1 degree.
        Assert.Equal(0f, Vector3.Angle(fired.transform.up, hero.transform.position - fired.transform.position), 1);
        Assert.Equal(new Vector3(2f, -5f, 0f), raised.transform.position);
        var events = new List<string>();
        fired.OnFinishCharge.Register(() => events.Add("charged"));
        fired.OnFinishLaserDuration.Register(() => events.Add("laser over"));
        raised.OnDestroy.Register(x => events.Add("spike gone"));

        // Firing every AnimationTrigger ends the warning animations by hand, which lets the laser
        // charge and the spike rise.
        foreach (var trigger in Object.FindObjectsOfType<AnimationTrigger>())
            trigger._Trigger();
        EngineLoop.Run(0.5f);
        // After 0.5 s the spike has risen from y -5 to about y -3.
        Assert.Equal(-3f, raised.transform.position.y, 1);
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "charged", "laser over", "spike gone" }, events);
    }

    [Fact]
    public void TanoukenSummon_PlaysTheShootAnimation_ReleasesTanoukensToTheirDestination_AndEndsWithTheAnimation()
    {
        var tanouken = Prefab(new GameObject("Tanouken"));
        tanouken.AddComponent<Rigidbody2D>().gravityScale = 0f;
        // The bullet moves at speed 4, within the range 4 to 10, and stops once it is within 0.1
        // of its destination.
        Set(Set(tanouken.AddComponent<BulletTanouken>(), "_speed", new LimitedFloat(4f, 10f, 4f)), "_minDistanceToDestination", 0.1f);
        var prefab = Boss();
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController
        {
            animationClips = new[] { new AnimationClip { name = "Idle" }, new AnimationClip { name = "LuchanukiShootAnim", length = 0.5f } }
        };
        var controller = prefab.gameObject.AddComponent<BossTanoukenController>();
        // Tanoukens are spawned at the boss itself.
        controller.spawnPostion = prefab.gameObject;
        Set(controller, "_tanoukenPrefabs", new List<GameObject> { tanouken });
        var shoot = Asset<BossSummonTanoukenAction>(("_tanoukenDefinitions", new List<TanoukenDefinition>
        {
            new TanoukenDefinition { possibleDestinations = new List<Vector3> { new Vector3(2f, 2f, 0f) } }
        }));
        var boss = Object.Instantiate(prefab);

        var done = Execute(boss, false, shoot);
        EngineLoop.Step();
        Assert.True(boss.AnimatorManager.IsPlaying("LuchanukiShootAnim"));
        // Called by hand, in the way the shoot animation would call it, to release the tanouken
        // while the 0.5 s clip plays.
        boss.GetComponent<BossTanoukenController>().ReleaseTanouken();
        var released = Object.FindObjectOfType<BulletTanouken>();
        Assert.True(EngineLoop.RunUntil(done, 1f));
        // The released tanouken disables itself once it reaches its single destination, (2, 2, 0).
        Assert.True(EngineLoop.RunUntil(() => !released.isActiveAndEnabled, 2f));
        Assert.InRange(Vector3.Distance(new Vector3(2f, 2f, 0f), released.transform.position), 0f, 0.1f);

        // Without a shoot clip in its Animator, the action must still finish rather than wait on
        // an animation that never plays.
        prefab.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        Assert.True(EngineLoop.RunUntil(Execute(Object.Instantiate(prefab), false, shoot), 1f));
    }
}
