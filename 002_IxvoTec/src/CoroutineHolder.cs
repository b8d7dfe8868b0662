/*
 * Hosts coroutines for a target behaviour and can destroy itself once that target is gone or
 * inactive. An action injected before destruction runs first, then removal goes through the
 * WorldObject when one is assigned, or through Destroy on the GameObject. Disabling clears the
 * target and the injected action and stops all coroutines.
 */
using System;
using UnityEngine;

public class CoroutineHolder : MonoBehaviour
{
    [NonSerialized] public MonoBehaviour TargetObject;
    [SerializeField] private bool _destroyWhenTargetObjectDestroy;
    [SerializeField] private WorldObject _worldObject;

    private Action _injectedActionBeforeOnDestroy;

    private void OnEnable()
    {
        if (TargetObject == null) return;
        // OnDisable nulls TargetObject, so after a disable this runs only if a target was assigned
        // again before re-enabling.
        UpdateTarget(TargetObject);
    }

    private void OnDisable()
    {
        TargetObject = null;
        _injectedActionBeforeOnDestroy = null;
        StopAllCoroutines();
    }

    private void Update()
    {
        if (_destroyWhenTargetObjectDestroy == false) return;
        // A target that is merely disabled also triggers destruction, not only a destroyed one.
        if (TargetObject == null || TargetObject.isActiveAndEnabled == false)
        {
            StopAllCoroutines();
            Destroy();
        }
    }

    public void UpdateTarget(MonoBehaviour targetObject)
    {
        TargetObject = targetObject;
    }

    public void InjectFunctionBeforeOnDestroy(Action injectedActionOnDestroy)
    {
        _injectedActionBeforeOnDestroy = injectedActionOnDestroy;
    }

    public void Destroy()
    {
        _injectedActionBeforeOnDestroy?.Invoke();
        if (_worldObject != null)
        {
            _worldObject.DestroyThis();
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
