/*
 * Runtime instance of one wave. The constructor spawns a WaveObject for each tile of a WaveData
 * and tracks them in WaveObjects; nothing moves until Start begins each object's paths. As objects
 * finish they leave the list, and Destroy runs when it empties or when the data's default leave
 * trigger fires. Destroy tells the remaining objects to finish and raises OnFinishEvent.
 * _isExecuted makes Destroy act only once. Disable also sets it and detaches the trigger listener,
 * but raises no finish event. Both events re-raise the matching events of the WaveData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WaveInGame
{
    public List<WaveObject> WaveObjects = new List<WaveObject>();
    /// <summary>
    /// The lambda uses Unity's overloaded != for WaveObject, so destroyed objects count as null,
    /// and Running becomes false once every entry is gone.
    /// </summary>
    public bool Running => WaveObjects.Any(x => x != null);

    public WaveData FromData;

    public WaveDataGameEvent OnStartEvent;
    public WaveDataGameEvent OnFinishEvent;

    bool _isExecuted = false;
    GlobalEventListener _defaultTriggerToLeavEventListener;

    /// <summary>
    /// All tiles are spawned here, but movement begins, and the start event fires, only in Start.
    /// </summary>
    public WaveInGame(WaveData data, WaveSpawnInfo waveSpawnInfo = null)
    {
        _isExecuted = false;
        OnStartEvent = new WaveDataGameEvent();
        OnFinishEvent = new WaveDataGameEvent();
        FromData = data;

        OnStartEvent.Setup(data);
        // Raising this event sets up and raises the WaveData's own start event with the same data.
        OnStartEvent.Register((waveData) =>
        {
            waveData.OnStartEvent.Setup(waveData);
            waveData.OnStartEvent.Trigger();
        });

        OnFinishEvent.Setup(data);
        OnFinishEvent.Register((waveData) =>
        {
            waveData.OnFinishEvent.Setup(waveData);
            waveData.OnFinishEvent.Trigger();
        });

        // Without spawn info, the mid path does not loop and the loop number is 0.
        var infinityLoop = waveSpawnInfo != null && waveSpawnInfo.UseInfinityLoop;
        var loopNumber = waveSpawnInfo == null ? 0 : waveSpawnInfo.LoopNumber;


        for (int i = 0; i < data.Tiles.Length; i++)
        {
            var tile = data.Tiles[i];
            if (tile == null)
                continue;
            tile.UpdateDelay(data.EntryDefaultDelay, data.MidDefaultDelay, data.EndDefaultDelay);
            // The entry delay grows with the tile's index. For example, the third slot (i = 2)
            // gets three times SpawnDelayForTileAccumulative. Null tiles still take up an index.
            var waveObject = tile.Spawn(
                data.DefaultTriggerToLeave,
                data.SpawnDelayForTileAccumulative * (i + 1),
                infinityLoop,
                loopNumber
                );
            if (waveObject == null)
                continue;

            WaveObjects.Add(waveObject);
            // Running turns false once every object has finished or been destroyed; the emptied
            // wave is then destroyed, which raises its finish event.
            waveObject.OnFinishMove.Register(() =>
            {
                // waveObject is declared inside the loop, so each handler removes its own object.
                WaveObjects.Remove(waveObject);
                if (WaveObjects.Count == 0)
                    Destroy();
            });
        }

        if (data.DefaultTriggerToLeave != null)
        {
            _defaultTriggerToLeavEventListener = new GlobalEventListener();
            data.DefaultTriggerToLeave.AddListener(_defaultTriggerToLeavEventListener);
            _defaultTriggerToLeavEventListener.Response.AddListener((arg0) =>
            {
                if (!_isExecuted)
                    Destroy();
            });
        }
    }

    public void Destroy()
    {
        if (_isExecuted)
            return;

        if (_defaultTriggerToLeavEventListener != null)
        {
            if (FromData != null && FromData.DefaultTriggerToLeave != null)
            {
                FromData.DefaultTriggerToLeave.RemoveListener(_defaultTriggerToLeavEventListener);
            }
            _defaultTriggerToLeavEventListener.Response.RemoveAllListeners();
            _defaultTriggerToLeavEventListener = null;
        }

        // Walking from the end keeps the indexes valid when entries are removed, including by
        // finish handlers that ExternalFinishSignal may trigger.
        for (int i = WaveObjects.Count - 1; i >= 0; i--)
        {
            WaveObject waveObject = WaveObjects[i];
            if (waveObject == null || !waveObject.isActiveAndEnabled)
            {
                WaveObjects.RemoveAt(i);
                continue;
            }

            waveObject.ExternalFinishSignal();
        }
        // Set before raising the event, so listeners that call Destroy again return at once.
        _isExecuted = true;
        OnFinishEvent.Trigger();
    }

    public void Start()
    {
        // Null entries are dropped before any object starts moving.
        for (int i = WaveObjects.Count - 1; i >= 0; i--)
        {
            WaveObject waveObject = WaveObjects[i];
            if (waveObject == null)
            {
                WaveObjects.RemoveAt(i);
                continue;
            }
            waveObject.StartWaveLogic();
        }
        // Fires once, now that callers have registered.
        OnStartEvent.Trigger();
    }

    public void Disable()
    {
        if (_defaultTriggerToLeavEventListener != null)
        {
            if (FromData != null && FromData.DefaultTriggerToLeave != null)
            {
                FromData.DefaultTriggerToLeave.RemoveListener(_defaultTriggerToLeavEventListener);
            }
            _defaultTriggerToLeavEventListener.Response.RemoveAllListeners();
            _defaultTriggerToLeavEventListener = null;
        }

        _isExecuted = true;
    }
}
