using UnityEngine;

/// <summary>
/// The side that holds a buddy: it catches new ones and is told when its buddy leaves or dies.
/// </summary>
public interface IBuddyOwner
{
    GameObject gameObject { get; }
    IBuddyGameEvent OnBuddyRelease { get; }
    IBuddyGameEvent OnBuddyDie { get; }

    void CatchBuddy(IBuddy reference, Vector3 referencePoint);
    void RelaseBuddy(IBuddy buddy);
    void BuddyDie(IBuddy buddy);
}
