/*
 * Typed GameEvent for IBulletSpawner payloads, with a concrete UnityEvent subclass so Unity can
 * serialize listeners set in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class IBulletSpawnerGameEvent : GameEvent<IBulletSpawner>
{
    [SerializeField]
    protected IBulletSpawnerUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class IBulletSpawnerUnityEvent : UnityEvent<IBulletSpawner>
{

}
