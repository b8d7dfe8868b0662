/// <summary>
/// How a racket sends struck bodies: away from the racket pivot, or straight along the racket's
/// facing.
/// </summary>
public enum RacketDirectionForce
{
    FromPivot,
    Forward
}
