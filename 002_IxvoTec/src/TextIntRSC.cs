/*
 * Text component that counts the shown number toward each new int value over _lerpDuration
 * seconds. It updates once per physics step and raises events when a count starts and when it
 * finishes.
 */
using System.Collections;
using UnityEngine;

public class TextIntRSC : TextToRSC<IntReactiveScriptable, UniRx.IntReactiveProperty, int>
{    [SerializeField] private int _currentScore;
    [SerializeField] private float _lerpDuration = 1;
    [SerializeField] private string _format = "{0:000000000}";

    public VoidGameEvent OnStartTextUpdate = new VoidGameEvent();
    public VoidGameEvent OnFinishTextUpdate = new VoidGameEvent();

    private IEnumerator UpdateValue(int targetScore)
    {
        _text.Clear();

        OnStartTextUpdate.Trigger();
            
        // The count is animated only when the duration is positive and the target differs from the
        // shown number. Otherwise the text jumps straight to the target.
        if (_lerpDuration > 0 && targetScore != _currentScore)
        {
            float initialScore = _currentScore;
            var lerpCurTime = 0f;

            while (lerpCurTime < _lerpDuration)
            {
                // Advances by the physics step to match the WaitForFixedUpdate yield. The clamp
                // makes the final step hit the target exactly.
                lerpCurTime += Time.fixedDeltaTime;
                if (lerpCurTime > _lerpDuration) lerpCurTime = _lerpDuration;

                // Intermediate values round up. Counting down from 10 to 0, the step at 95% shows
                // ceil(0.5) = 1 rather than 0.
                _currentScore = Mathf.CeilToInt(Mathf.Lerp(initialScore, targetScore, lerpCurTime / _lerpDuration));

                _text.Clear();
                _text.Append(_prefix);
                _text.Append(string.Format(_format, _currentScore));
                _text.Append(_suffix);
                _textField.text = _text.ToString();

                yield return new WaitForFixedUpdate();
            }
        }

        // The target is already whole, so CeilToInt leaves it unchanged.
        _currentScore = Mathf.CeilToInt(targetScore);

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

        // Stopping the running count makes a new value restart from the number currently shown.
        StopAllCoroutines();

        StartCoroutine(UpdateValue(_reactiveData.Value));
    }
}
