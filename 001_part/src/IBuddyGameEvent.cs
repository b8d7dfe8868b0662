/*
 * GameEvent specialized for IBuddy payloads; its UnityEvent subclass lets Inspector-assigned
 * listeners be serialized.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class IBuddyGameEvent : GameEvent<IBuddy>
{
    [SerializeField]
    protected IBuddyUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class IBuddyUnityEvent : UnityEvent<IBuddy>
{

}
