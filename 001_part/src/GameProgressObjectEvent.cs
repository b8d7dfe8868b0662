/*
 * One timed event; IsTrigged is not serialized, so it starts false after every load.
 */
using UnityEngine;

[System.Serializable]
public class GameProgressObjectEvent
{
    [Tooltip("This variable is only used in Editor")]
    public string EventName;
    public float TimeToActive;
    public VoidGameEvent Event;

    [System.NonSerialized]
    public bool IsTrigged;
}
