/*
 * Moves the map player marker from one waypoint to the next. ProcessMoveLogic stores the move data
 * and the start and end points, then starts a coroutine. That coroutine lerps to the current
 * waypoint, walks the target track in fixed-step offsets forward or backward, lerps to the
 * target's pivot and raises the finish event. ForceFinishMove stops this and resets the walk
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

public class MapPathWalker : MonoBehaviour
{
    [SerializeField] private float _moveSpeed;
    private float _lastDistance;
    private Vector3 _lastSamplePosition;

    [SerializeField] private float _customMoveLerpDuration;

    [SerializeField] private List<FlipByPositionBehaviour> _flipByPositionBehaviours;

    private MoveBaseMapWayPointData _movePointData;
    /// <summary>
    /// Distance advanced per fixed step. Example: a speed of 5 and a fixedDeltaTime of 0.02 give
    /// 0.1 per step, before the track's extra speed is added.
    /// </summary>
    private float _normalizedSpeed => _moveSpeed * Time.fixedDeltaTime;

    private Vector3? _customStartPoint;
    private Vector3? _customFinishPoint;

    public float CustomMoveLerpDuration => _customMoveLerpDuration;

    public VoidGameEvent OnMoveStart;
    public VoidGameEvent OnMoveFinish;

    public void ProcessMoveLogic(BaseMapWayPoint currentWayPoint, MoveBaseMapWayPointData movePointData)
    {
        Setup(currentWayPoint, movePointData);

        if (movePointData.DoInverseMove)
        {
            // Coroutines are started by name, and StopAllCoroutines in ForceFinishMove ends either
            // one.
            StartCoroutine("ProcessInverseMoveRoutine");
            return;
        }
        StartCoroutine("ProcessMoveRoutine");
    }

    private void Setup(BaseMapWayPoint currentWayPoint, MoveBaseMapWayPointData movePointData)
    {
        _movePointData = movePointData;
        // The start lerp goes to the current waypoint's own transform, while the finish lerp goes
        // to the target's PlayerPivot.
        _customStartPoint = currentWayPoint.transform.position;
        _customFinishPoint = movePointData.TargetWayPoint.PlayerPivot.position;
    }

    private IEnumerator ProcessMoveRoutine()
    {
        OnMoveStart.Trigger();
        yield return MoveToCustomPointRoutine(_customStartPoint);
        yield return MoveRoutine();
        yield return MoveToCustomPointRoutine(_customFinishPoint);
        OnMoveFinish.Trigger();
    }

    private IEnumerator MoveToCustomPointRoutine(Vector3? customPoint)
    {
        if (customPoint.HasValue)
        {
            float lerpTime = 0;
            Vector3 startPoint = transform.position;
            // With a duration of zero or less the loop never runs, so the marker does not snap to
            // the point. Clamping to the duration makes the last step land exactly on the point.
            while (lerpTime < _customMoveLerpDuration)
            {
                lerpTime = Mathf.Min(lerpTime + Time.fixedDeltaTime, _customMoveLerpDuration);
                transform.position = Vector3.Lerp(startPoint, customPoint.Value, lerpTime / _customMoveLerpDuration);
                yield return new WaitForFixedUpdate();
            }
        }
    }

    private IEnumerator MoveRoutine()
    {
        float distance = _lastDistance;
        // Each sample is added to the current position, so track points act as offsets and the
        // absolute path depends on where the marker stood. Example: a Size of 1 at 0.1 per step
        // samples about eleven distances from 0 to 1.
        while (distance <= _movePointData.TargetTrack.Curve.Size)
        {
            yield return DoMove(distance);
            distance += _normalizedSpeed + _movePointData.TargetTrack.NormalizedAditionalSpeed;
        }
        // Reset so that the next move starts at the beginning of its track.
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
    }

    private IEnumerator DoMove(float distance)
    {
        Vector3 pointPosition = _movePointData.TargetTrack.Curve.GetPointByDistance(distance, ref _lastSamplePosition);
        transform.position += pointPosition;
        _lastDistance = distance;
        yield return new WaitForFixedUpdate();
    }

    private IEnumerator ProcessInverseMoveRoutine()
    {
        OnMoveStart.Trigger();
        yield return MoveToCustomPointRoutine(_customStartPoint);
        yield return InverseMoveRoutine();
        yield return MoveToCustomPointRoutine(_customFinishPoint);
        OnMoveFinish.Trigger();
    }

    private IEnumerator InverseMoveRoutine()
    {
        // All offsets are sampled first in forward order, because the curve is sampled by rising
        // distance with a carried last position. They are then subtracted in reverse, so the
        // marker retraces the track backward one fixed step at a time.
        List<Vector3> movePositions = new List<Vector3>();
        for (float distance = _lastDistance;
             distance <= _movePointData.TargetTrack.Curve.Size;
             distance += _normalizedSpeed + _movePointData.TargetTrack.NormalizedAditionalSpeed)
        {
            Vector3 pointPosition = _movePointData.TargetTrack.Curve.GetPointByDistance(distance, ref _lastSamplePosition);
            movePositions.Add(pointPosition);
        }

        for (int i = movePositions.Count - 1; i >= 0; i--)
        {
            transform.position = transform.position - movePositions[i];
            yield return new WaitForFixedUpdate();
        }

        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
    }

    public void UpdateFlipBehavioursFaceRight(bool faceRight)
    {
        foreach (var flippByPosition in _flipByPositionBehaviours)
        {
            flippByPosition.SetFaceRight(faceRight);
        }
    }

    public void UpdateFlipBehavioursEnabled(bool enabled)
    {
        foreach (var flippByPosition in _flipByPositionBehaviours)
        {
            flippByPosition.enabled = enabled;
        }
    }

    public void ForceFinishMove(Vector3? targetPosition)
    {
        // Ends any running move coroutine and clears the walk state; with no target the marker
        // stays where it stopped. OnMoveFinish is raised in both cases.
        StopAllCoroutines();
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
        if (targetPosition.HasValue)
        {
            transform.position = targetPosition.Value;
        }
        OnMoveFinish.Trigger();
    }
}
