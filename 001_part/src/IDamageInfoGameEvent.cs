/*
 * Typed GameEvent for DamageInfo payloads; GetUnityEvent hands out the serialized
 * DamageInfoUnityEvent for Inspector-bound listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class DamageInfoGameEvent : GameEvent<DamageInfo>
{
    [SerializeField]
    protected DamageInfoUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class DamageInfoUnityEvent : UnityEvent<DamageInfo>
{

}
