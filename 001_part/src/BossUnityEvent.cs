/*
 * A serializable UnityEvent with a BossEnemy argument, for inspector-set boss listeners.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class BossUnityEvent : UnityEvent<BossEnemy>
{
        
}
