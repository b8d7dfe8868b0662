/*
 * Steers a Motor2D toward a Transform on every physics step, on x, y or both, until the target is
 * removed or its GameObject is deactivated. Follow checks its preconditions, unfreezes the motor,
 * gives it the configured speed and starts the ProcessFollow coroutine. Each step, that coroutine
 * picks one axis handler, which either calls Move with a direction or calls Stop inside the dead
 * zone. Stop and RemoveTarget both end the loop through StopAllCoroutines and clear IsFollow, so
 * Follow can be called again afterwards.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Motor2D))]
public class FollowTargetPositionBehaviour : MonoBehaviour
{
    [SerializeField] private bool _followPositionX = true;
    [SerializeField] private bool _followPositionY = true;
    [SerializeField] private float _moveSpeed = 1f;
    [SerializeField] private float _minDistanceToFollow = .05f;
    /// <summary>
    /// The infinite defaults make the clamp on the target's y do nothing. Finite values keep the
    /// aimed y inside the range: a target at y 10 with a max of 5 is chased only to y 5.
    /// </summary>
    [SerializeField] private float _yMaxPosition = Mathf.Infinity;
    [SerializeField] private float _yMinPosition = Mathf.NegativeInfinity;
    [SerializeField] private bool _initOnStart = false;
    [SerializeField] private Transform _target;
    /// <summary>
    /// Guards Follow against starting a second ProcessFollow coroutine. Only Follow sets it; Stop
    /// and RemoveTarget clear it.
    /// </summary>
    private bool _isFollow;
    private Motor2D _motor;

    public bool IsFollow { get { return _isFollow; } }

    private void Awake()
    {
        _motor = GetComponent<Motor2D>();
    }

    private void Start()
    {
        if (_initOnStart) { Follow(); }
    }

    [InspectorButton()]
    public void Follow()
    {
        if (_isFollow) { return; }

        if (_target == null) { Debug.LogWarning("Trying Follow with null target!"); return; }

        if ((_followPositionX == false) && (_followPositionY == false))
        {
            Debug.LogWarning("Trying to follow without defining whether to follow x or y.!");
            return;
        }

        _isFollow = true;
        _motor.UnFreeze();
        _motor.SetSpeed(new Vector2(_moveSpeed, _moveSpeed));
        StartCoroutine(ProcessFollow());
    }

    private IEnumerator ProcessFollow()
    {
        // _target is read again each step, so SetTarget during a follow switches targets without a
        // restart. activeSelf ignores whether a parent is inactive.
        while ((_target != null) && (_target.gameObject.activeSelf))
        {
            if (_followPositionX && _followPositionY) { ProcessMoveFollowXY(); }
            else if (_followPositionX) { ProcessMoveFollowOnlyX(); }
            else if (_followPositionY) { ProcessMoveFollowOnlyY(); }

            yield return new WaitForFixedUpdate();
        }

        RemoveTarget();
        Stop();
    }

    private void ProcessMoveFollowOnlyX()
    {
        // Dead zone: with the default 0.05, a target at x 3.00 and the follower at x 2.98 differ
        // by 0.02, so the motor is stopped instead of moved.
        if (Mathf.Abs(_target.position.x - transform.position.x) > _minDistanceToFollow)
        {
            Vector2 moveDirection = (_target.position.x - transform.position.x) > 0 ? Vector2.right : Vector2.left;
            _motor.Move(moveDirection);
        }
        else
        {
            _motor.Stop();
        }
    }

    private void ProcessMoveFollowOnlyY()
    {
        float yTargetPosition = Mathf.Clamp(_target.position.y, _yMinPosition, _yMaxPosition);

        if (Mathf.Abs(yTargetPosition - transform.position.y) > _minDistanceToFollow)
        {
            Vector2 moveDirection = (yTargetPosition - transform.position.y) > 0 ? Vector2.up : Vector2.down;
            _motor.Move(moveDirection);
        }
        else
        {
            _motor.Stop();
        }
    }

    private void ProcessMoveFollowXY()
    {
        Vector3 targetPosition = _target.position.WithY(Mathf.Clamp(_target.position.y, _yMinPosition, _yMaxPosition));

        if (Vector2.Distance(targetPosition, transform.position) > _minDistanceToFollow)
        {
            Vector2 moveDirection = (targetPosition - transform.position).normalized;
            _motor.Move(moveDirection);
        }
        else
        {
            _motor.Stop();
        }
    }

    [InspectorButton()]
    public void Stop()
    {
        StopAllCoroutines();
        _motor.Stop();
        _isFollow = false;
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    public void SetTarget(GameObject target)
    {
        _target = target.transform;
    }

    public Transform GetTarget()
    {
        return _target;
    }

    public void SetMoveSpeed(float moveSpeed)
    {
        _moveSpeed = moveSpeed;
        // Sent to the motor at once, so a follow already running changes speed; Follow also sets
        // it again when it starts.
        _motor.SetSpeed(new Vector2(_moveSpeed, _moveSpeed));
    }

    public void SetMinDistanceToFollow(float minDistanceToFollow)
    {
        _minDistanceToFollow = minDistanceToFollow;
    }

    public void SetYMaxPosition(float yMaxPosition)
    {
        _yMaxPosition = yMaxPosition;
    }

    public void SetYMinPosition(float yMinPosition)
    {
        _yMinPosition = yMinPosition;
    }

    public void RemoveTarget()
    {
        _target = null;
        _isFollow = false;
        StopAllCoroutines();
    }
}
