/*
 * Extends DestroyAt's start logic by optionally shaking the camera with the serialized amplitude
 * and duration, then firing OnStart. Its public methods shake once, shake with infinite duration,
 * or force any shake to stop.
 */
using Rewired;
using UnityEngine;

/// <summary>
/// Perform to change the 2d gameobject, sprites and effets.
/// </summary>
public class BasicEffect : DestroyAt
{
    [SerializeField] protected bool _shakeOnStart;

    [SerializeField] protected float _shakeAmplitude = 0.02f;
    [SerializeField] protected float _shakeDuration = 0.1f;

    public VoidGameEvent OnStart = new VoidGameEvent();

    protected override void Start()
    {
        base.Start();
        if (_shakeOnStart)
        {
            ShakeCamera();
        }

        OnStart.Trigger();
    }

    public void ShakeCamera()
    {
        CameraShake.Shake(_shakeAmplitude, _shakeDuration);
    }

    public void ShakeCameraContinue()
    {
        // An infinite duration keeps the camera shaking until StopShakeCamera is called.
        CameraShake.Shake(_shakeAmplitude, Mathf.Infinity);
    }

    public void StopShakeCamera()
    {
        CameraShake.ForceStopShake();
    }
}
