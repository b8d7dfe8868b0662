/*
 * Text component that counts the shown long toward each new value over _lerpDuration seconds. It
 * updates once per physics step and raises events when a count starts and when it finishes.
 * SetInitialScore moves the starting point.
 */
using System.Collections;
using UnityEngine;

public class TextLongRSC : TextToRSC<LongReactiveScriptable, UniRx.LongReactiveProperty, long>
{
    [SerializeField] private long _currentScore;
    [SerializeField] private float _lerpDuration = 1;
    [SerializeField] private string _format = "{0:000000000}";

    public VoidGameEvent OnStartTextUpdate = new VoidGameEvent();
    public VoidGameEvent OnFinishTextUpdate = new VoidGameEvent();

    /// <summary>
    /// Sets the number the next count starts from, replacing the last shown value.
    /// </summary>
    public void SetInitialScore(long score)
    {
        _currentScore = score;
    }

    private IEnumerator UpdateValue(long targetScore)
    {
        _text.Clear();

        OnStartTextUpdate.Trigger();
            
        if (_lerpDuration > 0 && targetScore != _currentScore)
        {
            // Interpolation runs in float, which holds whole numbers exactly only up to
            // 16,777,216. Larger values are approximate during the count, but the final text uses
            // the exact long.
            float initialScore = _currentScore;
            var lerpCurTime = 0f;

            while (lerpCurTime < _lerpDuration)
            {
                // Advances by the physics step to match the WaitForFixedUpdate yield. The clamp
                // makes the last step reach the target.
                lerpCurTime += Time.fixedDeltaTime;
                if (lerpCurTime > _lerpDuration) lerpCurTime = _lerpDuration;

                // The cast truncates toward zero. Counting from 0 to 10, the step at 95% shows 9,
                // not 10.
                _currentScore = (long)Mathf.Lerp(initialScore, targetScore, lerpCurTime / _lerpDuration);

                _text.Clear();
                _text.Append(_prefix);
                _text.Append(string.Format(_format, _currentScore));
                _text.Append(_suffix);
                _textField.text = _text.ToString();

                yield return new WaitForFixedUpdate();
            }
        }

        // Uses the exact target rather than the interpolated value, so no precision is lost at the
        // end.
        _currentScore = targetScore;

        _text.Clear();
        _text.Append(_prefix);
        _text.Append(string.Format(_format, _currentScore));
        _text.Append(_suffix);
        _textField.text = _text.ToString();

        OnFinishTextUpdate.Trigger();
    }

    protected override void UpdateTextLogic()
    {
        // Reactivates the object itself. If a parent is inactive the method still returns below,
        // since coroutines need an active hierarchy.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (!gameObject.activeInHierarchy || _reactiveData == null)
        {
            return;
        }

        // A new value stops the running count and restarts from the number currently shown.
        StopAllCoroutines();

        StartCoroutine(UpdateValue(_reactiveData.Value));
    }

}
