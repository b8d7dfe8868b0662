/*
 * Typed GameEvent carrying a GrabInfo payload, paired with a concrete UnityEvent subclass that
 * Unity can serialize for Inspector listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class GrabInfoGameEvent : GameEvent<GrabInfo>
{
    [SerializeField]
    protected GrabInfoUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class GrabInfoUnityEvent : UnityEvent<GrabInfo>
{

}
