/*
 * Component holding one event of type T, with an overridable Trigger that does nothing here.
 */
using System;
using UnityEngine;

public class GameEventBehaviour : GameEventBehaviour<GameEvent<WorldObject>>
{
}

[Serializable]
public class GameEventBehaviour<T> : MonoBehaviour
{
    public T Event;

    public virtual void Trigger(T obj)
    {

    }
}
