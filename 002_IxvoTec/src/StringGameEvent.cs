/*
 * String event bridging to an inspector UnityEvent; a null string makes Trigger warn and send
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class StringGameEvent : GameEvent<string>
{
    [SerializeField] private StringUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class StringUnityEvent : UnityEvent<string>
{
}
