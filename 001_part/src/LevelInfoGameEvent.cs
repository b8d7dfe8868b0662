/*
 * Typed GameEvent carrying GameLevelInformation; the concrete UnityEvent subclass lets Unity
 * serialize listeners assigned in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class LevelInfoGameEvent : GameEvent<GameLevelInformation>
{
    [SerializeField]
    protected LevelInfoGameEventUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class LevelInfoGameEventUnityEvent : UnityEvent<GameLevelInformation>
{

}
