/*
 * Exercises waves in several forms: a WaveData of two tiles that spawn pooled walkers, played from
 * a time-progress timeline, started directly, authored and reloaded with WaveCreator, and replayed
 * with WaveTester. Walker and Wave build the shared fixtures. Tests advance EngineLoop by time and
 * read the positions of the live members found through Members. The asserted times and positions
 * follow from the path lengths and speeds passed to LevelLayout.Walk.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Loader;

public class WaveTests : Host
{
    /// <summary>A pooled wave member: it walks its paths and nothing else.</summary>
    private static GameObject Walker()
    {
        // The pool id "Walker" groups the spawned copies. The components added here only let the
        // object walk paths, read path events and report as a wave member.
        var walker = LevelLayout.Prefab(new GameObject("Walker"));
        Set(walker.AddComponent<WorldObject>(), "_poolUID", "Walker");
        walker.AddComponent<PathWalker>();
        walker.AddComponent<PathEventReader>();
        walker.AddComponent<WaveObject>();
        return walker;
    }

    /// <summary>
    /// With the default null there is no trigger that makes the wave leave early.
    /// </summary>
    private static WaveData Wave(GlobalEvent leave = null)
    {
        var source = Asset<SingleSpawnSource>(("_prefab", Walker()));
        // Each tile enters along 2 units leftward at speed 2, moves up 1 unit, and then leaves
        // along 2 units rightward.
        WaveTile Tile(float y) => new WaveTile
        {
            Source = source,
            TilePosition = new Vector3(2f, y, 0f),
            EntryPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.left * 2f), 2f),
            MidPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.up), 1f),
            EndPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.right * 2f), 2f)
        };
        // Two tiles, at y 1 and y -1, so every wave spawns two members.
        return Asset<WaveData>(("Tiles", new[] { Tile(1f), Tile(-1f) }), ("DefaultTriggerToLeave", leave));
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so members that have been deactivated drop out of
    /// this list.
    /// </summary>
    private static List<WaveObject> Members() => Object.FindObjectsOfType<WaveObject>().ToList();

    [Fact]
    public void WaveOnTheTimeline_SpawnsEachTile_RaisesSpawn_AndSendsItOffAtItsEndTime()
    {
        var wave = Wave();
        // The wave is due at 0.5 s and blocks the time progress while it runs.
        var entry = new WaveSpawnInfo { StartTime = 0.5f, BlockTime = true, WaveData = wave, OnSpawnWave = Asset<GlobalEvent>(), OnUnSpawnWave = Asset<GlobalEvent>() };
        object spawned = null;
        entry.OnSpawnWave.AfterExecute.Register(info => spawned = info.Caller);
        var progress = Make<GameTimeProgressController>();
        progress.AddGameTimeProgressList(LevelLayout.Timeline(entry).GetProgressObjects());

        progress.StartTimeProgress();
        // At 0.45 s the start time has not been reached yet; by 0.55 s the spawn event has fired
        // with the wave data as its caller.
        EngineLoop.Run(0.45f);
        Assert.Null(spawned);
        EngineLoop.Run(0.1f);
        Assert.Same(wave, spawned);
        // Members start at the tile x of 2 plus the 2-unit entry path, which gives 4, and then
        // walk left onto their tiles.
        Assert.Equal(new[] { 4f, 4f }, Members().Select(x => Mathf.Round(x.transform.position.x)));

        // First every member reaches its tile at x 2, and then every member heads right along its
        // end path.
        Assert.True(EngineLoop.RunUntil(() => Members().All(x => x.transform.position.x < 2.01f), 2f));
        Assert.True(EngineLoop.RunUntil(() => Members().All(x => x.transform.position.x > 2.01f), 5f));
        // The members leave at the entry's end time, within 0.05 s.
        Assert.Equal(entry.EndTime, Time.time, 0.05f);
        // The mid path lifts each tile by 1, so y 1 becomes 2 and y -1 becomes 0.
        Assert.Equal(new[] { 2f, 0f }, Members().Select(x => Mathf.Round(x.transform.position.y)).OrderByDescending(y => y));
        // Once both members are gone the wave ends, and the timeline stops running.
        Assert.True(EngineLoop.RunUntil(() => Members().Count == 0, 2f));
        Assert.False(progress.IsRunning());
    }

    [Fact]
    public void Wave_EndsEarly_WhenItsMembersAreGone_OrOnItsLeaveTrigger()
    {
        var leave = Asset<GlobalEvent>();
        // Unlike the first test, this wave has a leave trigger.
        var entry = new WaveSpawnInfo { BlockTime = true, WaveData = Wave(leave), OnUnSpawnWave = Asset<GlobalEvent>() };
        int unspawned = 0, started = 0, finished = 0;
        entry.OnUnSpawnWave.AfterExecute.Register(info => unspawned++);
        entry.WaveData.OnStartEvent.Register(data => started++);
        entry.WaveData.OnFinishEvent.Register(data => finished++);
        var progress = Make<GameTimeProgressController>();
        progress.AddGameTimeProgressList(LevelLayout.Timeline(entry).GetProgressObjects());
        progress.StartTimeProgress();
        EngineLoop.Run(0.5f);

        // Destroying both members right after they spawn ends the wave early. The unspawn event
        // fires once and the progress stops.
        Members().ForEach(x => x.GetComponent<WorldObject>().ForceDestroy());
        EngineLoop.Run(0.1f);
        Assert.Equal(1, unspawned);
        Assert.Equal(1, started);
        Assert.False(progress.IsRunning());

        // This run bypasses the timeline. The leave trigger fires 0.5 s in, which raises the
        // finish count to 2 counting the early end above.
        entry.WaveData.CreateInGameWave().Start();
        EngineLoop.Run(0.5f);
        leave.SelfTrigger();
        Assert.Equal(2, finished);
        Assert.True(EngineLoop.RunUntil(() => Members().Count == 0, 1.5f));
    }

    [Fact]
    public void WaveMember_WalksEntryMidLoopedAndEndPaths_WithDelaysAndPathEvents_ThenFinishes()
    {
        // Reaching this event sets the walking speed to 4.
        var speedUp = Asset<SpeedPathEvent>(("CurrentSpeed", 4f));
        var tile = new WaveTile
        {
            Source = Asset<SingleSpawnSource>(("_prefab", Walker())),
            TilePosition = new Vector3(1f, 0f, 0f),
            EntryPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.left * 2f), 2f, 0.5f),
            MidPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.up), 2f),
            EndPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.right * 2f), 2f)
        };
        // The speed-up fires halfway along the mid path.
        tile.MidPath.Events = new[] { new PathCurveEvent { Event = speedUp, TargetPercent = 0.5f } };
        var times = new List<float>();
        // The last argument gives the two mid-path loops that the timings below depend on.
        var member = tile.Spawn(null, new CurveDelay(), false, 2);
        member.OnEntryPathFinish.Register(() => times.Add(Time.time));
        member.OnMidPathEnd.Register(() => times.Add(Time.time));
        member.OnFinishMove.Register(() => times.Add(Time.time));

        member.StartWaveLogic();
        // The spawn point is the tile x of 1 plus the 2-unit entry path.
        Assert.Equal(new Vector3(3f, 0f, 0f), member.transform.position);
        EngineLoop.Run(0.45f);
        // The member is still at its spawn point at 0.45 s because the entry path waits 0.5 s
        // first.
        Assert.Equal(new Vector3(3f, 0f, 0f), member.transform.position);
        Assert.True(EngineLoop.RunUntil(() => times.Count == 3, 5f));
        EngineLoop.Run(0.5f);
        Assert.Equal(3, times.Count);

        // Entry: 0.5 s wait + 2 units at 2/s; mid twice: half a unit at 2/s, then at 4/s; end: 2 units at 2/s
        // (each walk takes a step more than its length).
        Assert.Equal(1.5f, times[0], 0.06f);
        // Each mid loop takes 0.5/2 + 0.5/4 = 0.375 s, so two loops come to 0.75 s, close to the
        // expected 0.8 s.
        Assert.Equal(0.8f, times[1] - times[0], 0.06f);
        Assert.Equal(1f, times[2] - times[1], 0.06f);
        // The end point is the tile (1, 0), plus two mid loops of 1 unit up, plus 2 units right,
        // which gives (3, 2).
        Assert.Equal(0f, Vector3.Distance(new Vector3(3f, 2f, 0f), member.transform.position), 2);
        // A finished member is deactivated, and the next Spawn hands back this same instance.
        Assert.False(member.gameObject.activeInHierarchy);

        int finished = 0;
        Assert.Same(member, tile.Spawn(null, new CurveDelay(), false, 1));
        member.OnFinishMove.Register(() => finished++);
        member.StartWaveLogic();
        Assert.True(EngineLoop.RunUntil(() => finished > 0, 5f));
        EngineLoop.Run(0.5f);
        // A handler registered after the respawn counts exactly one finish for this single-loop
        // run.
        Assert.Equal(1, finished);
    }

    /// <summary>The editor is not playing while a wave is authored.</summary>
    private static void Playing(bool playing) => typeof(Application).GetProperty("isPlaying").SetValue(null, playing);

    [Fact]
    public void WaveCreator_MakesWaveDataFromItsTiles_LoadsItBack_AndGivesItsDuration()
    {
        // The finally block restores play mode so that later tests still run as if playing.
        Playing(false);
        try
        {
            var creator = Make<WaveCreator>();
            creator.WaveName = "Made";
            creator.SpawnDelayAccumulativeForTile = new CurveDelay(0.5f, 0f, true);
            var source = Asset<SingleSpawnSource>(("_prefab", Walker()));
            // The tile at the origin gets no source.
            foreach (var position in new[] { new Vector3(1f, -1f, 0f), new Vector3(2f, 1f, 0f), Vector3.zero })
            {
                var tile = creator.CreateTile();
                tile.transform.position = position;
                tile.Source = position == Vector3.zero ? null : source;
                tile.Values.MidPath = LevelLayout.Walk(LevelLayout.Path(Vector3.zero, Vector3.up), 1f);
            }
            EngineLoop.Step();

            var data = creator.CreateData();
            Assert.Equal("Made", data.name);
            // The tile without a source is left out, and the remaining two come out in the order
            // shown.
            Assert.Equal(new[] { new Vector3(2f, 1f, 0f), new Vector3(1f, -1f, 0f) }, data.Tiles.Select(x => x.TilePosition));
            // The expected duration is about 1 + 1.02 s, with a tolerance of 0.03.
            Assert.Equal(1f + 1.02f, creator.GetDuration(), 0.03f);

            // Loading the created data into a fresh creator must rebuild the same tile positions
            // and the same duration.
            var loaded = Make<WaveCreator>();
            loaded.WaveToLoad = data;
            loaded.LoadWave();
            EngineLoop.Step();
            Assert.Equal(data.Tiles.Select(x => x.TilePosition), loaded.Tiles.Select(x => x.transform.position));
            Assert.Equal(creator.GetDuration(), loaded.GetDuration());
        }
        finally
        {
            Playing(true);
        }
    }

    [Fact]
    public void WaveTester_PlaysTheWavesOfItsGroupOneAfterAnother()
    {
        var tester = Make<WaveTester>();
        // Two waves are played with a 0.5 s gap between them.
        tester.Group = LevelLayout.Timeline(new WaveSpawnInfo { WaveData = Wave() }, new WaveSpawnInfo { WaveData = Wave() });
        Set(tester, "_delayInWaves", 0.5f);
        EngineLoop.Run(0.3f);
        // At 0.3 s the first wave's two members are present.
        Assert.Equal(2, Members().Count);

        // The second wave's two members appear within 1 s of the first wave emptying.
        Assert.True(EngineLoop.RunUntil(() => Members().Count == 0, 5f));
        Assert.True(EngineLoop.RunUntil(() => Members().Count == 2, 1f));
    }

    [Fact]
    public void WaveTester_AWaveEndingEarlyStartsNoWaveAgainWhileTheNextIsDue()
    {
        // Here the waves are given as Data rather than as a timeline group, with a 1 s gap.
        var tester = Make<WaveTester>();
        tester.Data = new[] { Wave(), Wave() };
        Set(tester, "_delayInWaves", 1f);
        EngineLoop.Run(0.1f);
        // This ends the first wave early.
        Members().ForEach(x => x.GetComponent<WorldObject>().ForceDestroy());

        EngineLoop.Run(2.4f);
        // After 2.4 s only the second wave's two members exist, so the early end did not start the
        // first wave again.
        Assert.Equal(2, Members().Count);
    }
}
