/*
 * Typed GameEvent for PushInfo payloads, returning a concrete, serializable UnityEvent subclass
 * for listeners bound in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class PushInfoGameEvent : GameEvent<PushInfo>
{
    [SerializeField]
    protected PushInfoUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class PushInfoUnityEvent : UnityEvent<PushInfo>
{

}
