/*
 * Covers objects that drop coins, a magnet that pulls pickups, enemies sharing heroes as targets,
 * and a view field. Coins builds a one-entry drop definition whose spawned coins carry
 * WorldObject, so CoinCount can count drops by counting WorldObjects in the scene. AddConfig fills
 * a private config list entry by entry, which is how the by-key drop behaviours get their keys and
 * definitions.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static HeroLayout;

public class DropMagnetTargetTests : Host
{
    /// <summary>
    /// Each call makes a new coin prefab and definition. The definition rolls its one entry once,
    /// dropping between min and max coins with zero drop force.
    /// </summary>
    private static DropDefinition Coins(int min, int max)
    {
        var coin = EngineLoop.NewPrefab("Coin", typeof(Rigidbody2D), typeof(WorldObject));
        var entry = new DropEntry { Source = Loader.Asset<SingleSpawnSource>(("_prefab", coin)), MaxCount = new RangeValue(min, max) };
        entry.DropForce = new RangeValue(0f, 0f);
        return Loader.Asset<DropDefinition>(("_objs", new List<DropEntry> { entry }), ("_dropCount", new RangeValue(1, 1)));
    }

    /// <summary>
    /// Counts every active WorldObject, so any other WorldObject alive in the scene would be
    /// counted as a coin too.
    /// </summary>
    private static int CoinCount() => Object.FindObjectsOfType<WorldObject>().Length;

    /// <summary>An entry of a private serialized config list, as the inspector fills it.</summary>
    private static void AddConfig(Component owner, string list, params (string field, object value)[] fields)
    {
        // The element type comes from the list's generic argument. CreateInstance with true also
        // accepts a non-public parameterless constructor.
        var items = (System.Collections.IList)Get(owner, list);
        var config = System.Activator.CreateInstance(items.GetType().GetGenericArguments()[0], true);
        foreach (var (field, value) in fields)
            Set(config, field, value);
        items.Add(config);
    }

    [Fact]
    public void DropsSpawnWhatTheDefinitionRollsOnDestroyByKeyAndOverTime()
    {
        var crate = new GameObject("Crate");
        crate.SetActive(false);
        crate.transform.position = new Vector3(2f, 1f, 0f);
        var world = crate.AddComponent<WorldObject>();
        Set(crate.AddComponent<DropBehaviour>(), "_definition", Coins(2, 2));
        crate.SetActive(true);
        // After one step exactly two WorldObjects are found, the two coins, so the crate's own
        // WorldObject is no longer among them. The first coin starts at the crate's position (2,
        // 1).
        world.DestroyThis();
        EngineLoop.Step();
        var coins = Object.FindObjectsOfType<WorldObject>();
        Assert.Equal(2, coins.Length);
        Assert.Equal(new Vector3(2f, 1f, 0f), coins[0].transform.position);
        Assert.Equal(Vector2.right, coins[0].GetComponent<Rigidbody2D>().velocity);

        var boss = new GameObject("Boss");
        var byKey = boss.AddComponent<DropBehaviourByKey>();
        AddConfig(byKey, "_dropConfigs", ("Key", "phase"), ("Definition", Coins(1, 1)));
        byKey.DoDrop("phase");
        // A key with no matching config drops nothing, so the count goes from 2 to 3, not 4.
        byKey.DoDrop("other");
        Assert.Equal(3, CoinCount());

        var rain = boss.AddComponent<ContinuousDropBehaviourByKey>();
        // Dropping one coin every 0.5 s over 1.2 s gives three coins in all, taking the count from
        // 3 to 6 by the end of the 2 s run.
        AddConfig(rain, "_continuousDropConfigs", ("Key", "rain"), ("Definition", Coins(1, 1)), ("IntervalTime", 0.5f), ("Duration", 1.2f));
        rain.DoDrop("rain");
        EngineLoop.Run(2f);
        Assert.Equal(6, CoinCount());
    }

    [Fact]
    public void AMagnetPullsThePickupsInsideItsRadiusToItself()
    {
        var magnet = new GameObject("Magnet");
        // The magnet reaches as far as its 2-unit collider. The coin at 1.5 is inside it, while
        // the one at 3, with its nearest edge at 2.9, is not.
        magnet.AddComponent<CircleCollider2D>().radius = 2f;
        Set(Set(magnet.AddComponent<MagneticBehaviour>(), "_force", 1f), "_layers", Mask(GameLayout.Pickup));
        MagnetBehaviour Pickup(float x)
        {
            var coin = new GameObject("Coin");
            coin.layer = GameLayout.Pickup;
            coin.transform.position = new Vector3(x, 0f, 0f);
            coin.AddComponent<CircleCollider2D>().radius = 0.1f;
            return Set(coin.AddComponent<MagnetBehaviour>(), "_magnetForce", 0.25f);
        }
        var near = Pickup(1.5f);
        var far = Pickup(3f);

        // In 0.04 s the near coin moves from 1.5 to 1.0. After another 0.5 s it sits exactly at
        // the magnet, while the far coin has not moved.
        EngineLoop.Run(0.04f);
        Assert.Equal(1f, near.transform.position.x, 4);
        EngineLoop.Run(0.5f);
        Assert.Equal(Vector3.zero, near.transform.position);
        Assert.Equal(new Vector3(3f, 0f, 0f), far.transform.position);
    }

    [Fact]
    public void EnemiesAimAtTheHeroWithFewestAimersAndAViewFieldReportsTargetsEnteringAndLeaving()
    {
        var logic = Loader.Asset<MultiplayerHeroTarget>();
        Transform Hero(string name)
        {
            var hero = new GameObject(name);
            hero.SetActive(false);
            // The hero is inactive while its fields are set, so its registration on start already
            // sees the shared logic asset and the start flag.
            Set(Set(hero.AddComponent<GameTargetRegister>(), "_gameTargetLogic", logic), "_registerOnStart", true);
            hero.SetActive(true);
            return hero.transform;
        }
        GameTargetAimRegister Enemy() => Set(new GameObject("Enemy").AddComponent<GameTargetAimRegister>(), "_gameTargetLogic", logic);
        var p1 = Hero("P1");
        var p2 = Hero("P2");

        // With no aimers on either hero, the first enemy gets P1. P1 then has one aimer, so the
        // second enemy gets P2. After P2 is removed, a third enemy gets P1, the only target left,
        // and it is also the only registered target.
        Assert.Same(p1, Enemy().AimTarget());
        Assert.Same(p2, Enemy().AimTarget());
        p2.GetComponent<GameTargetRegister>().RemoveTarget();
        Assert.Same(p1, Enemy().AimTarget());
        Assert.Equal(new[] { p1 }, Enemy().GetAllRegisteredTargets());

        var view = new GameObject("Eye").AddComponent<ViewTargetBehaviour>();
        Set(Set(Set(view, "_viewRadius", 2f), "_useViewAngle", true), "_viewDirection", 0f);
        view.AddTarget(p1);
        var seen = new List<string>();
        ((TransformGameEvent)Get(view, "_onEnterViewEvent")).Register(t => seen.Add("enter " + t.name));
        ((TransformGameEvent)Get(view, "_onExitViewEvent")).Register(t => seen.Add("exit " + t.name));
        // At x = -1, P1 is within the 2-unit radius but outside the view angle around direction 0,
        // so nothing is raised. At (1, 0.5), about 1.12 away, it enters, and a second step there
        // adds nothing. At x = 3 it is beyond the radius and exits.
        p1.position = new Vector3(-1f, 0f, 0f);
        EngineLoop.Step();
        p1.position = new Vector3(1f, 0.5f, 0f);
        EngineLoop.Step();
        EngineLoop.Step();
        p1.position = new Vector3(3f, 0f, 0f);
        EngineLoop.Step();
        Assert.Equal(new[] { "enter P1", "exit P1" }, seen);
    }
}
