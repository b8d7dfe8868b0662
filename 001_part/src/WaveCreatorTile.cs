/*
 * Holds the editor-side data for one wave tile and converts it to and from WaveTile. A tile has
 * three path curves (entry, mid, end) plus events and a leave trigger. TilePathCurve estimates a
 * path's duration by stepping a simulated walker one fixed timestep at a time and applying speed
 * events as it passes them. WaveCreatorTile's ExtractTile and SetupFromTile go in opposite
 * directions and are used by WaveCreator's CreateData and LoadFromWaveData. Clone gives each side
 * its own TilePathCurve objects, though the Events arrays remain shared references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WaveCreatorTileValues
{
    [Header("Paths")]
    public TilePathCurve EntryPath;
    public TilePathCurve MidPath;
    public TilePathCurve EndPath;

    [Header("Events")]
    public GlobalEvent OnStartEvent;
    public GlobalEvent OnFinishEvent;

    [Header("Trigger To Leave")]
    public GlobalEvent TileTriggerToLeave;
    /// <summary>
    /// This is copied to WaveTile's OnlyMyTriggerToLeave.
    /// </summary>
    public bool OnlyTileTriggerToLeave;
}

[Serializable]
public class TilePathCurve
{
    public MoveWalkerParameter MoveConfig;

    [DisplayName("Event")]
    public PathCurveEvent[] Events = new PathCurveEvent[0];

    public GlobalEvent CustomFinishEvent = null;
    public bool OnlyCustomFinishEvent = false;

    /// <summary>
    /// A path counts only when its MoveConfig has a curve. An invalid path has zero duration and is
    /// not drawn.
    /// </summary>
    public bool ValidPath => MoveConfig.Curve != null;

    public float GetDuration(PathEventReader reader, CurveDelay defaultDelay)
    {
        if (!ValidPath)
        {
            return 0f;
        }

        // A LoopCount below 1 counts as one pass, so 0 gives 1 and 3 gives 3.
        int loopCount = Mathf.Max(1, MoveConfig.LoopCount);

        var curveDelay = MoveConfig.Delay;
        // The path's own delay is used only when UseCustomDelay is set; otherwise the wave's
        // default for this stage applies.
        if (!MoveConfig.Delay.UseCustomDelay)
        {
            curveDelay = defaultDelay;
        }

        // The in and out delays are added once, not per loop, and clamped at zero. For example,
        // delays 0.5 and 1, a 2-second curve and 3 loops give 1.5 + 6 = 7.5.
        var delay = Mathf.Max(0, curveDelay.InDealy + curveDelay.OutDelay);
        return delay + GetCurveDuration(reader) * loopCount;
    }

    private float GetCurveDuration(PathEventReader reader)
    {
        float totalSize = MoveConfig.Curve.Size;
        float sum = 0;

        MoveWalkerParameter currentMovement = MoveConfig;

        // A walker starting at exactly zero speed is given a tiny speed so the stepping below
        // still starts.
        if (currentMovement.CurrentSpeed == 0)
        {
            currentMovement.CurrentSpeed = .001f;
        }

        PathCurveEvent[] curveEvents = new PathCurveEvent[] { };
        // Events are considered only when a reader is passed; with a null reader both their
        // durations and their speed changes are ignored.
        if (reader != null)
        {
            curveEvents = Events.ToArray();
        }

        var exeList = new List<PathCurveEvent>();
        for (int i = 0; i < curveEvents.Length; i++)
        {
            var curveEvent = curveEvents[i];
            if (curveEvent.Event != null)
            {
                // Each event's own duration is added once up front, wherever it sits on the path.
                sum += curveEvent.Event.GetDuration();
            }
        }

        float progressPathPercent = 0;
        // Each iteration is one physics step: it adds fixedDeltaTime, applies acceleration and
        // advances progress by the normalized speed. Events receive progress as a fraction of
        // totalSize. For example, with totalSize 10, a steady normalized speed of 0.5 and a 0.02
        // timestep, progress runs 0, 0.5 … 10. That is 21 iterations, or 0.42 seconds.
        while (progressPathPercent <= totalSize)
        {
            currentMovement = TryUpdateMoveConfig(curveEvents, progressPathPercent / totalSize, exeList, currentMovement);

            sum += Time.fixedDeltaTime;
            currentMovement.CurrentSpeed += currentMovement.NormalizedAcceleration;
            if (currentMovement.CurrentSpeed <= 0 && currentMovement.Acceleration <= 0)
            {
                // Speed can no longer grow, so the walker would never arrive; the same minimum as
                // above keeps it advancing.
                currentMovement.CurrentSpeed = .001f;
            }
            progressPathPercent += currentMovement.NormalizedSpeed;
        }

        return sum;
    }

    private static MoveWalkerParameter TryUpdateMoveConfig(PathCurveEvent[] configs, float distancePercent, List<PathCurveEvent> alreadyReadEvents, MoveWalkerParameter currentConfig)
    {
        foreach (var config in configs)
        {
            // Each event is applied at most once, the first step its target percent is passed. A
            // SpeedPathEvent replaces speed and acceleration from then on; any other event is only
            // marked as read.
            if (config.CurrentPercentIsBiggerThanTarget(distancePercent) && !alreadyReadEvents.Contains(config))
            {
                alreadyReadEvents.Add(config);


                if (config.Event is SpeedPathEvent)
                {
                    SpeedPathEvent speedEvent = (SpeedPathEvent)config.Event;
                    currentConfig.CurrentSpeed = speedEvent.CurrentSpeed;
                    currentConfig.Acceleration = speedEvent.Acceleration;
                }
            }
        }

        return currentConfig;
    }

    /// <summary>
    /// Events is an array, so the clone shares the same array object.
    /// </summary>
    public TilePathCurve Clone()
    {
        return new TilePathCurve()
        {
            MoveConfig = MoveConfig,
            Events = Events,
            CustomFinishEvent = CustomFinishEvent,
            OnlyCustomFinishEvent = OnlyCustomFinishEvent
        };
    }
}

/// <summary>
/// One object of a wave laid out in the editor as a child of the WaveCreator. Its world position is
/// the tile position (the creator sits at the origin); the rotation is kept only when UseRotation is
/// set. Draws its paths as gizmos.
/// </summary>
public class WaveCreatorTile : MonoBehaviour
{
    public SpawnSource Source;
    public bool UseRotation;
    public WaveCreatorTileValues Values = new WaveCreatorTileValues()
    {
        EntryPath = new TilePathCurve(),
        MidPath = new TilePathCurve(),
        EndPath = new TilePathCurve()
    };

    [HideInInspector]
    public float MinDistanceToRenderGizmos = .1f;
    [HideInInspector]
    public bool ShowMovementLines = true;

    /// <summary>
    /// A tile without a source gives no data and is left out of the wave.
    /// </summary>
    public WaveTile ExtractTile()
    {
        if (Source == null)
            return null;

        // TilePosition is the world position. Rotation is left empty unless UseRotation is set.
        return new WaveTile()
        {
            Source = Source,
            OnStartEvent = Values.OnStartEvent,
            OnFinishEvent = Values.OnFinishEvent,
            TriggerToLeave = Values.TileTriggerToLeave,
            OnlyMyTriggerToLeave = Values.OnlyTileTriggerToLeave,
            TilePosition = transform.position,
            Rotation = UseRotation ? new QuaternionNullable(transform.rotation) : new QuaternionNullable(),
            EntryPath = Values.EntryPath.Clone(),
            MidPath = Values.MidPath.Clone(),
            EndPath = Values.EndPath.Clone()
        };
    }

    public void SetupFromTile(WaveTile tile)
    {
        Source = tile.Source;
        transform.position = tile.TilePosition;
        // A tile with no stored rotation turns UseRotation off and resets the transform to
        // identity.
        UseRotation = tile.Rotation.HasValue;
        transform.rotation = tile.Rotation.GetValueOrDefault(Quaternion.identity);
        Values = new WaveCreatorTileValues()
        {
            EntryPath = tile.EntryPath.Clone(),
            MidPath = tile.MidPath.Clone(),
            EndPath = tile.EndPath.Clone(),
            OnStartEvent = tile.OnStartEvent,
            OnFinishEvent = tile.OnFinishEvent,
            TileTriggerToLeave = tile.TriggerToLeave,
            OnlyTileTriggerToLeave = tile.OnlyMyTriggerToLeave
        };
    }

    /// <summary>
    /// The entry path is drawn ending on the tile, the mid path from the tile and the end path from
    /// where the mid path ends.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!ShowMovementLines)
            return;

        Vector3 position = transform.position;
        if (Values.EntryPath.ValidPath)
            DrawPath(Values.EntryPath.MoveConfig.Curve, position + Values.EntryPath.MoveConfig.Curve.DeltaEndPoint, Color.green);
        // Only the mid path moves position, so the end path starts where the mid path finishes, or
        // at the tile when there is no mid path.
        if (Values.MidPath.ValidPath)
            position = DrawPath(Values.MidPath.MoveConfig.Curve, position, Color.yellow);
        if (Values.EndPath.ValidPath)
            DrawPath(Values.EndPath.MoveConfig.Curve, position, Color.red);
    }

    private Vector3 DrawPath(PathCurve curve, Vector3 start, Color color)
    {
        Gizmos.color = color;
        Vector3 lastSample = Vector3.zero;
        Vector3 position = start;
        float size = curve.Size;
        // The curve is sampled every MinDistanceToRenderGizmos until one step past its size. Each
        // returned point is added to the running position as a step offset. For example, size 1
        // with spacing 0.1 gives about ten segments. A step of zero or less would never end the
        // loop; WaveCreator.Update copies in a value clamped to at least 0.01.
        for (float distance = MinDistanceToRenderGizmos; distance < size + MinDistanceToRenderGizmos; distance += MinDistanceToRenderGizmos)
        {
            Vector3 next = position + curve.GetPointByDistance(distance, ref lastSample);
            Gizmos.DrawLine(position, next);
            position = next;
        }
        // Returns the last drawn point, which OnDrawGizmos uses as the end path's start.
        return position;
    }
}
