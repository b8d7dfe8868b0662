using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the ordered executions on a fixed-step clock, starting each when its window is reached,
/// supporting blocking, skipping ahead and looping.
/// </summary>
public class GameTimeProgressController : MonoBehaviour
{
    [SerializeField]
    [ReadOnly]
    List<GameTimeProgressExecution> _orderedEvents = new List<GameTimeProgressExecution>();

    [SerializeField]
    [ReadOnly]
    List<GameTimeProgressExecution> _executingEvents = new List<GameTimeProgressExecution>();

    [SerializeField]
    float _currentTime = default(float);
    [SerializeField]
    [ReadOnly]
    int _nextOrderedEventIndex = 0;

    [SerializeField]
    [ReadOnly]
    float _timeSinceStartExecution = default(float);

    public VoidGameEvent OnStartTimeProgress = new VoidGameEvent();

    public VoidGameEvent OnFinishTimeProgress = new VoidGameEvent();

    [SerializeField]
    [ReadOnly]
    bool _running = default(bool);

    [SerializeField]
    [ReadOnly]
    bool _showingWaveAndTimeInfo = default(bool);

    StringBuilder WaveAndTimeInfoStringBuilder = new StringBuilder();

    HUDGameTimeProgress _hudGameTimeProgress;

    //GetSetters

    public bool IsShowingWaveAndTimeInfo { get { return _showingWaveAndTimeInfo; } }

    //Methods

    void OnDisable()
    {
        foreach (var eventExecution in _orderedEvents)
        {
            // Waves get disabled in game when this component is turned off.
            if (eventExecution is WaveSpawnInfo)
            {
                ((WaveSpawnInfo)eventExecution).DisableInGameWave();
            }
        }
    }

    [InspectorButton]
    public void StartTimeProgress()
    {
        _currentTime = 0f;
        _timeSinceStartExecution = 0f;
        _nextOrderedEventIndex = 0;
        _executingEvents.Clear();

        // Every execution is reset so a restart fires all internal events again.
        for (var i = _orderedEvents.Count - 1; i >= 0; i--)
        {
            _orderedEvents[i].Reset();
        }

        OnStartTimeProgress.Trigger();

        ResumeTimeProgress();
    }

    [InspectorButton]
    public void PauseTimeProgress()
    {
        _running = false;
        // Stopping coroutines also stops the HUD info routine started by name.
        StopAllCoroutines();
    }

    [InspectorButton]
    public void ResumeTimeProgress()
    {
        _running = true;
        // Stops any previous timeline routine so only one advances the clock.
        StopAllCoroutines();
        StartCoroutine(ProcessTimeline());
    }

    public void ToogleTimeProgress()
    {
        if (_running)
        {
            PauseTimeProgress();
            return;
        }

        ResumeTimeProgress();
    }

    public void AddGameTimeProgressList(List<GameTimeProgressExecution> data)
    {
        // Union drops duplicate references; the list is re-sorted so the index walk sees start
        // order.
        _orderedEvents = _orderedEvents.Union(data.ToList()).OrderBy(x => x.StartTime).ToList();

        if (!_running)
            return;

        StopAllCoroutines();
        StartCoroutine(ProcessTimeline());
    }

    IEnumerator ProcessTimeline()
    {
        while (true)
        {
            /// TRIGGER ORDERED EVENTS
            for (int i = _nextOrderedEventIndex; _nextOrderedEventIndex >= 0 && i < _orderedEvents.Count; i++)
            {
                var eventToProcess = _orderedEvents[i];

                

                // Starts the execution when the clock is inside its window, inclusive at both
                // ends.
                if (_currentTime >= eventToProcess.StartTime && _currentTime <= eventToProcess.EndTime)
                {
                    eventToProcess.Reset();
                    _executingEvents.Add(eventToProcess);

                    // A new OnEnd listener is registered each time this runs, including on each
                    // loop restart.
                    eventToProcess.OnEnd.Register(() =>
                    {
                        _executingEvents.Remove(eventToProcess);
                    });
                    _nextOrderedEventIndex = i + 1;
                }
                else
                {
                    // While a running execution blocks time, later events are not considered.
                    if (VerifyGameProgressObjectInExectionBlockTime())
                        break;

                    GameTimeProgressExecution antecipateObj;
                    if (TryGetAntecipateGameProgressObject(out antecipateObj, i))
                    {
                        // Skips the clock ahead to this execution's start and rescans from the
                        // next index, so it starts in the same step.
                        _currentTime = antecipateObj.StartTime;
                        i = _nextOrderedEventIndex - 1;

                    }
                    else if (eventToProcess.BlockTime)
                        break;
                }
            }

            //PROCESS TIMELINE
            _currentTime += Time.fixedDeltaTime;

            /// PROCESS EXECUTING EVENTS TO SEE INFINITY LOOP
            if (_executingEvents.Count > 0)
            {
                for (var j = _executingEvents.Count - 1; j >= 0; j--)
                {
                    if (j < 0) break;
                    if (j > _executingEvents.Count - 1) continue;

                    var currentExecutingEvent = _executingEvents[j];
                    
                    // LoopNumber counts total runs; LoopCount starts at 1, so LoopNumber 3 jumps
                    // back twice.
                    if (currentExecutingEvent.EndTime <= _currentTime &&
                        (currentExecutingEvent.UseInfinityLoop || (currentExecutingEvent.LoopNumber > 1 && currentExecutingEvent.LoopNumber > currentExecutingEvent.LoopCount)))
                    {
                        _currentTime = currentExecutingEvent.GetStartLoopTime();
                        currentExecutingEvent.LoopCount++;
                        // Rewinding the clock means the next index must be searched again from the
                        // start.
                        _nextOrderedEventIndex = GetIndexOfNextOrderedEvent();
                        // Only one loop jump is applied per step.
                        break;
                    }
                }
            }

            /// PROCESS EXECUTING EVENTS
            for (var j = _executingEvents.Count - 1; j >= 0; j--)
            {
                if (j < 0) break;
                // Guards against the list shrinking when an execution's OnEnd removes itself.
                if (j > _executingEvents.Count - 1) continue;

                _executingEvents[j].Execute(_currentTime);
            }

            yield return new WaitForFixedUpdate();

            /// TERMINATE LOOP
            if (_nextOrderedEventIndex >= _orderedEvents.Count && _executingEvents.Count <= 0) break;
            if (_nextOrderedEventIndex != -1 && _nextOrderedEventIndex < _orderedEvents.Count) continue;
            // With no events ahead, the routine keeps running only while a blocking execution is
            // still active.
            if (!_executingEvents.Exists(x=> x.BlockTime)) break;
        }

        _running = false;
        OnFinishTimeProgress.Trigger();
    }

    int GetIndexOfNextOrderedEvent()
    {
        // Returns -1 when every execution starts before the current time.
        var result = -1;

        for (var i = 0; i < _orderedEvents.Count; i++)
        {
            if (_orderedEvents[i].StartTime >= _currentTime)
            {
                result = i;
                break;
            }
        }

        return result;
    }

    bool VerifyGameProgressObjectInExectionBlockTime()
    {
        var result = _executingEvents.Find(x => x.BlockTime);

        return result != null;
    }

    bool TryGetAntecipateGameProgressObject(out GameTimeProgressExecution antecipateObj, int currentIndex)
    {
        antecipateObj = null;

        // An index past the end means nothing can be skipped to.
        if (currentIndex >= _orderedEvents.Count)
            return false;

        antecipateObj = _orderedEvents[currentIndex];

        if (!antecipateObj.CanAntecipate)
            antecipateObj = null;

        return antecipateObj != null;
    }

    void FixedUpdate()
    {
        if (!_running)
            return;

        // Counts real running time, unaffected by skips or loop jumps of the clock.
        _timeSinceStartExecution += Time.fixedDeltaTime;
    }

    public float GetCurrentTime()
    {
        return _currentTime;
    }

    public bool IsRunning()
    {
        return _running;
    }

    public void ToogleShowExecutionsWaveAndTimeInfo()
    {
        _showingWaveAndTimeInfo = !_showingWaveAndTimeInfo;

        if (_hudGameTimeProgress == null)
        {
            // Searched once and cached; without a HUD the flag still flips but nothing is shown.
            _hudGameTimeProgress = FindObjectOfType<HUDGameTimeProgress>();

            if (_hudGameTimeProgress == null)
                return;
        }

        if (_showingWaveAndTimeInfo)
        {
            _hudGameTimeProgress.Show();
            // Started by string name so StopCoroutine with the same name can stop it.
            StartCoroutine("ShowWaveAndTimeInfoRoutine");
        }
        else
        {
            _hudGameTimeProgress.Hide();
            StopCoroutine("ShowWaveAndTimeInfoRoutine");
        }
    }

    IEnumerator ShowWaveAndTimeInfoRoutine()
    {
        // Ends by itself once the HUD object is deactivated.
        while (_hudGameTimeProgress.gameObject.activeSelf)
        {
            WaveAndTimeInfoStringBuilder.Clear();

            for (var i = 0; i < _executingEvents.Count; i++)
            {
                GameTimeProgressExecution executingEvent = _executingEvents[i];

                if (executingEvent is WaveSpawnInfo)
                {
                    WaveAndTimeInfoStringBuilder.Append("Wave: " + executingEvent.GetName() + "\n");
                }
            }

            WaveAndTimeInfoStringBuilder.Append("Time: " + _currentTime.ToString("0.00"));

            _hudGameTimeProgress.SetInfo(WaveAndTimeInfoStringBuilder.ToString());
            
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Builds the same text as the HUD routine and shares its builder.
    /// </summary>
    public string GetWaveAndTimeInfo()
    {
        WaveAndTimeInfoStringBuilder.Clear();

        for (var i = 0; i < _executingEvents.Count; i++)
        {
            GameTimeProgressExecution executingEvent = _executingEvents[i];

            if (executingEvent is WaveSpawnInfo)
            {
                WaveAndTimeInfoStringBuilder.Append("Wave: " + executingEvent.GetName() + "\n");
            }
        }

        WaveAndTimeInfoStringBuilder.Append("Time: " + _currentTime.ToString("0.00"));

        return WaveAndTimeInfoStringBuilder.ToString();
    }
}
