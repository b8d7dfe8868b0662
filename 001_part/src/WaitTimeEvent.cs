/*
 * Raises OnTriggerTimeEvent after _waitTime seconds, once or repeatedly, and can wait for a limits
 * check on a renderer to pass first. OnEnable resets the flags and tries to start. Update retries
 * each frame until the routine has started. OnDisable stops it.
 */
using UnityEngine;
using System.Collections;

public class WaitTimeEvent : MonoBehaviour
{
    [SerializeField]
    private float _waitTime = 0;

    [SerializeField]
    private bool _startOnlyIsVisible = true;

    [SerializeField]
    private Renderer _renderer = null;

    [SerializeField]
    private bool _loopEvent = false;

    private bool _started;

    private bool _finished;

    public VoidGameEvent OnTriggerTimeEvent;

    private void OnEnable()
    {
        _started = false;
        _finished = false;

        TryStartWaitAndTriggerEvent();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void Update()
    {
        if (_started)
            return;

        TryStartWaitAndTriggerEvent();
    }

    private void TryStartWaitAndTriggerEvent()
    {
        if (_startOnlyIsVisible)
        {
            // AutoCorrectLevelLimits.InsideLimits decides when the wait may begin. Until it
            // returns true, Update retries every frame.
            if (!AutoCorrectLevelLimits.InsideLimits(_renderer))
                return;
        }

        StartCoroutine("WaitAndTriggerEvent");
    }

    private IEnumerator WaitAndTriggerEvent()
    {
        // Set inside the routine, which runs synchronously up to its first yield, so the next
        // Update already sees it and stops retrying.
        _started = true;

        while (!_finished)
        {
            yield return new WaitForSeconds(_waitTime);

            OnTriggerTimeEvent.Trigger();

            // With looping on, the event fires every _waitTime seconds until the object is
            // disabled.
            if (!_loopEvent)
            {
                _finished = true;
            }
        }
    }
}
