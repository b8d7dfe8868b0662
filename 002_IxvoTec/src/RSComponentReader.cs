/*
 * Base MonoBehaviour that binds a component to a typed reactive asset. On Start, or whenever
 * ReactiveScriptable is assigned, InternalSetup first lets the asset repopulate if it is dirty. It
 * then passes the asset's typed view to SetupAfterStart, where subclasses call Subscribe.
 * Subscriptions are collected and disposed on destroy.
 */
using System;
using UniRx;
using UnityEngine;

public abstract class RSComponentReader<W, T, J> : MonoBehaviour where W : TypeReactiveScriptable where T : ReactiveProperty<J>
{
    [SerializeField] protected W _reactiveScriptable;

    /// <summary>
    /// When set, the subscription is disposed right after it is made. The action then sees at most
    /// the value UniRx pushes synchronously on subscribe.
    /// </summary>
    [SerializeField] protected bool _triggerOnlySubscribe = false;

    protected CompositeDisposable _subscribes = new CompositeDisposable();

    [SerializeField] 
    protected bool _triggerOnSubscribe = true;
    /// <summary>
    /// This flag is shared by all Subscribe calls here. With _triggerOnSubscribe off, only the
    /// first notification overall is dropped, not the first of each subscription.
    /// </summary>
    private bool isFirstTime = true;

    public W ReactiveScriptable
    {
        get { return _reactiveScriptable; }
        set
        {
            // Disposes existing subscriptions before switching, so the previous asset stops
            // calling back.
            _subscribes.Clear();
            _reactiveScriptable = value;
            InternalSetup();
        }
    }

    protected virtual void Start()
    {
        if (_reactiveScriptable == null)
        {
            return;
        }

        InternalSetup();
    }

    protected void InternalSetup()
    {
        _reactiveScriptable.CheckDirt();
        // A type mismatch makes GetReactiveScriptable return null, and subclasses receive that
        // null.
        SetupAfterStart(_reactiveScriptable.GetReactiveScriptable<T, J>());
    }

    protected abstract void SetupAfterStart(TypeReactiveScriptable<T, J> getReactiveScriptable);

    public IDisposable Subscribe(Action<J> action)
    {
        TypeReactiveScriptable<T, J> typeRs = _reactiveScriptable == null ? null : _reactiveScriptable.GetReactiveScriptable<T, J>();

        if (_reactiveScriptable == null
            || typeRs == null
            || !typeRs.Initialized)
        {
            return new CompositeDisposable();
        }

        var disposable = typeRs.Subscribe((j) =>
        {
            var firstTimeWithNoTriggerAtStart = isFirstTime && !_triggerOnSubscribe;
            isFirstTime = false;
            if (firstTimeWithNoTriggerAtStart) return;
            
            action.Invoke(j);
        });

        if (_triggerOnlySubscribe)
        {
            disposable.Dispose();
            return new CompositeDisposable();
        }

        _subscribes.Add(disposable);
        return disposable;
    }

    protected virtual void OnDestroy()
    {
        _subscribes.Dispose();
    }

    public void ForceCallback()
    {
        _reactiveScriptable.ForceNotification();
    }
}
