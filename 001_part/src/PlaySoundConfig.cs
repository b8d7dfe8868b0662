using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/// <summary>
/// An FMOD event to play. Initialize creates the instance ahead of time (following the owner when
/// one is given); Play creates it if needed, starts it and adds it to Bus.
/// </summary>
[Serializable]
public class PlaySoundConfig
{
    public string Event;

    public SoundBus Bus;

    private EventInstance _instance;

    public void Initialize(GameObject owner)
    {
        _instance = RuntimeManager.CreateInstance(Event);

        if (owner != null)
        {
            RuntimeManager.AttachInstanceToGameObject(_instance, owner.transform, owner.GetComponent<Rigidbody2D>());
        }
    }

    public EventInstance Play()
    {
        if (!_instance.isValid()) _instance = RuntimeManager.CreateInstance(Event);

        _instance.start();

        if (Bus != null) Bus.Add(_instance);

        return _instance;
    }

    public void Stop()
    {
        _instance.stop(STOP_MODE.ALLOWFADEOUT);
    }
}
