/*
 * Same pattern for IBuddyOwner: a typed GameEvent whose GetUnityEvent returns its serialized,
 * concrete UnityEvent subclass.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class IBuddyOwnerGameEvent : GameEvent<IBuddyOwner>
{
    [SerializeField]
    protected IBuddyOwnerUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[Serializable]
public class IBuddyOwnerUnityEvent : UnityEvent<IBuddyOwner>
{

}
