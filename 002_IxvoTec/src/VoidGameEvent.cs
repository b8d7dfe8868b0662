/*
 * Parameterless event whose listener slot is built on first use, with the inspector UnityEvent
 * registered in it first; code callbacks join the same slot through Register.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using IxvoTec;

[Serializable]
public class VoidGameEvent : GameEvent
{
    [SerializeField] private VoidUnityEvent _unityEvent;
    private EventSlot _onEventInternal;

    private EventSlot _onEvent
    {
        get
        {
            if (_onEventInternal == null)
            {
                _onEventInternal = new IxvoTec.EventSlot();
                 var internalEvent = GetUnityEvent() as UnityEvent;
                if(internalEvent != null)
                _onEventInternal.Register(() => internalEvent.Invoke());
            }

            return _onEventInternal;
        }
    }

    /// <summary>
    /// Nothing to resolve from the root, since this event has no payload.
    /// </summary>
    protected override void Awake(UnityEngine.GameObject root)
    {
    }

    [InspectorButton]
    public override void Trigger()
    {
        _onEvent.Trigger();
    }

    public void Register(Action callback, Func<bool> deadCall = null)
    {
        _onEvent.Register(callback, deadCall);
    }
    public override void ClearAllEvents()
    {
        // Dropping the slot discards every code registration; the next use rebuilds it with only
        // the UnityEvent bridge.
        _onEventInternal = null;
    }

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class VoidUnityEvent : UnityEvent
{
}
