using System.Collections;
using UnityEngine;

/// <summary>
/// Moves its object along a PathCurve in fixed steps: waits the in delay, walks the curve LoopCount
/// times (at least once), waits the out delay, then raises OnMoveFinish.
/// </summary>
public class PathWalker : MonoBehaviour
{
    public VoidGameEvent OnMoveStart = new VoidGameEvent();
    public VoidGameEvent OnMoveFinish = new VoidGameEvent();

    private PathEventReader _reader;
    private MoveWalkerParameter _parameter;
    private Vector3 _lastSamplePosition;
    private bool _holding;

    private void Awake()
    {
        _reader = GetComponent<PathEventReader>();
    }

    /// <summary>
    /// Replaces any running move; the parameter is copied, so speed events change only this move.
    /// </summary>
    public void Move(MoveWalkerParameter parameter)
    {
        Stop();
        _parameter = parameter;
        StartCoroutine(MoveRoutine());
    }

    /// <summary>
    /// Ends the current wait at once, including an endless one, and goes on with the move.
    /// </summary>
    public void Resume()
    {
        _holding = false;
    }

    /// <summary>
    /// Halts the move where it is; OnMoveFinish is not raised.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        _holding = false;
    }

    public void ChangeSpeed(float speed, float acceleration)
    {
        _parameter.CurrentSpeed = speed;
        _parameter.Acceleration = acceleration;
    }

    private IEnumerator MoveRoutine()
    {
        OnMoveStart.Trigger();
        yield return Hold(_parameter.Delay.InDealy);

        int loopCount = Mathf.Max(1, _parameter.LoopCount);
        for (int i = 0; i < loopCount; i++)
        {
            yield return WalkCurve();
        }

        yield return Hold(_parameter.Delay.OutDelay);
        OnMoveFinish.Trigger();
    }

    private IEnumerator Hold(float seconds)
    {
        _holding = true;
        float elapsed = 0;
        while (_holding && elapsed < seconds)
        {
            yield return new WaitForFixedUpdate();
            elapsed += Time.fixedDeltaTime;
        }
        _holding = false;
    }

    /// <summary>
    /// Same steps as TilePathCurve's duration estimate: events are read, the object moves, then
    /// speed takes the acceleration and the distance the new speed. The last step lands on the end.
    /// </summary>
    private IEnumerator WalkCurve()
    {
        PathCurve curve = _parameter.Curve;
        float size = curve.Size;
        _lastSamplePosition = _parameter.Swaped ? -curve.DeltaEndPoint : Vector3.zero;

        float distance = 0;
        while (distance <= size)
        {
            if (_reader != null)
                _reader.ReadEvents(this, distance / size);

            transform.position += curve.GetPointByDistance(_parameter.Swaped ? size - distance : distance, ref _lastSamplePosition);
            yield return new WaitForFixedUpdate();

            _parameter.CurrentSpeed += _parameter.NormalizedAcceleration;
            distance += _parameter.NormalizedSpeed;
        }

        transform.position += curve.GetPointByDistance(_parameter.Swaped ? 0 : size, ref _lastSamplePosition);
    }
}
