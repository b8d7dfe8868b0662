/*
 * Two-argument GameEvent carrying the striking object and its StrikeInfo, with a concrete
 * UnityEvent subclass that Unity can serialize.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class OnStrikeGameEvent : GameEvent<IStrikeObject, StrikeInfo>
{
    [SerializeField]
    protected OnStrikeUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class OnStrikeUnityEvent : UnityEvent<IStrikeObject, StrikeInfo>
{

}
