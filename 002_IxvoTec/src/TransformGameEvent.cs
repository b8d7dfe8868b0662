/*
 * Transform event bridging to an inspector UnityEvent; with no Transform set, Trigger only logs a
 * warning.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class TransformGameEvent : GameEvent<Transform>
{
    [SerializeField] private TransformUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[System.Serializable]
public class TransformUnityEvent : UnityEvent<Transform>
{
}
