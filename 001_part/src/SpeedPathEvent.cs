using UnityEngine;

/// <summary>
/// Sets the walker's speed and acceleration from this point of the path on.
/// </summary>
[CreateAssetMenu(fileName = "SpeedPathEvent", menuName = "Waves/PathEvents/SpeedPathEvent")]
public class SpeedPathEvent : PathEvent
{
    public float CurrentSpeed = 1f;
    public float Acceleration;

    public override void Execute(PathWalker walker)
    {
        walker.ChangeSpeed(CurrentSpeed, Acceleration);
    }
}
