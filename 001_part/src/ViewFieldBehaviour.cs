using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A view field: a circle of _viewRadius around the object or, with the view angle on, a cone of
/// _viewAngle degrees centred on the view direction (0 is right, 180 left), turned with the
/// object.
/// </summary>
public class ViewFieldBehaviour : MonoBehaviour
{
    [SerializeField] protected float _viewRadius = 1f;
    [SerializeField] protected bool _useViewAngle;
    [SerializeField, Range(0, 360)] protected float _viewAngle = 90f;
    [SerializeField] protected float _viewDirection = 180f;

    public float ViewRadius => _viewRadius;
    public bool UseViewAngle => _useViewAngle;
    public float ViewAngle => _viewAngle;

    /// <summary>
    /// Direction at the given angle from the centre of the view, counterclockwise.
    /// </summary>
    public Vector3 GetDirectionFromAngle(float angle)
    {
        return Quaternion.AngleAxis(transform.eulerAngles.z + _viewDirection + angle, Vector3.forward) * Vector3.right;
    }

    public bool CheckIsInsideViewField(Transform target)
    {
        return target != null && CheckIsInsideViewField(target.position);
    }

    public bool CheckIsInsideViewField(Vector3 position)
    {
        Vector2 toTarget = position - transform.position;
        if (toTarget.magnitude > _viewRadius) return false;

        return !_useViewAngle || Vector2.Angle(GetDirectionFromAngle(0f), toTarget) <= _viewAngle / 2f;
    }

    /// <summary>
    /// Gives the targets inside the view field and whether there is any.
    /// </summary>
    public bool CheckIsInsideViewField(List<Transform> targets, out List<Transform> insideTargets)
    {
        insideTargets = targets.FindAll(CheckIsInsideViewField);
        return insideTargets.Count > 0;
    }
}
