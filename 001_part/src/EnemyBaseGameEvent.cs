/*
 * Specializes GameEvent for EnemyBase payloads; the concrete UnityEvent subclass gives Unity a
 * serializable type for Inspector listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class EnemyBaseGameEvent : GameEvent<EnemyBase>
{
    [SerializeField]
    protected EnemyBaseGameEventUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class EnemyBaseGameEventUnityEvent : UnityEvent<EnemyBase>
{

}
