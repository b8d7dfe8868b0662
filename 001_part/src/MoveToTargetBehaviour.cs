/*
 * Drives a Motor2D in a straight line toward a Transform until it is within 0.1 units. Move
 * unfreezes the motor, sets its speed and starts ProcessMove. ProcessMove re-aims once per frame
 * by starting a fresh copy of itself after WaitForEndOfFrame rather than looping.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Motor2D))]
public class MoveToTargetBehaviour : MonoBehaviour
{
    [SerializeField] private float _moveSpeed = 1f;
    [SerializeField] private bool _initOnStart = false;
    [SerializeField] private Transform _target;
    private Motor2D _motor;

    private void Awake()
    {
        _motor = GetComponent<Motor2D>();
    }

    private void Start()
    {
        if (_initOnStart) { Move(); }
    }

    public void Move()
    {
        if (_target == null) { Debug.LogWarning("Try Move with null target!"); return; }

        _motor.UnFreeze();
        _motor.SetSpeed(new Vector2(_moveSpeed, _moveSpeed));
        StartCoroutine(ProcessMove());
    }

    private IEnumerator ProcessMove()
    {
        // Within 0.1 units of the target the motor stops and the chain ends.
        if (Vector2.Distance(_target.position, transform.position) > 0.1f)
        {
            Vector2 moveDirection = (_target.transform.position - transform.position).normalized;
            _motor.Move(moveDirection);
            yield return new WaitForEndOfFrame();
            // Each step is a new coroutine on this component, so StopAllCoroutines in Stop is what
            // ends the chain early.
            StartCoroutine(ProcessMove());
        }
        else
        {
            _motor.Stop();
        }
    }

    public void Stop()
    {
        StopAllCoroutines();
        _motor.Stop();
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    public void SetMoveSpeed(float moveSpeed)
    {
        _moveSpeed = moveSpeed;
        _motor.SetSpeed(new Vector2(_moveSpeed, _moveSpeed));
    }

    public void RemoveTarget()
    {
        _target = null;
    }
}
