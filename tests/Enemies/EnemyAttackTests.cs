/*
 * Drives three enemies through their attack cycles and checks what they show. The spotlight tests
 * follow its state as it powers up, is struck, recovers and spots the hero, either directly or
 * through a global alarm. The monkey statue test counts real and fake shots per attack, the stance
 * swaps and its death. The wall placer test checks the wall it builds on arrival, the damage it
 * takes and its departure.
 */
using System.Collections.Generic;
using System.Linq;
using DynamicLight2D;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class EnemyAttackTests : Host
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with the main camera set up
    /// and Kills() already called.
    /// </summary>
    public EnemyAttackTests()
    {
        GameLayout.MainCamera();
        Kills();
    }

    [Fact]
    public void SpotlightSearchesSwitchesOffWhenStruckAndRaisesTheAlertOnSeeingTheHero()
    {
        var hero = Hero();
        DynamicLight light = null;
        // The light sits 4.4 ahead of the spotlight at x = 0.6, so while it is not turned its
        // 2-unit circle spans x = 3 to 7.
        var spot = Enemy<EnemySpotlight>(new Vector3(0.6f, 0f, 0f), setup: e =>
        {
            e.gameObject.layer = GameLayout.Ball;
            // A static body on the Ball layer with a StrikeBehaviour lets the hero's attack strike
            // the spotlight and reach its OnStrike.
            e.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            e.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
            e.gameObject.AddComponent<StrikeBehaviour>().OnStrike.Register(e.OnStrike);
            light = Part<DynamicLight>(e, "Light");
            light.transform.localPosition = new Vector3(4.4f, 0f, 0f);
            light.LightRadius = 2f;
            Set(e, "_dynamicLight", light);
            Set(e, "_rotateBehaviour", Set(e.gameObject.AddComponent<RotateBehaviour>(), "_initOnStart", false));
            Set(e, "_timeToActiveLight", 0.5f);
            Set(e, "_delayAfterBeHit", 1f);
        });
        var states = new List<string>();
        ((StringGameEvent)Get(spot, "_onStateChange")).Register(states.Add);

        spot.OnFinishEntryPath();
        // After the 0.5 s activation time the light is white and at its full radius of 2.
        EngineLoop.Run(0.7f);
        Assert.Equal(2f, light.LightRadius, 3);
        Assert.Equal(Color.white, light.LightMaterial.color);

        hero.Attack();
        // When struck, the spotlight goes to Desactive and returns to Searching after its 1 s
        // post-hit delay.
        EngineLoop.Run(1.2f);
        Assert.Equal(new[] { "Searching", "Desactive", "Searching" }, states);

        EngineLoop.Run(0.5f);
        // At x = 4 the hero is 1 unit from the light's centre at 5, inside the 2-unit radius, so
        // the next state is Alert.
        hero.transform.position = new Vector3(4f, 0f, 0f);
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "Searching", "Desactive", "Searching", "Alert" }, states);
    }

    [Fact]
    public void SpotlightWithAGlobalAlarmSoundsItAndGoesToAlertOnSeeingTheHero()
    {
        Hero(new Vector3(4f, 0f, 0f));
        var alarm = Loader.Asset<TemporalStateGlobalEvent>();
        var spot = Enemy<EnemySpotlight>(new Vector3(0.6f, 0f, 0f), setup: e =>
        {
            var light = Part<DynamicLight>(e, "Light");
            light.transform.localPosition = new Vector3(4.4f, 0f, 0f);
            light.LightRadius = 2f;
            Set(e, "_dynamicLight", light);
            Set(e, "_rotateBehaviour", Set(e.gameObject.AddComponent<RotateBehaviour>(), "_initOnStart", false));
            Set(e, "_timeToActiveLight", 0.5f);
            Set(e, "_alarmStateGlobal", alarm);
        });
        // The alarm reports back through OnAlarmChange. The hero already stands inside the light
        // at x = 4, so within 1.5 s the alarm is on and the spotlight is in Alert.
        alarm.AfterExecute.Register(spot.OnAlarmChange);

        spot.OnFinishEntryPath();
        EngineLoop.Run(1.5f);
        Assert.True(alarm.IsActivate());
        Assert.Equal(EnemySpotlightState.Alert, spot.CurrentState);
    }

    [Fact]
    public void MonkeyStatueRainsMonkeysSomeOfThemRealAndSwapsStanceEachAttack()
    {
        var monkey = Bullet<BulletMonkey>();
        Set(monkey, "_renderer", monkey.gameObject.AddComponent<SpriteRenderer>()).GetComponent<SpriteRenderer>().color = Color.gray;
        Set(monkey, "_collider", monkey.GetComponent<CircleCollider2D>()).GetComponent<CircleCollider2D>().enabled = false;
        var stances = new List<int>();
        var statue = Enemy<EnemyMonkeyStatue>(setup: e =>
        {
            e.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            e.gameObject.AddComponent<Motor2D>();
            e.shotSpawner = ObjectSpawner(monkey.gameObject);
            e.shotAmount = 10;
            e.attackDelay = 0.8f;
            // With 10 shots and 20 to 21 percent real, one attack makes 2 real monkeys, which have
            // an enabled collider and white colour. The other 8 keep the prefab's grey colour and
            // disabled collider.
            e.minPercentageOfRealShots = 20;
            e.maxPercentageOfRealShots = 21;
            e.minShotVelocity = e.maxShotVelocity = 0.5f;
            e.OnStartAttacking.Register(e.StartRainingShots);
            e.OnChangeMonkeyStance.Register(stances.Add);
            e.maskObject = new GameObject("Mask");
            e.deathParticles = Part<ParticleSystem>(e, "Particles");
            e.deathMaskVelocity = Vector3.up;
            e.dyingTime = 0.5f;
        });

        statue.StartAttackRoutine();
        EngineLoop.Step();
        var monkeys = Alive<BulletMonkey>();
        Assert.Equal(10, monkeys.Count);
        var real = monkeys.Where(m => m.GetComponent<Collider2D>().enabled).ToList();
        Assert.Equal(2, real.Count);
        Assert.All(real, m => Assert.Equal(Color.white, m.GetComponent<SpriteRenderer>().color));
        Assert.Equal(5, monkeys.Count(m => m.GetVelocity() == new Vector2(0f, -0.5f) && m.transform.position.y > 4.9f));
        EngineLoop.Run(2f);
        // Attacks 0.8 s apart give 30 monkeys by the end of the run, three rounds of 10, and the
        // stance alternates 1, 0, 1, 0.
        Assert.Equal(30, Alive<BulletMonkey>().Count);
        Assert.Equal(new[] { 1, 0, 1, 0 }, stances);

        statue.OnDie();
        EngineLoop.Run(1f);
        Assert.True(statue == null);
        // The mask moves up at 1 unit per second for the 0.5 s dying time, so it ends near y =
        // 0.5. By then the statue object has been destroyed.
        Assert.Equal(0.5f, GameObject.Find("Mask").transform.position.y, 1);
    }

    [Fact]
    public void WallPlacerGrowsItsWallOnArrivalTakesFivefoldHitsAndPullsTheWallBackWhenItLeaves()
    {
        var segment = EngineLoop.NewPrefab("Segment", typeof(DamageableBehaviour), typeof(BoxCollider2D), typeof(EnemyWallPlacerPiece));
        segment.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        new GameObject("Visual").transform.SetParent(segment.transform, false);
        var placer = Enemy<EnemyWallPlacer>(hp: 10, setup: e =>
        {
            e.gameObject.AddComponent<WaveObject>();
            var holder = new GameObject("Wall");
            holder.transform.SetParent(e.transform, false);
            Set(e, "_wallPiecesHolder", holder);
            Set(e, "_wallSegmentObject", Source(segment));
            Set(e, "_rotate", Set(e.gameObject.AddComponent<RotateBehaviour>(), "_initOnStart", false));
            e.wallTime = 2f;
            e.secondsToPositionWall = 0.2f;
            e.delayToSpawnNextWall = 0.1f;
            e.useFixedSegmentSpawnCount = true;
            e.fixedSpawnSegmentAmount = 2;
            e.leaveWallInterval = 0.1f;
            e.secondsForWallLeave = 0.3f;
        });
        int left = 0;
        ((VoidGameEvent)Get(placer, "_onLeaveEvent")).Register(() => left++);

        placer.WaveObject.Setup(new WaveObjectSetup());
        placer.WaveObject.StartWaveLogic();
        EngineLoop.Run(1f);
        var wall = Object.FindObjectsOfType<EnemyWallPlacerPiece>();
        // FindObjectsOfType has no fixed order, so the heights are rounded and sorted. Two
        // segments on each side of the placer give -2, -1, 1 and 2.
        Assert.Equal(new[] { -2f, -1f, 1f, 2f }, wall.Select(p => Mathf.Round(p.transform.position.y)).OrderBy(y => y));

        var ball = new GameObject("Ball");
        // Two 1-point player hits from the same ball take the placer from 10 to 5.
        placer.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, ball, ball, AttackType.Player));
        placer.GetDamageableBehaviour().ProcessDamageLogic(DamageInfo.CreateDamageInfo(1, ball, ball, AttackType.Player));
        Assert.Equal(5, placer.GetDamageableBehaviour().Hp);

        // After the 2 s wall time the leave event has fired once and every wall piece is gone.
        EngineLoop.Run(2f);
        Assert.Equal(1, left);
        Assert.Empty(Object.FindObjectsOfType<EnemyWallPlacerPiece>());
    }
}
