/*
 * Serializable holder for an OnDeathUnityEvent field; neither class declares any behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class OnDieGameEvent
{
    [SerializeField]
    protected OnDeathUnityEvent _unityEvent;
}

[Serializable]
public class OnDeathUnityEvent
{

}
