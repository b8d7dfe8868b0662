/*
 * A timed event for GameTimeProgressExecution; its IsTrigged flag is not serialized and is cleared
 * by Reset.
 */
using UnityEngine;

[System.Serializable]
public class GameProgressTimeExecutionEvent
{
    [Tooltip("This variable is only used in Editor")]
    public string EventName;

    public float TimeToActive;

    public VoidGameEvent Event;

    [System.NonSerialized]
    public bool IsTrigged;
}
