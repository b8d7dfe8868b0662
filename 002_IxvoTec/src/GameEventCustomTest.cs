/*
 * Two-argument event pairing a WorldObject with a RangeValue, forwarding both to an inspector
 * UnityEvent taking the same pair.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
class GameEventCustomClassTest : GameEvent<WorldObject, RangeValue>
{
    [SerializeField] protected GameEventCustomUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[System.Serializable]
public class GameEventCustomUnityEvent : UnityEvent<WorldObject, RangeValue>
{
}
