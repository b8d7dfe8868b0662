/*
 * Plays one timed segment against an absolute clock: Execute fires OnStart once, then triggers
 * each listed event whose TimeToActive has been reached, marking it so it fires at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameProgressObject
{
    [SerializeField]
    List<GameProgressObjectEvent> _objectEvents = new List<GameProgressObjectEvent>();

    public string Name;

    public float StartTime;
    public float DurationTime;
    public bool BlockTime;
    public bool CanAntecipate;

    public VoidGameEvent OnStart = new VoidGameEvent();
    public VoidGameEvent OnEnd = new VoidGameEvent();

    //All data fields needs be private

    bool _isFirstTime = true;

    public void Execute(float currenTime)
    {
        // && binds before ||: after the first run, calls return until the window ends; with
        // StartTime 2 and DurationTime 3, t=2 runs, t=3 returns, t=5 runs without OnEnd, t=6 runs
        // with it.
        if (currenTime < StartTime || (StartTime + DurationTime) > currenTime && !_isFirstTime)
            return;

        if (_isFirstTime)
        {
            OnStart.Trigger();
            _isFirstTime = false;
        }

        InternalExecute(currenTime);

        if (currenTime > StartTime + DurationTime)
        {
            OnEnd.Trigger();
        }
    }

    protected virtual void InternalExecute(float currenTime)
    {
        var events = _objectEvents.FindAll(x => x.TimeToActive <= currenTime && !x.IsTrigged);

        if (events != null && events.Count > 0)
        {
            foreach (var item in events)
            {
                item.Event.Trigger();
                item.IsTrigged = true;
            }
        }
    }
}
