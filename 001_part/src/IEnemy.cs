using UnityEngine;

/// <summary>
/// An enemy in the level, known by its profile.
/// </summary>
public interface IEnemy
{
    GameObject gameObject { get; }
    BaseProfile Profile { get; }
}
