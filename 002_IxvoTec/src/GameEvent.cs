using IxvoTec;
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base for serializable events that run code listeners and an editor-configured UnityEvent
/// together.
/// </summary>
public abstract class GameEvent
{
    // Awake if has root
    protected abstract void Awake(GameObject root);

    [InspectorButton]
    public abstract void Trigger();
    public abstract void ClearAllEvents();
    public abstract UnityEventBase GetUnityEvent();
}

[System.Serializable]
public abstract class GameEvent<T> : GameEvent
{
    // If this its null when receive a root will be setted
    [Header("ValueT")]
    public T ValueT ;
    /// <summary>
    /// When set, the value set in the editor is kept and not filled from the root object.
    /// </summary>
    [SerializeField] private bool _TFromEditor;
    private EventSlot<T> _onEventInternal;

    private EventSlot<T> _onEvent
    {
        get
        {
            // Lazily created so the UnityEvent returned by the subclass is hooked in as the first
            // listener; a mismatched type is skipped, not an error.
            if (_onEventInternal == null)
            {
                _onEventInternal = new IxvoTec.EventSlot<T>();
                var internalEvent = GetUnityEvent() as UnityEvent<T>;
                if (internalEvent != null)
                _onEventInternal.Register(obj => internalEvent.Invoke(obj));
            }

            return _onEventInternal;
        }
    }

    /// <summary>
    /// Fills ValueT from a component on root only when it is unset and not marked as
    /// editor-provided.
    /// </summary>
    protected override void Awake(UnityEngine.GameObject root)
    {
        // If null try get an class its equals to T
        if (ValueT == null && !this._TFromEditor)
            ValueT = root.GetComponent<T>();
    }

    public override void Trigger()
    {
        // A null value stops the trigger with a warning, so listeners never receive null here.
        if (ValueT == null)
        {
            Debug.LogWarning("Trigger Event without Parameter Setup!");
            return;
        }
        _onEvent.Trigger(ValueT);
    }

    public void Setup(T obj1)
    {
        this.ValueT = obj1;
    }

    public void Register(Action<T> callback, Func<bool> deadCall = null)
    {
        _onEvent.Register(callback, deadCall);
    }

    /// <summary>
    /// Clears code listeners; the UnityEvent hookup is restored on the next access.
    /// </summary>
    public override void ClearAllEvents()
    {
        _onEventInternal = null;
    }

}

// J is a custom class need to setup on editor
public abstract class GameEvent<T, J> : GameEvent
{
    // If this its null when receive a root will be setted
    [Header("T Variables")]
    public T ValueT;

    [SerializeField] private bool _TFromEditor;

    [Header("J Variables")]
    // If this its null when receive a root will be setted
    public J ValueJ;
    
    [SerializeField] protected bool _JFromEditor;
    private EventSlot<T,J> _onEventInternal;

    private EventSlot<T,J> _onEvent
    {
        get
        {
            if(_onEventInternal == null)
            {
                _onEventInternal = new IxvoTec.EventSlot<T, J>();
                var internalEvent = GetUnityEvent() as UnityEvent<T, J>;
                if (internalEvent != null)
                _onEventInternal.Register((obj1, obj2) => internalEvent.Invoke(obj1, obj2));
            }
            return _onEventInternal;
        }
    }

    protected override void Awake(UnityEngine.GameObject root)
    {
        // If null try get an class its equals to T
        if (ValueT == null && !this._TFromEditor)
            ValueT = root.GetComponent<T>();

        // If null try get an class its equals to J
        if (ValueJ == null && !this._JFromEditor)
            ValueJ = root.GetComponent<J>();
    }

    /// <summary>
    /// Unlike the single-value event, this fires even when ValueT or ValueJ is null.
    /// </summary>
    public override void Trigger()
    {
        _onEvent.Trigger(ValueT, ValueJ);
    }

    /// <summary>
    /// Values flagged as editor-provided are not overwritten.
    /// </summary>
    public void Setup(T obj1, J obj2)
    {
        if (!_TFromEditor)
            this.ValueT = obj1;
        if (!_JFromEditor)
            this.ValueJ = obj2;
    }

    public void Register(Action<T, J> callback, Func<bool> deadCall = null)
    {
        _onEvent.Register(callback, deadCall);
    }

    public override void ClearAllEvents()
    {
        _onEventInternal = null;
    }
}

// K is a custom class need to setup on editor
public abstract class GameEvent<T, J, K> : GameEvent
{
    // If this its null when receive a root will be setted
    [Header("T Variables")]
    public T ValueT;
    [SerializeField] private bool _TFromEditor;

    [Header("J Variables")]
    // If this its null when receive a root will be setted
    public J ValueJ;
    [SerializeField] protected bool _JFromEditor;

    [Header("K Variables")]
    // If this its null when receive a root will be setted
    public K ValueK;
    [SerializeField] private bool _KFromEditor;

    private EventSlot<T, J, K> _onEventInternal;

    private EventSlot<T, J, K> _onEvent
    {
        get
        {
            if (_onEventInternal == null)
            {
                _onEventInternal = new IxvoTec.EventSlot<T, J, K>();
                var internalEvent = GetUnityEvent() as UnityEvent<T, J, K>;
                if (internalEvent != null)
                _onEventInternal.Register((obj1, obj2, obj3) => internalEvent.Invoke(obj1, obj2, obj3));
            }

            return _onEventInternal;
        }
    }

    /// <summary>
    /// The editor flags are not checked here, so any null value is filled from root.
    /// </summary>
    protected override void Awake(UnityEngine.GameObject root)
    {
        // If null try get an class its equals to T
        if (ValueT == null)
            ValueT = root.GetComponent<T>();

        // If null try get an class its equals to J
        if (ValueJ == null)
            ValueJ = root.GetComponent<J>();

        // If null try get an class its equals to K
        if (ValueK == null)
            ValueK = root.GetComponent<K>();
    }

    /// <summary>
    /// Fires with whatever values are set, null included.
    /// </summary>
    public override void Trigger()
    {
        _onEvent.Trigger(ValueT, ValueJ, ValueK);
    }

    /// <summary>
    /// Each value is skipped when its editor flag is set.
    /// </summary>
    public void Setup(T obj1, J obj2, K obj3)
    {
        if (!_TFromEditor)
            this.ValueT = obj1;
        if (!_JFromEditor)
            this.ValueJ = obj2;
        if (!_KFromEditor)
            this.ValueK = obj3;
    }

    public void Register(Action<T, J, K> callback, Func<bool> deadCall = null)
    {
        _onEvent.Register(callback, deadCall);
    }

    /// <summary>
    /// Removes all code listeners; the UnityEvent is rehooked on next use.
    /// </summary>
    public override void ClearAllEvents()
    {
        _onEventInternal = null;
    }
}
