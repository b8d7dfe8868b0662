/*
 * Increase raises the counter and recomputes Completed each time, and ResetCondition zeroes the
 * counter before clearing Completed.
 */
using UnityEngine;

/// <summary>
/// Condition completed once its counter reaches the target value.
/// </summary>
public abstract class IntCounterCondition : GameCondition
{
    [SerializeField] protected int _targetValue;

    protected int _currentValue;

    public override void ResetCondition()
    {
        _currentValue = 0;
        base.ResetCondition();
    }

    public void Increase()
    {
        _currentValue++;
        CheckTargetCondition();
    }

    protected void CheckTargetCondition()
    {
        Completed.Value = _currentValue >= _targetValue;
    }

    public override float GetProgress()
    {
        if (_targetValue <= 0)
            return base.GetProgress();
        // Counter 3 with target 4 gives 0.75, and past the target progress stays 1; a target of 0
        // or less uses Completed's 0 or 1.
        return Mathf.Clamp01((float)_currentValue / _targetValue);
    }
}
