/*
 * WorldObject event bridging to an inspector UnityEvent; if no WorldObject is set, Trigger only
 * logs a warning.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class WorldObjectGameEvent : GameEvent<WorldObject>
{
    [SerializeField] protected WorldObjectUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[System.Serializable]
public class WorldObjectUnityEvent : UnityEvent<WorldObject>
{
}
