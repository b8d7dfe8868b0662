/*
 * Serializable holder for an OnDamageTakenUnityEvent field; neither class declares any behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class OnDamageTakenGameEvent
{
    [SerializeField]
    protected OnDamageTakenUnityEvent _unityEvent;
}

[Serializable]
public class OnDamageTakenUnityEvent
{

}
