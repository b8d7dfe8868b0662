/*
 * Exercises the enemy bullet patterns through an EnemyShotSpawner built the way a prefab would
 * hold it. Shooter builds an inactive root and adds one or more named pattern children, each
 * loaded with count basic bullets and the test's field overrides. It then attaches the spawner,
 * records its load, start and end events in _heard, and only then activates the root. Each test
 * starts a run, advances the engine clock, and checks the sorted firing angles of living bullets,
 * their speeds and the order of events. The tests cover circle, whip, direction, hero-aim, cone
 * and field-of-view patterns, and how a run ends when spawning is switched off or the spawner is
 * stopped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class BulletPatternTests : Host
{
    /// <summary>
    /// Every spawner event a test hears, in order. All spawners built in one test share this list,
    /// which is why the hero-aim test counts two "end" entries.
    /// </summary>
    private readonly List<string> _heard = new List<string>();

    /// <summary>An enemy's shot spawner with one child pattern named Attack1, as its prefab holds it.</summary>
    private (EnemyShotSpawner spawner, T pattern) Shooter<T>(int count, params (string field, object value)[] fields) where T : BulletPatternBase
        => Shooter<T>(new[] { "Attack1" }, count, fields);

    /// <summary>
    /// The root stays inactive while children and fields are set, so components first see their
    /// final configuration when SetActive(true) wakes them. The returned pattern is the first one
    /// built; with names Attack1 and Attack2 it is the Attack1 child.
    /// </summary>
    private (EnemyShotSpawner spawner, T pattern) Shooter<T>(string[] names, int count, params (string field, object value)[] fields) where T : BulletPatternBase
    {
        var root = new GameObject("Enemy");
        root.SetActive(false);
        T pattern = null;
        foreach (var name in names)
        {
            var p = Part<T>(root.transform, name);
            // Every pattern gets the same entry of count basic bullets before the overrides are
            // applied, so a fields entry naming _bullets would replace it.
            Set(p, "_bullets", Entry(Bullet<BulletBasic>(), count));
            foreach (var (field, value) in fields)
                Set(p, field, value);
            pattern = pattern ?? p;
        }
        // The spawner is added after its pattern children exist, still under the inactive root.
        var spawner = root.AddComponent<EnemyShotSpawner>();
        // The listeners are registered before the root is activated, so no event raised during
        // activation is missed.
        spawner.OnLoadPatterns.Register(s => _heard.Add("load"));
        spawner.OnStartPatterns.Register(s => _heard.Add("start"));
        spawner.OnEndPatterns.Register(s => _heard.Add("end"));
        root.SetActive(true);
        return (spawner, pattern);
    }

    /// <summary>
    /// Sorting makes the assertions independent of spawn order. As the tests use Angle, a
    /// straight-down velocity reads -90 and a leftward one 180, so angles are counterclockwise from
    /// +x.
    /// </summary>
    private static List<float> FiredAngles()
        => Alive<BulletBasic>().Select(b => Angle(b.GetVelocity())).OrderBy(a => a).ToList();

    [Fact]
    public void CirclePatternFansItsBulletsAndRaisesLoadStartAndEnd()
    {
        // Three bullets 90 degrees apart with the clock direction off turn counterclockwise from
        // 0, giving 0, 90 and 180.
        var (spawner, _) = Shooter<BulletPatternCircle>(3, ("_angleVariation", 90f), ("_clockDirection", false));
        Assert.True(spawner.CanShoot());

        spawner.StartLogic();
        EngineLoop.Run(0.5f);

        Assert.Equal(new List<float> { 0f, 90f, 180f }, FiredAngles());
        Assert.Equal(new[] { "load", "start", "end" }, _heard);
        Assert.False(spawner.Running);
        // No speed is set in this test, so the asserted magnitude of 2 comes from the defaults the
        // helpers build.
        Assert.All(Alive<BulletBasic>(), b => Assert.Equal(2f, b.GetVelocity().magnitude, 3));
    }

    [Fact]
    public void WhipPatternTurnsBackEverySecondBulletAndStartsOverNextRun()
    {
        var (spawner, _) = Shooter<BulletPatternWhip>(4, ("_angleVariation", 30f), ("_clockDirection", false), ("_countToWhip", 2));

        // The lowercase name still starts the Attack1 child, so the spawner matches pattern names
        // without regard to case.
        spawner.StartLogic("attack1");
        EngineLoop.Run(0.5f);
        // Fired at 0, 30, 0 and -30: the turn comes with every second bullet.
        Assert.Equal(new List<float> { -30f, 0f, 0f, 30f }, FiredAngles());

        // Clears the first run's bullets so the next FiredAngles call sees only the second run.
        foreach (var b in Alive<BulletBasic>())
            b.ForceDestroy();
        // The whip state must reset between runs: the second run repeats 0, 30, 0, -30 instead of
        // carrying on from -30.
        spawner.StartLogic();
        EngineLoop.Run(0.5f);
        Assert.Equal(new List<float> { -30f, 0f, 0f, 30f }, FiredAngles());
    }

    [Fact]
    public void DirectionPatternShootsAlongItsDirectionScaledBySpeedModifier()
    {
        // A direction of (0, -3) points straight down, which reads -90 degrees.
        var (spawner, pattern) = Shooter<BulletPatternDirection>(2, ("_direction", new Vector3(0f, -3f, 0f)));
        // A modifier of 2 doubles the default speed of 2 to 4. The asserted magnitude shows that
        // the direction's length of 3 does not scale the speed.
        pattern.SetAllBallsSpeedModify(2f);

        spawner.StartLogic();
        EngineLoop.Run(0.5f);

        Assert.Equal(new List<float> { -90f, -90f }, FiredAngles());
        Assert.All(Alive<BulletBasic>(), b => Assert.Equal(4f, b.GetVelocity().magnitude, 3));
    }

    [Fact]
    public void HeroAimAndConePatternsShootAtTheHero()
    {
        // The spawners sit at the origin, so a hero three units straight above is at 90 degrees.
        var hero = Hero(new Vector3(0f, 3f, 0f));
        var target = Targeted(hero);
        var (aim, aimPattern) = Shooter<BulletPatternHeroAim>(1);
        Set(aimPattern, "_gameTargetAim", Aim(aimPattern.gameObject, target));
        // A cone range from 10 to 10 fixes the offset, so both cone bullets fly at 90 + 10 = 100.
        var (cone, conePattern) = Shooter<BulletPatternCone>(2, ("_coneAngle", new RangeValue(10f, 10f)));
        Set(conePattern, "_gameTargetAim", Aim(conePattern.gameObject, target));

        aim.StartLogic();
        cone.StartLogic();
        EngineLoop.Run(0.5f);

        // Straight up at the hero, and the cone 10 degrees off that line.
        Assert.Equal(new List<float> { 90f, 100f, 100f }, FiredAngles());
        // Each spawner raises its own end into the shared _heard list, so the count is 2.
        Assert.Equal(2, _heard.Count(h => h == "end"));
    }

    [Fact]
    public void FieldViewPatternAimsAtAHeroInsideItsViewAndShootsInsideTheViewOtherwise()
    {
        // The hero is 2 units to the left, inside the 5-unit view radius and on the view's facing
        // line.
        var hero = Hero(new Vector3(-2f, 0f, 0f));
        var target = Targeted(hero);
        // A Y offset range of 0 to 0 keeps the aim exactly on the hero, giving 180.
        var (spawner, pattern) = Shooter<BulletPatternFieldViewTargetAim>(1, ("_targetYOffset", new RangeValue(0f, 0f)));
        var view = pattern.gameObject.AddComponent<ViewFieldBehaviour>();
        Set(view, "_viewRadius", 5f);
        Set(view, "_useViewAngle", true);
        Set(view, "_viewAngle", 40f);
        Set(pattern, "_viewFieldBehaviour", view);
        Set(pattern, "_gameTargetAim", Aim(pattern.gameObject, target));

        spawner.StartLogic();
        EngineLoop.Run(0.5f);
        Assert.Equal(new List<float> { 180f }, FiredAngles());

        // Without a target register it fires at random inside its view (facing left, 40 degrees wide).
        Alive<BulletBasic>()[0].ForceDestroy();
        // With no target register the pattern has nothing to aim at.
        Set(pattern, "_gameTargetAim", null);
        spawner.StartLogic();
        EngineLoop.Run(0.5f);
        // Abs accepts a leftward angle reported near -180 as well as near 180. The range 160 to
        // 180 is 20 degrees, half of the 40-degree view.
        var angle = Mathf.Abs(FiredAngles().Single());
        Assert.InRange(angle, 160f, 180f);
    }

    [Fact]
    public void TurningBulletSpawningOffEndsTheRunSoTheShooterCanShootAgain()
    {
        // A BulletManager reads this flag to decide whether bullets may spawn.
        var canSpawn = Loader.Asset<BoolReactiveScriptable>();
        canSpawn.SetValue(true);
        Set(Make<BulletManager>(), "_canSpawnBulletsRS", canSpawn);
        var (spawner, _) = Shooter<BulletPatternCircle>(5);

        spawner.StartLogic();
        // 0.05 s is short enough that the five-bullet circle run is still going when spawning is
        // switched off.
        EngineLoop.Run(0.05f);
        // Switching spawning off ends the run and raises end, and CanShoot reports false while the
        // flag is off.
        canSpawn.SetValue(false);
        Assert.False(spawner.CanShoot());
        canSpawn.SetValue(true);

        Assert.Equal(new[] { "load", "start", "end" }, _heard);
        // Once spawning is back on, the ended run leaves the spawner free to shoot again.
        Assert.True(spawner.CanShoot());
    }

    [Fact]
    public void StoppingTheSpawnerEndsOnlyTheRunThatWasStarted()
    {
        var (spawner, _) = Shooter<BulletPatternCircle>(new[] { "Attack1", "Attack2" }, 5);

        // Stopping when nothing was started raises no event.
        spawner.StopLogic();
        Assert.Empty(_heard);

        spawner.StartLogic("Attack2");
        EngineLoop.Run(0.05f);
        // Only the Attack2 run was started, so stopping it raises a single end.
        spawner.StopLogic();
        Assert.Equal(new[] { "load", "start", "end" }, _heard);
        Assert.False(spawner.Running);
    }
}
