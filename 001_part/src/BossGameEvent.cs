/*
 * A serializable GameEvent that carries a BossEnemy and returns its inspector-set BossUnityEvent.
 */
using System;
using UnityEngine;

[Serializable]
public class BossGameEvent : GameEvent<BossEnemy>
{
    [SerializeField] private BossUnityEvent _event;

    public override UnityEngine.Events.UnityEventBase GetUnityEvent()
    {
        return _event;
    }
}
