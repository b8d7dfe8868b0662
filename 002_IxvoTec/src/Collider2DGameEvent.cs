/*
 * Collider2D event bridging to an inspector UnityEvent; with no collider set, Trigger only logs a
 * warning.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class Collider2DGameEvent : GameEvent<Collider2D>
{
    [SerializeField] protected Collider2DUnityEvent _unityEvent;

    public override UnityEventBase GetUnityEvent()
    {
        return _unityEvent;
    }
}

[System.Serializable]
public class Collider2DUnityEvent : UnityEvent<Collider2D>
{
}
