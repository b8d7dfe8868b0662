/*
 * Abstract ScriptableObject contract for shared aim targets. Objects register their transforms as
 * targets, and aimers ask for one and later release it, each call naming the aimer's transform.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GameTarget : CustomScriptableObject
{
    [SerializeField] protected Vector3 _defaultTargetPosition;

    protected Transform _defaultTarget;

    public abstract Transform AimTarget(Transform whoIsTargeting);
    public abstract bool TryAimTargetInList(Transform whoIsTargeting, List<Transform> targetsList, out Transform aimTarget);
    public abstract void ReleaseAimTarget(Transform whoIsTargeting, Transform target);
    public abstract void RegisterTarget(Transform target);
    public abstract void EraseRegisteredTarget(Transform target);
    public abstract List<Transform> GetAllRegisteredTargets();
}
