/*
 * GameObject event bridging to an inspector UnityEvent; if no GameObject is set, Trigger only logs
 * a warning.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class GameObjectGameEvent : GameEvent<GameObject>
{
    [SerializeField] protected GameObjectUnityEvent _event;

    public override UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}

[System.Serializable]
public class GameObjectUnityEvent : UnityEvent<GameObject>
{
}
