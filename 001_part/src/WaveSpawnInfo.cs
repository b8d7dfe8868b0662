/*
 * Timeline entry that creates a WaveInGame from its WaveData when it starts, and forwards the
 * wave's start and finish to OnSpawnWave and OnUnSpawnWave. On each execution tick before EndTime,
 * the wave is destroyed once its objects are gone. When the entry ends, the wave is destroyed. A
 * wave that finishes on its own ends the entry, unless _executed is already set.
 */
using System;
using UnityEngine;

public class WaveSpawnEvent : GlobalEvent
{

}

[Serializable]
public class WaveSpawnInfo : GameTimeProgressExecution
{
    public WaveData WaveData;

    public GlobalEvent OnSpawnWave;
    public GlobalEvent OnUnSpawnWave;

    WaveInGame _inGameWave;

    public override float GetDuration()
    {
        if (WaveData == null)
            return 0;

        return WaveData.MaxDuration;
    }

    public override float GetStartLoopTime()
    {
        // The loop starts after the entry path. For example, StartTime 10 with an entry duration
        // of 2 gives 12.
        return StartTime + WaveData.GetEntryPathDuration();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // _inGameWave may still be null if the entry ends before it started, hence the
        // null-conditional call.
        OnEnd.Register(() =>
        {
            _inGameWave?.Destroy();
        });
        CanResizibleInTimeline = false;
        OnStart.Register(CreateWave);
    }

    private void CreateWave()
    {
        _inGameWave = WaveData.CreateInGameWave(this);

        _inGameWave.OnStartEvent.Register((data) =>
        {
            if (OnSpawnWave != null)
            {
                OnSpawnWave.Trigger(data);
            }
        }, () => _executed);
        _inGameWave.OnFinishEvent.Register((data) =>
        {
            if (OnUnSpawnWave != null)
            {
                OnUnSpawnWave.Trigger(data);
            }
            // Checking _executed keeps a wave that finishes after the timeline passed EndTime from
            // raising OnEnd a second time.
            if (!_executed)
            {
                OnEnd.Trigger();
            }
        }, () => _executed);
        _inGameWave.Start();
    }

    protected override void InternalExecute(float currentTime)
    {
        // At or past EndTime the entry is only marked executed. None of the checks below run.
        if (currentTime >= EndTime)
        {
            _executed = true;
            return;
        }

        base.InternalExecute(currentTime);
        if ((currentTime <= EndTime && !_inGameWave.Running) || (currentTime > EndTime && _inGameWave.Running))
        {
            _inGameWave.Destroy();
            return;
        }
        if (_inGameWave.WaveObjects.Count == 0)
        {
            _inGameWave.Destroy();
        }
    }

    public override string GetName()
    {
        if (WaveData == null)
            return Name;

        return WaveData.name;
    }

    public void DisableInGameWave()
    {
        _inGameWave?.Disable();
    }
}
