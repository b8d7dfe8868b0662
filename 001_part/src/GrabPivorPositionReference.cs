/// <summary>
/// Side of the grabbed body a grab pivot sits on.
/// </summary>
public enum GrabPivorPositionReference
{
    Left,
    Right
}
