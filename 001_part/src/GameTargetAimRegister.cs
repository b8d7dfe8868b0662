/*
 * Lets a scene object aim at a shared GameTarget asset, forwarding each call with its own
 * transform as the aimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTargetAimRegister : MonoBehaviour
{
    [SerializeField] private GameTarget _gameTargetLogic = default;
    [SerializeField] private bool _registerOnStart = default;

    private void Start()
    {
        // The result is discarded here, but the aim stays recorded on the target until
        // ReleaseAimTarget is called with that transform.
        if(_registerOnStart)
            AimTarget();        
    }

    public Transform AimTarget()
    {
        return _gameTargetLogic.AimTarget(transform);
    }

    public bool TryAimTargetInList(List<Transform> targetsList, out Transform aimTarget)
    {
        return _gameTargetLogic.TryAimTargetInList(transform, targetsList, out aimTarget);
    }

    public void ReleaseAimTarget(Transform target)
    {
        _gameTargetLogic.ReleaseAimTarget(transform, target);
    }

    public List<Transform> GetAllRegisteredTargets()
    {
        return _gameTargetLogic.GetAllRegisteredTargets();
    }
}
