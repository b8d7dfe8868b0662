/*
 * Inspector-wired bool event; because a bool is never null, Trigger always sends the value, false
 * included.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class BoolGameEvent : GameEvent<Boolean>
{
    [SerializeField] private BoolUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class BoolUnityEvent : UnityEvent<Boolean>
{
}
