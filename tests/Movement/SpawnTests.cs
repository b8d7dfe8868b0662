/*
 * Exercises spawning components and spawn sources after advancing the engine loop. It covers keyed
 * spawns with counts, delays, parents and mirrored scale, and spawns that hand out custom moves.
 * It also covers timed spawns at fixed points, a fountain launch, and composite sources whose
 * parts follow their head. Results are looked up in the scene by name prefix or component type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static BulletsLayout;

public class SpawnTests : Host
{
    /// <summary>
    /// Matches by prefix, so spawned copies with text appended to their names are still found.
    /// Every live Transform is scanned.
    /// </summary>
    private static List<Transform> Named(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(name)).ToList();

    [Fact]
    public void SpawnObjectSpawnsItsKeyedCountWithItsDelayMirroredAndParented()
    {
        // A main camera is needed for the star's viewport position; under it, the point (0.5, 1)
        // is expected at world (0, 5, 0).
        GameLayout.MainCamera();
        var parent = new GameObject("Parent").transform;
        var mirror = new GameObject("Mirror").transform;
        mirror.localScale = new Vector3(-1f, 1f, 1f);
        var spawner = Make<SpawnObjectBehaviour>();
        spawner.transform.position = new Vector3(2f, 1f, 0f);
        Set(spawner, "_spawnSources", new List<SpawnObjectInfo>
        {
            new SpawnObjectInfo { Key = "Coins", SpawnSource = Source(EngineLoop.NewPrefab("Coin")), SpawnNumber = 3, SpawnDelay = 0.1f, ParentTransform = parent, TransformToCopyXLocalScaleSignal = mirror },
            new SpawnObjectInfo { Key = "Star", SpawnSource = Source(EngineLoop.NewPrefab("Star")), UseViewPortPosition = true, ViewPortPosition = new Vector3(0.5f, 1f, 0f) }
        });
        var spawned = new List<GameObject>();
        int finished = 0;
        spawner.OnSpawn.Register(spawned.Add);
        spawner.OnFinishAllSpawns.Register(() => finished++);
        // One step lets the spawner start before it is asked to spawn.
        EngineLoop.Step();

        spawner.SpawnByKey("Coins");
        // Three coins are spawned 0.1 s apart. By 0.15 s the first two exist, and by 0.35 s the
        // third does; the finish event fires once for the whole key.
        EngineLoop.Run(0.15f);
        Assert.Equal(2, spawned.Count);
        EngineLoop.Run(0.2f);
        Assert.Equal(3, spawned.Count);
        Assert.Equal(1, finished);
        // Each coin is expected at the spawner's position, under the given parent, with its x
        // scale taking the −1 sign of the mirror transform.
        Assert.All(spawned, c => Assert.Equal(new Vector3(2f, 1f, 0f), c.transform.position));
        Assert.All(spawned, c => Assert.Same(parent, c.transform.parent));
        Assert.All(spawned, c => Assert.Equal(-1f, c.transform.localScale.x));

        spawner.SpawnByKey("Star");
        // The star has no delay, so its finish is counted without any further step.
        Assert.Equal(2, finished);
        Assert.Equal(new Vector3(0f, 5f, 0f), Named("Star").Single().position);
    }

    [Fact]
    public void SpawnWithCustomMovementGivesEachSpawnTheNextGroupsMove()
    {
        var bat = EngineLoop.NewPrefab("Bat", typeof(Rigidbody2D), typeof(CustomMoveBehaviour));
        bat.GetComponent<Rigidbody2D>().gravityScale = 0f;
        Set(bat.GetComponent<CustomMoveBehaviour>(), "_rigidbody2D", bat.GetComponent<Rigidbody2D>());
        var spawner = Make<SpawnObjectWithCustomMovementBehaviour>();
        Set(spawner, "_spawnSources", new List<SpawnObjectInfo> { new SpawnObjectInfo { Key = "Bats", SpawnSource = Source(bat), SpawnNumber = 2 } });
        // With the group changed per spawn, one bat gets the upward move and the other the
        // downward one. Sorting the y velocities keeps the assert independent of the order in
        // which the bodies are found.
        Set(spawner, "_changeGroupByEachSpawn", true);
        Set(spawner, "_customMovesGroupInfos", new List<SpawnWithCustomMoveConfigGroupInfo>
        {
            new SpawnWithCustomMoveConfigGroupInfo { CustomMoves = new List<CustomMoveInfo> { MoveTests.Move(Vector2.up, Vector2.up, 1f) } },
            new SpawnWithCustomMoveConfigGroupInfo { CustomMoves = new List<CustomMoveInfo> { MoveTests.Move(Vector2.down, Vector2.down, 1f) } }
        });
        EngineLoop.Step();

        spawner.SpawnByKey("Bats");
        EngineLoop.Step();

        var bats = Object.FindObjectsOfType<Rigidbody2D>().Select(b => b.velocity.y).OrderBy(y => y);
        Assert.Equal(new[] { -1f, 1f }, bats);
    }

    [Fact]
    public void SpawnObjectsSpawnsAtItsPointsEveryDelayUntilStopped()
    {
        var spawner = Make<SpawnObjectsBehaviour>();
        spawner.SpawnPoints = new List<Vector3> { new Vector3(1f, 1f, 0f), new Vector3(-1f, -1f, 0f) };
        Set(spawner, "_spawnSource", Source(EngineLoop.NewPrefab("Rock")));
        Set(spawner, "_spawnDelay", 0.2f);

        spawner.StartSpawn();
        // With a 0.2 s delay, 0.5 s of spawning gives spawns at 0, 0.2 and 0.4 s. The 0.5 s after
        // StopSpawn must add none, which leaves three rocks.
        EngineLoop.Run(0.5f);
        spawner.StopSpawn();
        EngineLoop.Run(0.5f);

        var rocks = Named("Rock");
        Assert.Equal(3, rocks.Count);
        Assert.All(rocks, r => Assert.Contains(r.position, spawner.SpawnPoints));
    }

    [Fact]
    public void FountainLaunchesItsObjectUpThenPullsItDown()
    {
        var obj = new GameObject("Drop");
        obj.SetActive(false);
        obj.AddComponent<Rigidbody2D>().gravityScale = 0f;
        obj.AddComponent<Motor2D>();
        var fountain = obj.AddComponent<FountainSpawnBehaviour>();
        fountain.angleVariation = 0f;
        fountain.launchForce = 4f;
        fountain.gravityPull = 8f;
        obj.SetActive(true);

        // The expected heights fit an upward speed of 4 pulled down at 8: 4·0.5 − 4·0.25 = 1 at
        // half a second, and 4 − 4 = 0 at one second. Meanwhile x grows by 4 per second.
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, obj.transform.position.y, 1);
        EngineLoop.Run(0.5f);
        Assert.Equal(0f, obj.transform.position.y, 1);
        Assert.Equal(4f, obj.transform.position.x, 1);
    }

    [Fact]
    public void CompositeSpawnsItsHeadThenItsPartsWhichGoWithTheHead()
    {
        var head = Bullet<BulletBasic>(name: "Head");
        var composite = Loader.Asset<CompositeSpawnSource>(("HeadSpanwer", Source(head.gameObject)), ("CompositeSpawner", new[]
        {
            new SpawnObjectInfo { SpawnSource = Source(EngineLoop.NewPrefab("Wing")), SpawnDelay = 0.2f },
            new SpawnObjectInfo { SpawnSource = Source(Bullet<BulletBasic>(name: "Tail").gameObject), SpawnDelay = 0.4f }
        }));

        var spawned = composite.Spawn();
        // At 0.3 s the wing's 0.2 s delay has passed but the tail's 0.4 s has not; by 0.5 s both
        // parts exist.
        EngineLoop.Run(0.3f);
        Assert.Single(Named("Wing"));
        Assert.Empty(Named("Tail"));
        EngineLoop.Run(0.2f);
        Assert.Single(Named("Tail"));
        Assert.True(composite.ContaisType<BulletBasic>());

        // Destroying the head is expected to remove both parts as well and to leave no
        // CoroutineHolder behind.
        spawned.GetComponent<BulletBasic>().DestroyThis();
        EngineLoop.Run(0.5f);
        Assert.Empty(Named("Head"));
        Assert.Empty(Named("Wing"));
        Assert.Empty(Named("Tail"));
        Assert.Empty(Object.FindObjectsOfType<CoroutineHolder>());
    }

    [Fact]
    public void SourcesOfPrefabsWithoutAPoolIdSpawnTheirOwnPrefab()
    {
        var red = Source(Bullet<BulletBasic>(name: "Red").gameObject);
        var blue = Source(Bullet<BulletMine>(name: "Blue").gameObject);

        // Only the prefix is checked, since the spawned copy's name may carry a suffix.
        Assert.StartsWith("Red", red.Spawn().name);
        Assert.NotNull(blue.Spawn().GetComponent<BulletMine>());
    }
}
