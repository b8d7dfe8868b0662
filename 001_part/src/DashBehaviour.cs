/*
 * Runs a hero dash in one of two modes, chosen by _dashType. DoDash only starts a dash when none
 * is active and the cooldown timer _cTime has reached _dashCooldown. A directional dash pushes the
 * motor with a force along the input, then a coroutine counts unpaused time and ends it. An
 * increase-velocity dash raises the motor speed and shrinks the hero, and it lasts until
 * ReleaseDash or ForceStop. Every finish goes through FinishDash, which clears the flag, raises
 * OnDashFinish and restarts the cooldown count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DashBehaviour : MonoBehaviour
{
    /// <summary>
    /// Holds the scale a child gets while the hero is shrunk; OriginalSize is read from the child
    /// in Awake and put back when the hero returns to its original size.
    /// </summary>
    [Serializable]
    public class ChildrenTransformsSizeInfo
    {
        public Transform Transform;
        public Vector3 SizeAfterResize;

        [HideInInspector] public Vector3 OriginalSize;
    }

    public enum DashBehaviourType
    {
        DIRECIONAL_FORCE,
        INCREASE_VELOCITY
    }

    [SerializeField] private float _direcionalDashForce = 300;
    [SerializeField] private float _direcionalDashDuration = 0.18f;

    [SerializeField] private Vector2 _increaseVelocityDashSpeed = new Vector2(3, 3);
    /// <summary>
    /// The hero scale during an increase-velocity dash; ChangeHeroSize also compares against it to
    /// skip a repeated resize.
    /// </summary>
    [SerializeField] private Vector3 _heroSize = new Vector3(0.5f, 0.5f, 0.5f);
    [SerializeField] private float _dashCooldown = 0.5f;

    [SerializeField] public Vector2GameEvent OnDash;
    [SerializeField] public VoidGameEvent OnDashFinish;
    [SerializeField] private Transform _heroTransform;
    [SerializeField] private List<ChildrenTransformsSizeInfo> _childrenTransformsKeepSize;

    private Vector3 _heroOriginalSize;

    [SerializeField] private DashBehaviourType _dashType;
    public DashBehaviourType DashType => _dashType;

    private bool _dash;
    private IMotor _motor;
    /// <summary>
    /// Seconds counted since the last dash finished; a new dash needs this to reach _dashCooldown.
    /// </summary>
    private float _cTime;

    protected void Awake()
    {
        _motor = GetComponent<IMotor>();
        _heroOriginalSize = _heroTransform.localScale;
        SaveChildrenTransformsSizeInitialInfo();
        // Starting at the full cooldown lets the first dash happen at once.
        _cTime = _dashCooldown;
    }

    public void DoDash(Vector2 direction)
    {
        // Blocks input both during a dash and until the cooldown coroutine has counted up to
        // _dashCooldown.
        if (_dash || _cTime < _dashCooldown)
            return;

        switch (_dashType)
        {
            case DashBehaviourType.DIRECIONAL_FORCE:
                DoDirecionalForceDash(direction);
                break;
            case DashBehaviourType.INCREASE_VELOCITY:
                DoIncreaseSpeedDash();
                break;
            default:
                // Thrown for any enum value other than the two modes.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void DoDirecionalForceDash(Vector2 direction)
    {
        // A zero direction starts no dash and leaves the cooldown untouched.
        if (direction == Vector2.zero || IsDashing())
            return;

        _dash = true;

        OnDash.Setup(direction);
        OnDash.Trigger();
        
        _motor.DoForce(direction * _direcionalDashForce);
        StartCoroutine(nameof(StopDirecionalDash));
    }

    private IEnumerator StopDirecionalDash()
    {
        // For example, at 60 fps (about 0.0167 s per frame) with a 0.18 s duration, the loop runs
        // 11 unpaused frames.
        var _curTime = 0f;
        // The timer adds the frame's deltaTime once per rendered frame and skips paused frames,
        // so duration follows seconds, not frame rate.
        while (_curTime < _direcionalDashDuration)
        {
            if (!GameEnvironment.Paused)
                _curTime += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }
        
        _motor.Move(Vector2.zero);
        FinishDash();
    }

    private void DoIncreaseSpeedDash()
    {
        _dash = true;
        _motor.SetSpeed(_increaseVelocityDashSpeed);
        
        // FinishDash does not restore this size; WaitOneFrameAndProcessChangeHeroSize(true) is the
        // public way back.
        ChangeHeroSize(false);
        
        OnDash.Setup(Vector2.zero);
        OnDash.Trigger();
    }

    public void ReleaseDash()
    {
        if (!IsDashing())
            return;

        // A directional dash ignores release and ends only on its timer or on ForceStop.
        if(DashType == DashBehaviourType.INCREASE_VELOCITY)
            ReleaseIncreaseVelocityDash();
    }

    private void ReleaseIncreaseVelocityDash()
    {
        _motor.Stop();
        _motor.ResetSpeed();

        FinishDash();
    }
    
    public void WaitOneFrameAndProcessChangeHeroSize(bool backToOriginal)
    {
        StartCoroutine(WaitOneFrameAndProcessChangeHeroSizeRoutine(backToOriginal));
    }
    
    private IEnumerator WaitOneFrameAndProcessChangeHeroSizeRoutine(bool backToOriginal)
    {
        // The resize is applied at the end of the current frame, not at once.
        yield return new WaitForEndOfFrame();
        ChangeHeroSize(backToOriginal);
    }

    private void ChangeHeroSize(bool backToOriginal)
    {
        // No resize happens while the hero transform has a parent.
        if (_heroTransform.parent != null)
            return;

        // When the hero is already at the target scale, the children are left untouched as well.
        if (backToOriginal && _heroTransform.localScale == _heroOriginalSize)
            return;

        if (!backToOriginal && _heroTransform.localScale == _heroSize)
            return;
        
        _heroTransform.localScale = backToOriginal ? _heroOriginalSize : _heroSize;

        foreach (var t in _childrenTransformsKeepSize)
        {
            if (backToOriginal)
                t.Transform.localScale = t.OriginalSize;
            else
                t.Transform.localScale = t.SizeAfterResize;
        }
    }

    private void SaveChildrenTransformsSizeInitialInfo()
    {
        foreach (var t in _childrenTransformsKeepSize)
        {
            t.OriginalSize = t.Transform.localScale;
        }
    }
    
    public void ForceStop()
    {
        if (!IsDashing())
            return;

        // Stops the directional timer so it cannot call FinishDash a second time.
        StopAllCoroutines();
        
        if (DashChangeHeroSize())
        {
            _motor.Stop();
            _motor.ResetSpeed();
        }

        FinishDash();
    }
    
    private void FinishDash()
    {
        _dash = false;
        // Resetting to zero restarts the cooldown; a 0.5 s cooldown with a 0.02 s fixed step takes
        // about 25 fixed steps.
        _cTime = 0;
        OnDashFinish.Trigger();
        StartCoroutine(ProcessDashCooldown());
    }
    
    private IEnumerator ProcessDashCooldown()
    {
        while (_cTime < _dashCooldown)
        {
            // This count ignores GameEnvironment.Paused, unlike the directional timer.
            _cTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Each query maps the dash type to a yes or no; of these, this class itself uses only
    /// DashChangeHeroSize, in ForceStop.
    /// </summary>
    public bool DashStopMovement() => DashType == DashBehaviourType.DIRECIONAL_FORCE;

    public bool DashStopWhenAttack() => DashType == DashBehaviourType.INCREASE_VELOCITY;

    public bool DashCancelCharge() => DashType == DashBehaviourType.INCREASE_VELOCITY;

    public bool DashChangeHeroSize() => DashType == DashBehaviourType.INCREASE_VELOCITY;
    public bool IsDashing() => _dash;
}
