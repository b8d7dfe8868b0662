/*
 * Holds a wave's result: its data, whether all its objects were gone (Cleared is true when the
 * wave is not Running), and the seconds since its StartTime.
 */
using UnityEngine;

public class WaveResult
{
    public WaveData Wave { get; }
    public bool Cleared { get; }
    public float WaveDuration { get; }

    public WaveResult(WaveSpawnInfo spawnInfo, WaveInGame inGameWave)
    {
        Wave = spawnInfo.WaveData;
        Cleared = !inGameWave.Running;
        WaveDuration = Time.timeSinceLevelLoad - spawnInfo.StartTime;
    }
}
