/*
 * Serializable description of one object in a wave: a spawn source, position, optional rotation,
 * three paths and tile events. Spawn creates an instance from Source, drops any instance without a
 * WaveObject, and configures it with clones of the paths and the chosen leave event. It also hooks
 * the tile's own start and finish events to the object. The duration methods add up path
 * durations, each clamped at zero. UpdateDelay writes the wave's default delays into the tile's
 * own paths before spawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class WaveTile
{
    public SpawnSource Source;
    public GlobalEvent OnStartEvent;
    public GlobalEvent OnFinishEvent;
    public GlobalEvent TriggerToLeave;
    public bool OnlyMyTriggerToLeave;
    [PositionHandle]
    public Vector3 TilePosition;
    public QuaternionNullable Rotation = new QuaternionNullable();
    public TilePathCurve EntryPath = new TilePathCurve();
    public TilePathCurve MidPath = new TilePathCurve();
    public TilePathCurve EndPath = new TilePathCurve();


    public WaveObject Spawn(GlobalEvent defaultFinishEvent, CurveDelay extraEntryDelay, bool timelineInfinityLoop, int timelineLoopNumber)
    {
        var go = Source.Spawn();
        var obj = go.GetComponent<WaveObject>();
        if (obj == null)
        {
            // Returning null tells WaveInGame to skip this tile.
            GameObject.DestroyImmediate(go);
            return null;
        }
        SetupObject(obj, defaultFinishEvent, extraEntryDelay, timelineInfinityLoop, timelineLoopNumber);
        return obj;
    }

    private void SetupObject(WaveObject waveObject, GlobalEvent defaultFinishEvent, CurveDelay extraEntryDelay, bool timelineInfinityLoop, int timelineLoopNumber)
    {
        waveObject.transform.rotation = Rotation.GetValueOrDefault(waveObject.transform.rotation);
        // OnlyMyTriggerToLeave uses the tile's trigger even when it is null. Otherwise a tile
        // trigger that differs from the default is combined with it through Union, and a missing
        // trigger falls back to the default.
        var finishEvent = defaultFinishEvent;
        if (OnlyMyTriggerToLeave)
        {
            finishEvent = TriggerToLeave;
        }
        else if (TriggerToLeave != null && TriggerToLeave != defaultFinishEvent)
        {
            finishEvent = TriggerToLeave.Union(defaultFinishEvent);
        }
        var entryPath = EntryPath.Clone();
        // The delay is added to the clone only. For example, a tile at index 2 in WaveInGame gets
        // three times the wave's per-tile delay on top of its own.
        if (!entryPath.MoveConfig.IgnoreAccumalitiveDelay)
        {
            entryPath.MoveConfig.Delay += extraEntryDelay;
        }
        var config = new WaveObjectSetup()
        {
            EntryPath = entryPath,
            MidPath = MidPath.Clone(),
            EndPath = EndPath.Clone(),
            TilePosition = TilePosition,
            FinishEvent = finishEvent,
            FromTile = this,
            InfinityLoopMidPath = timelineInfinityLoop,
            LoopNumberMidPath = timelineLoopNumber,
            LoopCountMidPath = 1
        };
        waveObject.Setup(config);
        // The tile's own events fire with the tile as their argument, while the object's stage
        // events fire without arguments.
        waveObject.OnEntryPathStart.Register(() =>
        {
            if (OnStartEvent != null)
            {
                OnStartEvent.Trigger(this);
            }
        });
        waveObject.OnFinishMove.Register(() =>
        {
            if (OnFinishEvent != null)
            {
                OnFinishEvent.Trigger(this);
            }
        });
    }

    public float GetTileDuration(CurveDelay entryDefaultDelay, CurveDelay midDelay, CurveDelay endDelay, CurveDelay accumulativeDelay)
    {
        float totalDuration = 0;
        // reader stays null when the source has no PathEventReader. It is passed on as is.
        Source.TryGetComponent<PathEventReader>(out var reader);
        // The total is the entry path plus the mid path, with the accumulative delay added only
        // when it uses a custom delay.
        totalDuration += GetEntryPathDuration(entryDefaultDelay, accumulativeDelay, reader);
        totalDuration += GetMidPathDuration(midDelay, reader);

        return totalDuration;
    }

    public float GetEntryPathDuration(CurveDelay defaultDelay, CurveDelay accumulativeDelay)
    {
        // This overload looks up the reader itself and otherwise matches the one below.
        Source.TryGetComponent<PathEventReader>(out var reader);
        var extraDelay = 0f;
        if (accumulativeDelay.UseCustomDelay)
        {
            extraDelay = accumulativeDelay.TotalDelay;
        }
        return Mathf.Max(0, EntryPath.GetDuration(reader, defaultDelay)) + extraDelay;
    }

    public float GetEntryPathDuration(CurveDelay defaultDelay, CurveDelay accumulativeDelay, PathEventReader reader)
    {
        var extraDelay = 0f;
        if (accumulativeDelay.UseCustomDelay)
        {
            extraDelay = accumulativeDelay.TotalDelay;
        }
        return Mathf.Max(0, EntryPath.GetDuration(reader, defaultDelay)) + extraDelay;
    }

    public float GetMidPathDuration(CurveDelay defaultDelay, PathEventReader reader)
    {
        return Mathf.Max(0, MidPath.GetDuration(reader, defaultDelay));
    }

    public float GetEndPathDuration(CurveDelay defaultDelay, PathEventReader reader)
    {
        return Mathf.Max(0, EndPath.GetDuration(reader, defaultDelay));
    }

    public void UpdateDelay(CurveDelay entryDefaultDelay, CurveDelay midDelay, CurveDelay endDelay)
    {
        // A path takes the wave's default delay only when it has no custom delay and does not
        // ignore defaults. These writes change the tile's stored paths, not a clone.
        if (!EntryPath.MoveConfig.Delay.UseCustomDelay && !EntryPath.MoveConfig.IgnoreDefaultDelay)
        {
            EntryPath.MoveConfig.Delay = entryDefaultDelay;
        }
        if (!MidPath.MoveConfig.Delay.UseCustomDelay && !MidPath.MoveConfig.IgnoreDefaultDelay)
        {
            MidPath.MoveConfig.Delay = midDelay;
        }
        if (!EndPath.MoveConfig.Delay.UseCustomDelay && !EndPath.MoveConfig.IgnoreDefaultDelay)
        {
            EndPath.MoveConfig.Delay = endDelay;
        }
    }
}
