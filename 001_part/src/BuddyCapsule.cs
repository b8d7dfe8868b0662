using UnityEngine;

/// <summary>
/// A collectable that gives its collector a buddy, rolled among the open buddies when it wakes.
/// </summary>
public class BuddyCapsule : CollectableBase
{
    [SerializeField] private BuddyDataBase _buddies;

    private BuddyBase _buddyReference;

    protected override void Awake()
    {
        base.Awake();
        _buddyReference = _buddies.GetRandomInGameOpenBuddy();
    }

    public BuddyBase GetBuddyReference()
    {
        return _buddyReference;
    }
}
