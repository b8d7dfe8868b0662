/*
 * Lists the wave spawn entries of a level, exposes them as GameTimeProgressExecution objects and
 * computes MaxDuration as the largest wave EndTime.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "WaveGroup", menuName = "GameLevel/WaveGroup")]
public class WaveGroup : ScriptableObject
{
    public List<WaveSpawnInfo> Waves = new List<WaveSpawnInfo>();

    /// <summary>
    /// Not serialized, so every loaded instance starts at NegativeInfinity. An empty Waves list
    /// leaves it there, so each read recalculates.
    /// </summary>
    private float _maxDuration = float.NegativeInfinity;
    public float MaxDuration
    {
        get
        {
            if (_maxDuration == float.NegativeInfinity)
            {
                ForceCalculateDuration();
            }

            return _maxDuration;
        }
    }

    public List<GameTimeProgressExecution> GetProgressObjects()
    {
        return Waves.Select(x => (GameTimeProgressExecution)x).ToList();
    }

    [InspectorButton]
    public void ForceCalculateDuration()
    {
        foreach (var wave in Waves)
        {
            // Each wave's data duration is recomputed before its EndTime is read.
            wave.WaveData.ForceCalculateDuration();
            // The maximum includes the previous value, so repeated calls never lower it.
            _maxDuration = Mathf.Max(_maxDuration, wave.EndTime);
        }
    }
}
