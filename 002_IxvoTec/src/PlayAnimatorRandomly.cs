/*
 * Replays the Animator's current layer-0 state from its start at random intervals. The animator is
 * switched on for a random time and then off for a random time. Each round starts the next by name
 * until _maxCount plays have happened, or without end when _maxCount is -1. For example, a
 * _maxCount of 3 gives three plays.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayAnimatorRandomly : MonoBehaviour
{
    [SerializeField] private int _maxCount = -1;
    [SerializeField] private RangeValue _enableTimerValues = new RangeValue(2f, 2f);
    [SerializeField] private RangeValue _disableTimerValues = new RangeValue(2f, 2f);
    [SerializeField] private Animator _animator;
    private int _currentCount;

    private void Awake()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        _animator.enabled = false;
    }

    private void Start()
    {
        StartCoroutine(nameof(DoRoutine));
    }

    private IEnumerator DoRoutine()
    {
        yield return new WaitForSeconds(_enableTimerValues.GetRandomValue());
        _animator.enabled = true;
        // Playing the current state by its own hash at time 0 restarts it from the beginning on
        // each enable.
        _animator.Play(_animator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0);
        _currentCount++;
        yield return new WaitForSeconds(_disableTimerValues.GetRandomValue());
        _animator.enabled = false;
        if (_maxCount == -1 || _currentCount < _maxCount)
        {
            StartCoroutine(nameof(DoRoutine));
        }
    }
}
