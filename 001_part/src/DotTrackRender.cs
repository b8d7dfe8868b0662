/*
 * Places copies of a dot prefab along a PathCurve, as children offset from this object, either one
 * per delay in a coroutine or all at once. Each pass walks curve distance from _lastDistance up to
 * the curve size in fixed steps and sums the offsets returned by GetPointByDistance into a running
 * position. It then resets the distance and sample state so the next pass starts over. The two
 * position queries run the same walk without creating any dots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DotTrackRender : MonoBehaviour
{
    [SerializeField]
    private GameObject _dotTrackPrefab;
    [SerializeField]
    private PathCurve _curve;
    [SerializeField]
    private float _delayBetweenCreatePoints = 0.1f;
    [SerializeField]
    private float _distanceBetweenPoints = 20;
    [SerializeField]
    private float _aditionalSpeed;
    [SerializeField]
    private bool _changeWorldTrack;

    /// <summary>
    /// Step in curve distance per dot: a setting of 20 with a 0.02 fixed timestep puts each dot 0.4
    /// further along the curve.
    /// </summary>
    private float _normalizedDistanceBetweenPoints => _distanceBetweenPoints * Time.fixedDeltaTime;
    private float _lastDistance = 0;
    private Vector3 _lastSamplePosition = Vector3.zero;
    private List<GameObject> _dotTracks = new List<GameObject>();

    public VoidGameEvent OnFinishCreateDots;

    public PathCurve Curve => _curve;
    public float NormalizedAditionalSpeed => _aditionalSpeed * Time.fixedDeltaTime;
    public bool ChangeWorldTrack => _changeWorldTrack;


    [InspectorButton]
    public void StartCreateDots()
    {
        StartCoroutine(nameof(CreateDotsRoutine));
    }

    private IEnumerator CreateDotsRoutine()
    {
        Vector3 deltaPoint = Vector3.zero;
        for (float i = _lastDistance; i <= _curve.Size; i += _normalizedDistanceBetweenPoints)
        {
            // Offsets are accumulated, so each dot sits at the sum of all samples so far, measured
            // from this transform.
            deltaPoint += _curve.GetPointByDistance(i, ref _lastSamplePosition);
            CreatePoint(deltaPoint);
            if (_delayBetweenCreatePoints > 0)
            {
                // Realtime waiting keeps dots appearing even while Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(_delayBetweenCreatePoints);
            }
        }
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
        // Only the coroutine path raises this event; InstantCreateDots finishes without it.
        OnFinishCreateDots.Trigger();
    }

    private void CreatePoint(Vector3 deltaPos)
    {
        var newDot = Instantiate(_dotTrackPrefab, transform);
        newDot.transform.position = transform.position + deltaPos;
        _dotTracks.Add(newDot);
    }

    [InspectorButton]
    public void StartInstantCreateDots()
    {
        InstantCreateDots();
    }

    private void InstantCreateDots()
    {
        Vector3 deltaPoint = Vector3.zero;
        for (float i = _lastDistance; i <= _curve.Size; i += _normalizedDistanceBetweenPoints)
        {
            deltaPoint += _curve.GetPointByDistance(i, ref _lastSamplePosition);
            CreatePoint(deltaPoint);
        }
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
    }

    public Vector3 GetFirstTrackRenderPosition()
    {
        Vector3 deltaPoint = Vector3.zero;
        for (float i = _lastDistance; i <= _curve.Size; i += _normalizedDistanceBetweenPoints)
        {
            deltaPoint += _curve.GetPointByDistance(i, ref _lastSamplePosition);
            // Stops after the first sample, so the result is the first dot's offset; if the start
            // is already past the curve size, it stays zero.
            break;
        }
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
        return deltaPoint;
    }

    public Vector3 GetLastTrackRenderPosition()
    {
        Vector3 deltaPoint = Vector3.zero;
        for (float i = _lastDistance; i <= _curve.Size; i += _normalizedDistanceBetweenPoints)
        {
            // The full sum equals the offset of the last dot that a creation pass would place.
            deltaPoint += _curve.GetPointByDistance(i, ref _lastSamplePosition);
        }
        _lastDistance = 0;
        _lastSamplePosition = Vector3.zero;
        return deltaPoint;
    }
}
