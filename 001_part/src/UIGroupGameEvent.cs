/*
 * Binds GameEvent with a UIGroup payload to a serialized UnityEvent returned by GetUnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UIGroupGameEvent : GameEvent<UIGroup>
{
    [SerializeField]
    UIGroupUnityEvent _event;

    public override UnityEventBase GetUnityEvent() => _event;
}

[Serializable]
public class UIGroupUnityEvent : UnityEvent<UIGroup>
{
}
