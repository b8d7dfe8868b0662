/*
 * Vector3 event bridging to an inspector UnityEvent; a Vector3 is never null, so Trigger always
 * sends it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Vector3GameEvent : GameEvent<Vector3>
{
    [SerializeField] private Vector3UnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[System.Serializable]
public class Vector3UnityEvent : UnityEvent<Vector3>
{
}
