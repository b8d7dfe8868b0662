/*
 * Int event bridging to an inspector UnityEvent; an int is never null, so Trigger sends zero too.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class IntGameEvent : GameEvent<int>
{
    [SerializeField] private IntUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class IntUnityEvent : UnityEvent<int>
{
}
