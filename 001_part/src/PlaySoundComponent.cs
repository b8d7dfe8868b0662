using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of sounds on an object, played and stopped by their index in the list.
/// </summary>
public class PlaySoundComponent : MonoBehaviour
{
    [SerializeField] private List<PlaySoundConfig> _sounds = new List<PlaySoundConfig>();

    private void Awake()
    {
        foreach (var sound in _sounds)
        {
            sound.Initialize(gameObject);
        }
    }

    public void PlaySoundByIndex(int index)
    {
        _sounds[index].Play();
    }

    public void StopByIndex(int index)
    {
        _sounds[index].Stop();
    }
}
