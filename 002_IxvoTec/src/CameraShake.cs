using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shakes a list of transforms around the positions they had at enable time, through one coroutine
/// that static calls reach via the last-awakened instance. Each new shake stops the running
/// coroutine, resets the positions and starts again. Finish callbacks are queued until their shake
/// ends naturally, or all queued callbacks run at once when StopShake is called.
/// </summary>
public class CameraShake : MonoBehaviour
{
    protected static CameraShake _instance;
    [SerializeField] private List<Transform> _effectedObjects = new List<Transform>();
    [SerializeField] protected float _shakeTest = 0.02f;
    [SerializeField] protected float _decreaseFactor = 1f;

    /// <summary>
    /// Index-aligned with _effectedObjects and captured in OnEnable, so positions are restored to
    /// where they were at enable time, not where they were when the shake began.
    /// </summary>
    private List<Vector3> _originalPositions = new List<Vector3>();
    /// <summary>
    /// A callback leaves this list when its shake finishes; callbacks of shakes cut short by a
    /// newer _Shake stay queued until StopShake.
    /// </summary>
    protected List<Action> _registeredAndNotInvokedCallbacks = new List<Action>();
    [SerializeField] protected bool _unscaledDeltaTime;

    private bool _isShaking;
    private float _duration;

    private void Awake()
    {
        _instance = this;
    }

    private void OnEnable()
    {
        _originalPositions = _effectedObjects.Select(x => x.transform.position).ToList();
    }

    [InspectorButton]
    private void TestShake()
    {
        // An infinite duration shakes until StopShake is called, and NaN leaves the current
        // decrease factor unchanged.
        Shake(_shakeTest, float.PositiveInfinity, () => { }, float.NaN);
    }

    [InspectorButton]
    private void StopShakeTest()
    {
        StopShake();
    }

    private IEnumerator ShakeRoutine(float shakeAmplitude, Action onFinish)
    {
        while (_duration > 0f)
        {
            // One random offset is shared by every transform in each step, so they all move
            // together.
            Vector3 shakeAmount = UnityEngine.Random.insideUnitSphere * shakeAmplitude;
            for (int i = _effectedObjects.Count - 1; i >= 0; i--)
            {
                Transform cameraTransform = _effectedObjects[i];
                if (cameraTransform == null) continue;
                cameraTransform.position = (_originalPositions[i] + shakeAmount).WithZ(cameraTransform.position.z);
            }

            // Scaled mode subtracts fixedDeltaTime because it waits one fixed step each loop. For
            // example, a duration of 1, a factor of 2 and a fixed step of 0.02 remove 0.04 per
            // step, which gives about 25 steps.
            _duration -= (_unscaledDeltaTime ? Time.unscaledDeltaTime : Time.fixedDeltaTime) * _decreaseFactor;
            if (_unscaledDeltaTime)
            {
                yield return new WaitForSecondsRealtime(Time.unscaledDeltaTime);
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }
        }

        for (int i = _effectedObjects.Count - 1; i >= 0; i--)
        {
            Transform cameraTransform = _effectedObjects[i];
            if (cameraTransform == null) continue;
            cameraTransform.position = _originalPositions[i];
        }

        if (onFinish != null)
        {
            _registeredAndNotInvokedCallbacks.Remove(onFinish);
            onFinish.Invoke();
        }
    }

    public void _Shake(float shakeAmplitude, float duration, Action onFinish, float decreaseFactor = float.NaN)
    {
        if (onFinish != null)
        {
            _registeredAndNotInvokedCallbacks.Add(onFinish);
        }

        if (!float.IsNaN(decreaseFactor))
        {
            // The factor persists on the instance, so later shakes that pass NaN keep using it.
            _decreaseFactor = decreaseFactor;
        }

        // Stopping the old routine before resetting the positions stops it from leaving objects at
        // an offset when the new shake starts.
        StopAllCoroutines();

        for (int i = _effectedObjects.Count - 1; i >= 0; i--)
        {
            Transform cameraTransform = _effectedObjects[i];
            if (cameraTransform == null) continue;
            cameraTransform.position = _originalPositions[i];
        }

        _duration = duration;
        StartCoroutine(ShakeRoutine(shakeAmplitude, onFinish));
    }

    public void StopShake()
    {
        StopAllCoroutines();
        if (_registeredAndNotInvokedCallbacks != null)
        {
            foreach (var callback in _registeredAndNotInvokedCallbacks)
            {
                // Every pending callback runs here, including those from shakes interrupted
                // earlier.
                callback();
            }

            _registeredAndNotInvokedCallbacks.Clear();
        }

        _duration = 0f;

        for (int i = _effectedObjects.Count - 1; i >= 0; i--)
        {
            Transform cameraTransform = _effectedObjects[i];
            if (cameraTransform == null) continue;
            cameraTransform.position = _originalPositions[i];
        }
    }

    public void Shake()
    {
        Shake(_shakeTest, float.PositiveInfinity, () => { }, float.NaN);
    }

    public static void Shake(float shakeAmplitude, float duration, Action onFinish = null, float decreaseFactor = float.NaN)
    {
        if (_instance != null)
        {
            _instance._Shake(shakeAmplitude, duration, onFinish, decreaseFactor);
        }
    }

    public static void ForceStopShake()
    {
        if (_instance != null)
        {
            _instance.StopShake();
        }
    }

    /// <summary>
    /// The event is cast with as, so an event of any other type produces no shake.
    /// </summary>
    public void _Shake(GlobalEvent e, GlobalEventListener listener)
    {
        ShakeFromEvent(e as ShakeCameraEvent);
    }

    private void ShakeFromEvent(ShakeCameraEvent e)
    {
        if (e == null) return;
        // No finish callback is passed, so event-driven shakes add nothing to the pending list.
        Shake(e.ShakeAmplitude, e.Duration, null, e.DecreaseFactor);
    }
}
