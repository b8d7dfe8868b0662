/*
 * Runs one timed segment that a caller drives with the current time: the first Execute fires
 * OnStart, each call fires pending events in TimeToActive order, and reaching EndTime fires OnEnd.
 * Deserialization resets the run state and hooks OnEnd to set the executed flag, so IsExecuted
 * turns true on a normal end or on ForceFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GameTimeProgressExecution : ISerializationCallbackReceiver
{
    public VoidGameEvent OnStart = new VoidGameEvent();
    public VoidGameEvent OnEnd = new VoidGameEvent();
    public VoidGameEvent OnLoopEvent = new VoidGameEvent();

    public List<GameProgressTimeExecutionEvent> InternalEvents = new List<GameProgressTimeExecutionEvent>();

    public bool CanResizibleInTimeline = true;
    public string Name;
    public float StartTime;
    public float DurationTime;
    public bool BlockTime;
    public bool CanAntecipate;

    public bool UseInfinityLoop;
    public int LoopNumber;
    [HideInInspector]
    public int LoopCount = 1;

    protected bool _isFirstTime = true;
    protected bool _executed = default;

    /* ȯ CALCULATIONS */
    public float EndTime
    {
        get
        {
            // GetDuration is virtual, so an override moves EndTime too; StartTime 4 with
            // DurationTime 2 gives 6.
            return StartTime + GetDuration();
        }
    }

    public bool IsExecuted
    {
        get
        {
            return _executed;
        }
    }
    /* ȯ CALCULATIONS */

    public void Execute(float currentTime)
    {
        // No StartTime check here; the caller decides when to call. A first call at or after
        // EndTime (say t=7 with EndTime 6) only sets the executed flag, skipping OnStart, events
        // and OnEnd.
        if (_isFirstTime)
        {
            if (currentTime >= EndTime)
            {
                _executed = true;
                return;
            }

            OnStart.Trigger();
            _isFirstTime = false;
        }

        InternalExecute(currentTime);

        if (currentTime >= EndTime)
        {
            OnEnd.Trigger();
        }
    }

    protected virtual void InternalExecute(float currentTime)
    {
        // Sorting makes events that came due in the same call fire in time order, whatever their
        // order in the list.
        var events = InternalEvents.FindAll(x => x.TimeToActive <= currentTime && !x.IsTrigged).OrderBy(x=> x.TimeToActive).ToList();

        if (events != null && events.Count > 0)
        {
            for (int i = 0; i < events.Count; i++)
            {
                var item = events[i];
                item.Event.Trigger();
                item.IsTrigged = true;
            }
        }
    }

    public virtual float GetDuration()
    {
        return DurationTime;
    }

    public virtual float GetStartLoopTime()
    {
        return StartTime;
    }

    public virtual string GetName()
    {
        return Name;
    }

    // OBS: Should be called on boot, after full deserialization, to change behaviour
    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        OnEnable();
    }

    protected virtual void OnEnable()
    {
        Reset();

        OnEnd.Register(() =>
        {
            _executed = true;
        });
    }

    public virtual void Reset()
    {
        _isFirstTime = true;
        _executed = false;
        LoopCount = 1;

        // Clears every event's flag so a later run fires them again.
        for (var i = InternalEvents.Count - 1; i >= 0; i--)
        {
            InternalEvents[i].IsTrigged = false;
        }
    }

    public virtual void ForceFinish()
    {
        OnEnd.Trigger();
    }
}
