/*
 * Base for reactive assets whose value is clamped between two other reactive assets of the same
 * type; either bound may be left unset.
 */
using System;
using UniRx;
using UnityEngine;

public abstract class RangeDefaultReactiveScriptable<W, T, J> : TypeReactiveScriptable<T, J>
    where W : TypeReactiveScriptable<T, J>
    where T : ReactiveProperty<J>
    where J : IComparable<J>, IConvertible
{
    [SerializeField]
    private W _min;
    [SerializeField]
    private W _max;

    private CompositeDisposable _subscribers = new CompositeDisposable();

    /// <summary>
    /// When a bound changes, the current value is passed through SetValue again so that it is
    /// re-clamped.
    /// </summary>
    protected virtual void Awake()
    {
        if (_min != null)
        {
            _subscribers.Add(_min.Subscribe((_) => { this.SetValue(this.Value); }));
        }
        if (_max != null)
        {
            _subscribers.Add(_max.Subscribe((_) => { this.SetValue(this.Value); }));
        }
    }

    public override void SetValue(J value)
    {
        if (_observable == null)
        {
            return;
        }
        // The lower bound is checked first: with min 0 and max 10, -3 becomes 0 and 15 becomes 10.
        if (_min != null && value.CompareTo(_min.Value) < 0)
        {
            value = _min.Value;
        }
        else if (_max != null && value.CompareTo(_max.Value) > 0)
        {
            value = _max.Value;
        }

        _observable.Value = value;
    }

    private void OnDestroy()
    {
        _subscribers.Dispose();
    }
}
