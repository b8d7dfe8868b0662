using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Per-tile editor values: three path segments, their events and the leave trigger.
/// </summary>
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
    /// A path without a curve contributes zero duration.
    /// </summary>
    public bool ValidPath => MoveConfig.Curve != null;

    public float GetDuration(PathEventReader reader, CurveDelay defaultDelay)
    {
        if (!ValidPath)
        {
            return 0f;
        }

        // Loop counts below 1 still play once.
        int loopCount = Mathf.Max(1, MoveConfig.LoopCount);

        var curveDelay = MoveConfig.Delay;
        if (!MoveConfig.Delay.UseCustomDelay)
        {
            curveDelay = defaultDelay;
        }

        // Negative total delays are clamped to 0; e.g. in 0.5 and out 0.25 with 2 loops of a 3 s
        // curve gives 0.75 + 6 = 6.75 s.
        var delay = Mathf.Max(0, curveDelay.InDealy + curveDelay.OutDelay);
        return delay + GetCurveDuration(reader) * loopCount;
    }

    private float GetCurveDuration(PathEventReader reader)
    {
        float totalSize = MoveConfig.Curve.Size;
        float sum = 0;

        // This assumes MoveWalkerParameter is a value type, so the simulation changes a copy
        // rather than the stored config.
        MoveWalkerParameter currentMovement = MoveConfig;

        if (currentMovement.CurrentSpeed == 0)
        {
            // A zero speed would never advance along the path, so the loop below could not end.
            currentMovement.CurrentSpeed = .001f;
        }

        PathCurveEvent[] curveEvents = new PathCurveEvent[] { };
        if (reader != null)
        {
            // Events are only considered when a reader is passed; with null, speed events are
            // ignored too.
            curveEvents = Events.ToArray();
        }

        var exeList = new List<PathCurveEvent>();
        for (int i = 0; i < curveEvents.Length; i++)
        {
            var curveEvent = curveEvents[i];
            if (curveEvent.Event != null)
            {
                sum += curveEvent.Event.GetDuration();
            }
        }

        // Simulates the walker one fixed physics step at a time; e.g. size 1 at 0.02 per step
        // takes 51 steps, about 1.02 s at a 0.02 s step.
        float progressPathPercent = 0;
        while (progressPathPercent <= totalSize)
        {
            currentMovement = TryUpdateMoveConfig(curveEvents, progressPathPercent / totalSize, exeList, currentMovement);

            sum += Time.fixedDeltaTime;
            currentMovement.CurrentSpeed += currentMovement.NormalizedAcceleration;
            progressPathPercent += currentMovement.NormalizedSpeed;
        }

        return sum;
    }

    private static MoveWalkerParameter TryUpdateMoveConfig(PathCurveEvent[] configs, float distancePercent, List<PathCurveEvent> alreadyReadEvents, MoveWalkerParameter currentConfig)
    {
        foreach (var config in configs)
        {
            // Each event applies at most once, the first step its target percent is passed.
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
    /// Shallow copy: the Events array is shared with the original.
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
