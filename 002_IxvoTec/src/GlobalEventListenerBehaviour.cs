using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers its listeners on their events while enabled, so inspector responses that take a
/// GlobalEventInfo are called when the events are raised.
/// </summary>
public class GlobalEventListenerBehaviour : MonoBehaviour
{
    [SerializeField] private List<GlobalEventListener> _listeners = new List<GlobalEventListener>();

    private void OnEnable()
    {
        foreach (var listener in _listeners)
        {
            if (listener.Event != null)
                listener.Event.AddListener(listener);
        }
    }

    private void OnDisable()
    {
        foreach (var listener in _listeners)
        {
            if (listener.Event != null)
                listener.Event.RemoveListener(listener);
        }
    }
}
