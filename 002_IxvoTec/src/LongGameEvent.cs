/*
 * Long event bridging to an inspector UnityEvent; a long is never null, so Trigger always sends
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class LongGameEvent : GameEvent<long>
{
    [SerializeField] private LongUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class LongUnityEvent : UnityEvent<long>
{
}
