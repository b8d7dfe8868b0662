/*
 * Its attack spawns _routinePrefab at the profile pivot, credits it to the owner through SetFrom,
 * then lets the base restart the cooldown.
 */
using UnityEngine;

public class SimpleBuddy : BuddyBase
{
    [SerializeField]
    private DamageTrigger _routinePrefab;

    public override void RoutineLogic()
    {
        Create.Object(_routinePrefab, Profile.Pivot.position).SetFrom(Target.gameObject);
        base.RoutineLogic();
    }
}
