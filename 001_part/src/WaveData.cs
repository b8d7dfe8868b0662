/*
 * Asset describing one wave: its tiles, a default delay for each path stage, start and finish
 * events, a default leave trigger and a per-tile accumulative spawn delay. The wave's duration is
 * the largest total duration of any tile, where the tile at index i gets the spawn delay
 * multiplied by i + 1. The result is cached in _maxDuration and recomputed on read whenever it is
 * not positive. CreateInGameWave wraps the asset in a WaveInGame, with or without spawn info.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "WaveData", menuName = "Waves/WaveData")]
public class WaveData : ScriptableObject
{
    [Header("Events")]
    public WaveDataGameEvent OnStartEvent;
    public WaveDataGameEvent OnFinishEvent;

    [Header("TrigerToFinish")]
    public GlobalEvent DefaultTriggerToLeave;

    [DisplayName("Tile")]
    public WaveTile[] Tiles = new WaveTile[0];

    public CurveDelay EntryDefaultDelay = new CurveDelay(0, 0, true);
    public CurveDelay MidDefaultDelay = new CurveDelay(0, 0, true);
    public CurveDelay EndDefaultDelay = new CurveDelay(0, 0, true);

    public CurveDelay SpawnDelayForTileAccumulative;

    [ReadOnly]
    [SerializeField]
    private float _maxDuration = float.NegativeInfinity;
    public float MaxDuration
    {
        get
        {
            if (_maxDuration <= 0)
            {
                this.ForceCalculateDuration();
            }

            return _maxDuration;
        }
    }

    private float CalculateWaveDuration()
    {
        float highestTimeToLeave = 0;
        for (int i = 0; i < Tiles.Length; i++)
        {
            WaveTile tile = Tiles[i];
            if (tile != null)
            {
                // Null tiles are skipped but still use up an index, so the third slot always gets
                // the spawn delay times 3.
                float tileDuration = tile.GetTileDuration(EntryDefaultDelay, MidDefaultDelay, EndDefaultDelay, SpawnDelayForTileAccumulative * (i + 1));
                highestTimeToLeave = Mathf.Max(highestTimeToLeave, tileDuration);
            }
        }
        return highestTimeToLeave;
    }

    public float GetEntryPathDuration()
    {
        float duration = 0;
        for (int i = 0; i < Tiles.Length; i++)
        {
            WaveTile tile = Tiles[i];
            if (tile != null)
            {
                // The same index rule applies, counting only the entry path. The longest entry
                // duration is returned, or 0 when there are no tiles.
                float tileDuration = tile.GetEntryPathDuration(EntryDefaultDelay, SpawnDelayForTileAccumulative * (i + 1));
                duration = Mathf.Max(duration, tileDuration);
            }
        }
        return duration;
    }

    [InspectorButton]
    public void ForceCalculateDuration()
    {
        _maxDuration = CalculateWaveDuration();
    }


    public WaveInGame CreateInGameWave(WaveSpawnInfo waveSpawnInfo)
    {
        return new WaveInGame(this, waveSpawnInfo);
    }

    public WaveInGame CreateInGameWave()
    {
        return new WaveInGame(this, null);
    }

}

[System.Serializable]
public class WaveDataGameEvent : GameEvent<WaveData>
{
    /// <summary>
    /// A non-generic UnityEvent subclass is declared so Unity can serialize this field and show it
    /// in the inspector.
    /// </summary>
    [SerializeField] WaveDataUnityEvent _event;

    public override UnityEventBase GetUnityEvent() { return _event; }
    [System.Serializable]
    public class WaveDataUnityEvent : UnityEvent<WaveData> { }
}
