/*
 * Moves a 2D rigidbody object and tracks three states. Update zeroes the body velocity each frame
 * and rebuilds it from two flagged sources: the speed set by Move and a temporary velocity that
 * ProcessTempVelocity lerps to zero. MoveTo, MoveToExactPoint and MoveToPointInTime move the
 * transform directly. Freeze makes those four move methods return false until UnFreeze. Moves are
 * reported through _onMove, and an optional per-frame check reports body velocity changes through
 * OnBodyVelocityChange.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Motor2D : MonoBehaviour, IMotor
{
    public enum MotorState { Moving, Stopped, Freezed }

    [SerializeField] protected MotorState _state = MotorState.Stopped;

    // START
    protected Rigidbody2D _body;
    /// <summary>
    /// Per-axis speed; Move multiplies it component-wise by the normalized direction.
    /// </summary>
    [SerializeField] protected Vector2 _speed;
    /// <summary>
    /// Copied in Awake; ResetSpeed returns _speed to it.
    /// </summary>
    protected Vector2 _startSpeed;


    // USE
    private float _cTime;
    private Vector3? _target;
    private Vector3? _startMovePos;

    protected float _cPercent;
    protected float _pathTime;
    protected int _pathLoopCount;
    protected float _c;
    protected int index;
    protected Vector2 _lastSpeedMovePath;

    protected IxvoTec.EventSlot<IMotor> _onMove = new IxvoTec.EventSlot<IMotor>();
    protected IxvoTec.EventSlot<IMotor, bool> _onPathFinish = new IxvoTec.EventSlot<IMotor, bool>();

    public IxvoTec.IEventRegister<IMotor, bool> OnPathFinish { get { return _onPathFinish; } }

    [SerializeField] private bool _checkBodyVelocityChange;
    private Vector2 _oldBodyVelocity;

    private Vector2 _oldSpeed = Vector2.zero;
    [SerializeField] protected float _moveToSmoothTime = 0.5F;

    /// <summary>
    /// Used as a speed threshold in Move and GetVelocity and as a distance threshold in the MoveTo
    /// methods.
    /// </summary>
    private float _minSpeed = 0.1f;

    /// <summary>
    /// These two vectors reach the body only in Update, and only while their matching flag is set.
    /// </summary>
    private Vector2 _tempVelToAdd = Vector2.zero;
    private Vector2 _moveSpeedToAdd = Vector2.zero;

    public Vector3GameEvent OnBodyVelocityChange;
    private bool _addTempVel;
    private bool _addMoveSpeed;

    protected void Awake()
    {
        _body = GetComponent<Rigidbody2D>();
        _oldBodyVelocity = _body.velocity;
        _startSpeed = _speed;
    }

    private void Update()
    {
        if (_checkBodyVelocityChange)
        {
            CheckBodyVelocityChange();
        }

        // Overwriting the velocity each frame means velocity from forces or calls such as
        // ChangeVelocity lasts at most until the next Update.
        _body.velocity = Vector2.zero;
        if (_addTempVel) 
            _body.velocity += _tempVelToAdd;
        if(_addMoveSpeed)
            _body.velocity += _moveSpeedToAdd;
    }

    private void CheckBodyVelocityChange()
    {
        // Runs before the overwrite below, so it sees what physics and other calls did since the
        // last Update.
        if (_oldBodyVelocity != _body.velocity)
        {
            _oldBodyVelocity = _body.velocity;
            OnBodyVelocityChange.Setup(_body.velocity);
            OnBodyVelocityChange.Trigger();
        }
    }

    public bool Move(Vector2 direction)
    {
        if (_state == MotorState.Freezed)
        {
            _addMoveSpeed = false;
            return false;
        }

        // A zero direction stays zero after normalizing and falls into the stopped branch below.
        direction = direction.normalized;

        float timeScale = 1;

        // Dividing by the time scale raises the speed as the scale drops: _speed (4, 4), direction
        // (1, 0) and timeScale 0.5 give (8, 0). While paused, the scale is treated as 1.
        if (!GameEnvironment.Paused)
            timeScale = Time.timeScale;

        Vector2 speed = new Vector2(
            (_speed.x * direction.x) / timeScale,
            (_speed.y * direction.y) / timeScale
        );

        // The direction has length 1, so only a small _speed or a zero direction lands here.
        if (speed.magnitude < _minSpeed)
        {
            _state = MotorState.Stopped;
            _addMoveSpeed = false;
            return false;
        }
        else
        {
            _addMoveSpeed = true;     
            _moveSpeedToAdd = speed;
        }

        _onMove.Trigger(this);
        _state = MotorState.Moving;

        return true;
    }

    public bool MoveTo(Vector2 position)
    {
        // vel restarts at zero on each call, so every call is a fresh damped step toward the
        // target, capped by the length of _speed.
        Vector3 vel = Vector3.zero;
        if (_state == MotorState.Freezed) return false;
        Vector3 newPos = Vector3.SmoothDamp(
            transform.position,
            position,
            ref vel,
            _moveToSmoothTime,
            _speed.magnitude
        );

        // The check uses the current position, not newPos, so within 0.1 units the object stops
        // where it is without snapping.
        if (Vector3.Distance(position, transform.position) < _minSpeed)
        {
            _state = MotorState.Stopped;
            return false;
        }
        else
        {
            transform.position = newPos;
        }

        _onMove.Trigger(this);
        _state = MotorState.Moving;

        return true;
    }

    public bool MoveToExactPoint(Vector2 position)
    {
        Vector3 vel = Vector3.zero;
        if (_state == MotorState.Freezed) return false;
        Vector3 newPos = Vector3.SmoothDamp(
            transform.position,
            position,
            ref vel,
            _moveToSmoothTime,
            _speed.magnitude
        );

        if (Vector3.Distance(position, transform.position) < _minSpeed)
        {
            // Unlike MoveTo, the last 0.1 units are covered by snapping onto the target.
            transform.position = position;
            _state = MotorState.Stopped;
            return false;
        }
        else
        {
            transform.position = newPos;
        }

        _onMove.Trigger(this);
        _state = MotorState.Moving;

        return true;
    }

    public bool MoveToPointInTime(Vector2 position, float time)
    {
        if (_state == MotorState.Freezed) return false;

        if (Vector3.Distance(position, transform.position) < _minSpeed)
        {
            transform.position = position;
            _state = MotorState.Stopped;
            return false;
        }
        else
        {
            // Each call starts its own routine; only Stop cancels them.
            StartCoroutine(MoveByTimeRoutine(transform.position, position, time));
        }

        _onMove.Trigger(this);
        _state = MotorState.Moving;

        return true;
    }

    private IEnumerator MoveByTimeRoutine(Vector2 originalPosition, Vector2 destination, float time)
    {
        float currentTime = 0;

        while (currentTime < time)
        {
            // Position is linear in elapsed time: with time 2, after 0.5 s it is a quarter of the
            // way.
            transform.position = Vector3.Lerp(originalPosition, destination, currentTime / time);
            yield return null;
            // Freeze ends the routine where it stands and leaves the state Freezed; otherwise the
            // routine ends by snapping to the destination.
            if (_state == MotorState.Freezed) yield break;
            currentTime += Time.deltaTime;
        }

        _state = MotorState.Stopped;
        transform.position = destination;
    }

    public void Stop()
    {
        // Also ends any timed move or temporary-velocity routine, so the flags cleared below are
        // not set again.
        StopAllCoroutines();
        _body.velocity = Vector2.zero;
        _oldSpeed = Vector2.zero;
        _state = MotorState.Stopped;
        _addTempVel = false;
        _tempVelToAdd = Vector2.zero;
        _addMoveSpeed = false;
        _moveSpeedToAdd = Vector2.zero;
    }

    public bool IsStopped()
    {
        return _state == MotorState.Stopped;
    }

    public void Freeze()
    {
        _addMoveSpeed = false;
        _state = MotorState.Freezed;
    }

    public void UnFreeze()
    {
        _state = MotorState.Stopped;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public Vector2 GetVelocity()
    {
        // Below 0.1 the path speed field is returned instead of the body velocity.
        if (_body.velocity.magnitude < _minSpeed)
            return _lastSpeedMovePath;

        return _body.velocity;
    }

    public void ChangeVelocity(Vector2 change)
    {
        _body.velocity += change;
    }

    public void SetVelocity(Vector2 newVel)
    {
        _body.velocity += newVel;
    }

    public void SetTempVelocity(Vector2 tempVelocity, float decelarationTime)
    {
        // Non-positive durations are ignored, which also keeps the routine from dividing by zero.
        if (decelarationTime <= 0)
        {
            return;
        }

        StartCoroutine(ProcessTempVelocity(tempVelocity, decelarationTime));
    }

    private IEnumerator ProcessTempVelocity(Vector2 tempVelocity, float decelerationTime)
    {
        _addTempVel = true;

        float currentDecelerationTime = 0;

        // Linear decay, one step per physics step: tempVelocity (6, 0) over 0.3 s with a 0.02 s
        // fixed step drops by 0.4 per step.
        while (currentDecelerationTime < decelerationTime)
        {
            float currentProgress = (currentDecelerationTime / decelerationTime);
            Vector2 sumVelocity = Vector2.Lerp(tempVelocity, Vector2.zero, currentProgress);
            _tempVelToAdd = sumVelocity;
            currentDecelerationTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        _addTempVel = false;
    }

    public void Inverse()
    {
        _body.velocity *= -1;
    }

    public void Reflect(Vector2 normal)
    {
        // With a unit normal the result has length 1, whatever the old speed was.
        _body.velocity = Vector2.Reflect(_body.velocity.normalized, normal);
    }

    public void ChangeDir(Vector2 dir)
    {
        // dir should have length 1 to keep the current speed.
        _body.velocity = dir * _body.velocity.magnitude;
    }

    private Vector2 GetRealVelocitySigns()
    {
        // Zero components count as negative.
        return new Vector2(_body.velocity.x > 0 ? 1 : -1, _body.velocity.y > 0 ? 1 : -1);
    }

    public Vector2 GetRealVelocity()
    {
        return _body.velocity;
    }

    public Vector2 GetVelocityByPath()
    {
        return _lastSpeedMovePath;

    }

    public IxvoTec.IEventRegister<IMotor> OnMove
    {
        get { return _onMove; }
    }

    public void DoForce(Vector2 force)
    {
        _body.AddForce(force);
        _onMove.Trigger(this);
    }

    #region SPEED
    public void ResetSpeed()
    {
        _speed = _startSpeed;
    }

    public void SetSpeed(Vector2 speed)
    {
        _body.velocity -= _oldSpeed;
        _oldSpeed = Vector2.zero;
        _speed = speed;
    }

    public Vector2 GetSpeed()
    {
        return _speed;
    }

    /// <summary>
    /// Scales the current speed, so calls compound: 0.5 twice leaves a quarter until ResetSpeed.
    /// </summary>
    public void SetSpeed(float modifier)
    {
        _speed *= modifier;

    }

    public void SetMoveToSmooth(float smooth)
    {
        _moveToSmoothTime = smooth;
    }

    public float GetMoveToSmooth()
    {
        return _moveToSmoothTime;
    }

    public void SetEnabled(bool enabled)
    {
        this.enabled = enabled;
    }
}
#endregion
