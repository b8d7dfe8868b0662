/*
 * Typed reactive value asset wrapping a serialized UniRx reactive property. Enabling the asset
 * sets it to _defaultValue. SetValue notifies subscribers only when the value changes, while the
 * force variants always notify. PopulateData parses raw text through the subclass's TryParse.
 * Subscriptions made through Subscribe are tracked and disposed when the asset is disabled.
 */
using System;
using UniRx;
using UnityEngine;

public abstract class TypeReactiveScriptable<T, J> : TypeReactiveScriptable, ISerializationCallbackReceiver where T : ReactiveProperty<J>
{

    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    [SerializeField] protected J _defaultValue;

    [SerializeField] protected T _observable;

    private T Observable
    {
        get { return _observable; }
    }

    public J Value
    {
        get { return _observable.Value; }
    }

    public override string ToString() => _observable.ToString();


    public bool Initialized
    {
        // True once the serialized property exists; SetValue does nothing until then.
        get { return _observable != null; }
    }

    /// <summary>
    /// Methods
    /// </summary>
    #region Methods

    public virtual void OnBeforeSerialize()
    {
    }

    public virtual void OnAfterDeserialize()
    {
    }

    protected virtual void OnEnable()
    {
        // A ScriptableObject gets OnEnable when the asset loads, so each load starts from the
        // default value.
        SetValue(_defaultValue);
    }

    protected virtual void OnDisable()
    {
        // Ends every subscription made through Subscribe on this asset.
        _disposable.Dispose();
    }

    public virtual void SetValue(J value)
    {
        if (Initialized)
            _observable.Value = value;
    }

    public virtual void SetValueAndForceNotify(J value)
    {
        // Notifies even when the value is unchanged; ForceNotification uses this to resend the
        // current value.
        _observable.SetValueAndForceNotify(value);
    }

    public IDisposable Subscribe(Action<J> action)
    {
        var disposable = _observable.Subscribe(action);
        _disposable.Add(disposable);
        return disposable;
    }

    public override void ForceNotification()
    {
        SetValueAndForceNotify(_observable.Value);
    }

    protected abstract bool TryParse(string rawData, out J outer);
    protected override bool InternalPopulate(string rawData)
    {
        if (string.IsNullOrEmpty(rawData))
        {
            // Empty or null input counts as a failure, so PopulateData marks the asset dirty.
            return false;
        }

        if (TryParse(rawData, out J outer))
        {
            // Writes the property directly, skipping the Initialized check that SetValue makes.
            _observable.Value = outer;
            return true;
        }

        return false;
    }

    #endregion
    /// <summary>
    /// Utils
    /// </summary>
    #region Utils

    public virtual void ResetValue()
    {
        // Unlike OnEnable, this notifies subscribers even when the value already equals the
        // default.
        SetValueAndForceNotify(_defaultValue);
    }

    #endregion
}
