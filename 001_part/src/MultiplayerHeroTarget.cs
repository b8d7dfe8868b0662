/*
 * Spreads aimers over registered transforms by handing out the target that has the fewest aimers.
 * Each target is paired with a TargetingInfo whose entries record who aims at it. Aiming adds an
 * entry and ReleaseAimTarget removes one, so counts stay balanced only if every aim is released.
 * Destroyed or inactive targets are pruned before each pick, and with none left AimTarget returns
 * a lazily created default transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[CreateAssetMenu(fileName = "MultiplayerHeroTarget", menuName = "GameTarget")]
public class MultiplayerHeroTarget : GameTarget
{
    [SerializeField] private List<KeyValuePair<Transform, TargetingInfo>> _targets = new List<KeyValuePair<Transform, TargetingInfo>>();

    [Serializable]
    public class TargetingInfo : IComparable<TargetingInfo>
    {
        public List<TargetingEntry> Entries = new List<TargetingEntry>();

        /// <summary>
        /// This is a reversed comparison, so a target with fewer entries compares as greater. The
        /// sort lambdas below swap their arguments again, so lists end up in ascending entry count.
        /// </summary>
        public int CompareTo(TargetingInfo other)
        {
            return other.Entries.Count.CompareTo(Entries.Count);
        }
    }

    [Serializable]
    public class TargetingEntry
    {
        public Transform Target;
        public Transform WhoIsTargeting;

        public TargetingEntry(Transform whoIsTargeting, Transform target)
        {
            WhoIsTargeting = whoIsTargeting;
            Target = target;
        }
    }

    public Transform DefaultTarget
    {
        get
        {
            if (_defaultTarget == null)
            {
                _defaultTarget = new GameObject().transform;
                _defaultTarget.name = "MultiplayerTargetDefaultTarget";
                _defaultTarget.position = _defaultTargetPosition;
            }

            return _defaultTarget;
        }        
    }

    public override Transform AimTarget(Transform whoIsTargeting)
    {
        RemoveNullTargets();

        // The fallback target gets no entry, so releasing it later does nothing.
        if(_targets.Count == 0)
        {
            return DefaultTarget;
        }

        // Releases since the last aim are counted in before the pick.
        _targets.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
        // Example: counts A=2, B=0, C=1 sort to B, C, A, so B is returned and rises to 1.
        // List.Sort is not stable, so ties may come out in any order.
        var highPriorityTargetingInfo = _targets.First();

        // The pair is a struct copy, but TargetingInfo is a class, so the entry lands in the
        // stored list.
        highPriorityTargetingInfo.Value.Entries.Add(new TargetingEntry(whoIsTargeting, highPriorityTargetingInfo.Key));

        _targets.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));

        return highPriorityTargetingInfo.Key;
    }

    public override bool TryAimTargetInList(Transform whoIsTargeting, List<Transform> targetsList, out Transform aimTarget)
    {
        RemoveNullTargets();

        aimTarget = null;

        if (_targets.Count == 0)
        {
            return false;
        }

        _targets.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));
        // Walks the sorted list, so the least-aimed target that is also in targetsList wins;
        // registered targets outside that list are never picked.
        var highPriorityTargetingInfo = _targets.FirstOrDefault(x => targetsList.Contains(x.Key));

        if (!highPriorityTargetingInfo.Equals(default(KeyValuePair<Transform, TargetingInfo>)))
        {
            highPriorityTargetingInfo.Value.Entries.Add(new TargetingEntry(whoIsTargeting, highPriorityTargetingInfo.Key));

            _targets.Sort((pair1, pair2) => pair2.Value.CompareTo(pair1.Value));

            aimTarget = highPriorityTargetingInfo.Key;

            return true;
        }

        return false;
    }

    private void RemoveNullTargets()
    {
        // Destroyed transforms compare equal to null under Unity's operator. Inactive ones are
        // dropped along with their entries, and must be registered again once reactivated.
        _targets.RemoveAll(_target => _target.Key == null || !_target.Key.gameObject.activeInHierarchy);
    }

    public override void ReleaseAimTarget(Transform whoIsTargeting, Transform target)
    {
        if (!TryGetTargetInList(target, out KeyValuePair<Transform, TargetingInfo> targetInList))
        {
            return;
        }

        var targetingEntryList = targetInList.Value.Entries;
        // Only the first entry from this aimer is removed, so an aimer that aimed at the same
        // target twice must release twice.
        var myEntRy = targetingEntryList.FirstOrDefault(x => x.WhoIsTargeting.Equals(whoIsTargeting));

        if (myEntRy != null)
        {
            targetingEntryList.Remove(myEntRy);
        }
    }

    public override void RegisterTarget(Transform target)
    {
        if (TryGetTargetInList(target, out KeyValuePair<Transform, TargetingInfo> targetInList))
        {
            return;
        }

        // New targets start with zero entries, so the next aim picks them before any target
        // already in use.
        _targets.Add(new KeyValuePair<Transform, TargetingInfo>(target, new TargetingInfo()));
    }

    public override void EraseRegisteredTarget(Transform target)
    {
        if (!TryGetTargetInList(target, out KeyValuePair<Transform, TargetingInfo> targetInList))
        {
            return;
        }

        _targets.Remove(targetInList);
    }

    /// <summary>
    /// Does not prune first, so inactive targets still registered are included; the returned list
    /// is a fresh copy.
    /// </summary>
    public override List<Transform> GetAllRegisteredTargets()
    {
        var transformList = new List<Transform>();

        for (int i = 0; i < _targets.Count; i++)
        {
            transformList.Add(_targets[i].Key);
        }

        return transformList;
    }

    private bool TryGetTargetInList(Transform target, out KeyValuePair<Transform, TargetingInfo> targetInList)
    {
        targetInList = _targets.FirstOrDefault(x => x.Key.Equals(target));

        return !targetInList.Equals(default(KeyValuePair<Transform, TargetingInfo>));
    }

    private void ShowTargetsInfo()
    {
        Debug.Log("Target Info: ");
        for (int i = 0; i < _targets.Count; i++)
        {
            Debug.Log(_targets[i].Key.name + " qtd " + _targets[i].Value.Entries.Count);
        }
    }

    [InspectorButton]
    public void TesteSetTarget()
    {
        var go = new GameObject();
        go.name = "TestSetTarget" + (_targets.Count +1);
        go.transform.position = _defaultTargetPosition;
        RegisterTarget(go.transform);
    }

    [InspectorButton]
    public void TesteAimTarget()
    {
        var go = new GameObject();
        go.name = "TestAimTarget";
        go.transform.position = _defaultTargetPosition;
        AimTarget(go.transform);
    }
}
