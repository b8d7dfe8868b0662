using System;
using UnityEngine;

/// <summary>
/// Grabs the first graspable body it touches (TryGrab is meant for a trigger's OnTrigger) and
/// holds it until TryRelease. The grab info can be filled and the grab refused by custom
/// functions. A grabber that is disabled or destroyed lets go.
/// </summary>
public class GrabberBehaviour : MonoBehaviour
{
    private GrabInfo _grabInfo;
    private Action<GrabInfo> _customSetupGrabInfo;
    private Func<GrabInfo, bool> _customCanGrab;

    public GrabInfoGameEvent OnGrab = new GrabInfoGameEvent();
    public VoidGameEvent OnRelease = new VoidGameEvent();

    public bool IsGrabing => _grabInfo != null;
    public GrabInfo GrabInfo => _grabInfo;

    public void TryGrab(Collider2D other)
    {
        if (IsGrabing || !isActiveAndEnabled) return;

        var graspable = other.GetComponentInParent<GraspableBehaviour>();
        if (graspable == null) return;

        var grabInfo = new GrabInfo(this, graspable);
        _customSetupGrabInfo?.Invoke(grabInfo);
        if (_customCanGrab != null && !_customCanGrab(grabInfo)) return;
        if (!graspable.TryGrab(grabInfo)) return;

        _grabInfo = grabInfo;
        OnGrab.Setup(grabInfo);
        OnGrab.Trigger();
    }

    public bool TryRelease()
    {
        if (!IsGrabing) return false;

        var graspable = _grabInfo.Graspable;
        _grabInfo = null;
        graspable.Release(this);

        OnRelease.Trigger();
        return true;
    }

    public void SetCustomSetupGrabInfo(Action<GrabInfo> customSetupGrabInfo)
    {
        _customSetupGrabInfo = customSetupGrabInfo;
    }

    public void SetCustomCanGrab(Func<GrabInfo, bool> customCanGrab)
    {
        _customCanGrab = customCanGrab;
    }

    /// <summary>
    /// Frees the grabbed body without raising OnRelease, whose listeners expect an active grabber.
    /// </summary>
    private void OnDisable()
    {
        if (!IsGrabing) return;

        var graspable = _grabInfo.Graspable;
        _grabInfo = null;
        graspable.Release(this);
    }
}
