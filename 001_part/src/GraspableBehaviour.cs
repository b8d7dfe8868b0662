using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A body that grabbers can hold. Each grab takes a free pivot, preferring the grabber's side,
/// and the grabs together slow the body and pull it with the sum of their forces. Only hits of
/// the listed attack types can break a grab.
/// </summary>
public class GraspableBehaviour : MonoBehaviour
{
    [System.Serializable]
    public class GrabPivor
    {
        public Transform Transform;
        public GrabPivorPositionReference PivorPositionReference;
    }

    [SerializeField] private List<GrabPivor> _pivors = new List<GrabPivor>();
    [SerializeField] private List<AttackType> _releaseAttackTypes = new List<AttackType> { AttackType.Player };

    private readonly List<GrabInfo> _grabs = new List<GrabInfo>();

    public GrabInfoGameEvent OnGrabbed = new GrabInfoGameEvent();
    /// <summary>
    /// Carries the grabber that let go.
    /// </summary>
    public GameObjectGameEvent OnReleased = new GameObjectGameEvent();

    public float DecreaseSpeedPercent { get; private set; } = 1f;
    public float ConstantForceSum { get; private set; }
    public Vector2 ConstantForceDirectionSum { get; private set; }

    public bool IsGrabbed()
    {
        return _grabs.Count > 0;
    }

    /// <summary>
    /// Called by the grabber. With every pivot taken the grab still holds, without a pivot.
    /// </summary>
    public bool TryGrab(GrabInfo grabInfo)
    {
        if (!isActiveAndEnabled) return false;

        var side = grabInfo.Grabber.transform.position.x < transform.position.x
            ? GrabPivorPositionReference.Left
            : GrabPivorPositionReference.Right;
        var freePivors = _pivors.FindAll(p => !_grabs.Exists(g => g.PivorInfo == p));
        grabInfo.SetPivorInfo(freePivors.Find(p => p.PivorPositionReference == side) ??
                              (freePivors.Count > 0 ? freePivors[0] : null));

        _grabs.Add(grabInfo);
        UpdateGrabEffects();

        OnGrabbed.Setup(grabInfo);
        OnGrabbed.Trigger();
        return true;
    }

    /// <summary>
    /// Called by the grabber when it lets go.
    /// </summary>
    public void Release(GrabberBehaviour grabber)
    {
        if (_grabs.RemoveAll(g => g.Grabber == grabber) == 0) return;

        UpdateGrabEffects();
        OnReleased.Setup(grabber.gameObject);
        OnReleased.Trigger();
    }

    public bool CanReleased(GrabInfo grabInfo)
    {
        return _releaseAttackTypes.Contains(grabInfo.AttackType);
    }

    public void ForceReleaseAllGrabbers()
    {
        foreach (var grab in _grabs.ToArray())
        {
            grab.Grabber.TryRelease();
        }
    }

    public void TryReleaseRandomGrabber()
    {
        if (_grabs.Count == 0) return;

        _grabs.RandomItem().Grabber.TryRelease();
    }

    private void UpdateGrabEffects()
    {
        DecreaseSpeedPercent = 1f;
        ConstantForceSum = 0f;
        ConstantForceDirectionSum = Vector2.zero;
        foreach (var grab in _grabs)
        {
            DecreaseSpeedPercent *= grab.DecreaseSpeedPercent;
            ConstantForceSum += grab.ConstantForce;
            ConstantForceDirectionSum += grab.ConstantForceDirection;
        }
    }
}
