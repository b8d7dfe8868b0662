/// <summary>
/// The moments of an animator state that AnimatorManager reports.
/// </summary>
public enum AnimatorStateEventsType
{
    Enter,
    FinishAnimation,
    Exit
}
