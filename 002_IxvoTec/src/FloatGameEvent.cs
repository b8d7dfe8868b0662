/*
 * Float event bridging to an inspector UnityEvent; a float is never null, so Trigger always sends
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class FloatGameEvent : GameEvent<float>
{
    [SerializeField] private FloatUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[Serializable]
public class FloatUnityEvent : UnityEvent<float>
{
}
