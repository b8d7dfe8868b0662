using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

/// <summary>
/// A group of sounds that can be stopped together. Sounds join it when a PlaySoundConfig that
/// names this bus plays them.
/// </summary>
[CreateAssetMenu(fileName = "NewSoundBus", menuName = "Sound/SoundBus")]
public class SoundBus : ScriptableObject
{
    private readonly List<EventInstance> _instances = new List<EventInstance>();

    public void Add(EventInstance instance)
    {
        if (!_instances.Contains(instance)) _instances.Add(instance);
    }

    public void StopSoundsOnBus()
    {
        foreach (var instance in _instances)
        {
            instance.stop(STOP_MODE.ALLOWFADEOUT);
        }

        _instances.Clear();
    }
}
