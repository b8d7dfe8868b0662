using UnityEngine;

/// <summary>
/// Something that happens to a walker when it passes a point of its path.
/// </summary>
public abstract class PathEvent : ScriptableObject
{
    public abstract void Execute(PathWalker walker);

    /// <summary>
    /// Time the event adds to the path; none unless an event holds the walker.
    /// </summary>
    public virtual float GetDuration()
    {
        return 0f;
    }
}
