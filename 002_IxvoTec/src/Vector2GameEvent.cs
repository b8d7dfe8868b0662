/*
 * Vector2 event bridging to an inspector UnityEvent; a Vector2 is never null, so Trigger always
 * sends it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Vector2GameEvent : GameEvent<Vector2>
{
    [SerializeField] private Vector2UnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[System.Serializable]
public class Vector2UnityEvent : UnityEvent<Vector2>
{
}
