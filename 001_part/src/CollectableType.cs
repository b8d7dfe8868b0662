/// <summary>
/// Kind of a pickup, read through CollectableBase.CType.
/// </summary>
public enum CollectableType
{
    Gold,
    PowerUp,
    BuddyCapsule
}
