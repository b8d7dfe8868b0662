using UnityEngine;

/// <summary>
/// A body that a racket can strike back.
/// </summary>
public interface IStrikeObject
{
    Rigidbody2D Body { get; }
    int StrikeTimes { get; }
}
