/*
 * Asset-based events raised with a caller object. GlobalEvent notifies its listeners and then its
 * AfterExecute code, and CondicionalGlobalEvent drops raises while its BooleanGlobalEvent is
 * inactive. BooleanGlobalEvent holds an on/off flag and raises itself, with itself as caller, only
 * when that flag changes. Union chains events by raising a new instance from the AfterExecute of
 * two sources.
 */
using System.Collections.Generic;
using IxvoTec;
using UnityEngine;

/// <summary>
/// Asset event raised with a caller. Registered listeners hear it first, in the order they were
/// added, then the code registered on AfterExecute.
/// </summary>
[CreateAssetMenu(fileName = "GlobalEvent", menuName = "GlobalEvent/CreateGlobalEvent")]
public class GlobalEvent : CustomScriptableObject
{
    private readonly List<GlobalEventListener> _listeners = new List<GlobalEventListener>();
    private readonly EventSlot<GlobalEventInfo> _afterExecute = new EventSlot<GlobalEventInfo>();

    public IEventRegister<GlobalEventInfo> AfterExecute => _afterExecute;

    protected virtual void OnEnable()
    {
    }

    [InspectorButton]
    public void SelfTrigger()
    {
        Trigger(this);
    }

    public virtual void Trigger(object caller)
    {
        OnTriggerLogic(caller);
    }

    protected virtual void OnTriggerLogic(object caller)
    {
        var info = new GlobalEventInfo(this, caller);
        // Iterating a copy lets a listener add or remove listeners while the event is being raised
        // without breaking the loop.
        foreach (var listener in _listeners.ToArray())
            listener.OnEventRaised(info);
        _afterExecute.Trigger(info);
    }

    public void AddListener(GlobalEventListener listener)
    {
        // Adding the same listener twice is ignored, so it hears each raise only once.
        if (!_listeners.Contains(listener))
            _listeners.Add(listener);
    }

    public void RemoveListener(GlobalEventListener listener)
    {
        _listeners.Remove(listener);
    }

    /// <summary>
    /// A new event raised whenever this one or the other is raised, with the same caller.
    /// </summary>
    public GlobalEvent Union(GlobalEvent other)
    {
        // The union is created at runtime, not saved as an asset, and raising it does not raise
        // either source.
        var union = CreateInstance<GlobalEvent>();
        // With no other event, the name ends in a bare plus, e.g. "A+".
        union.name = name + "+" + (other != null ? other.name : "");
        AfterExecute.Register(info => union.Trigger(info.Caller));
        if (other != null)
            other.AfterExecute.Register(info => union.Trigger(info.Caller));
        return union;
    }
}


[CreateAssetMenu(fileName = "CondicionalGlobalEvent", menuName = "GlobalEvent/CreateCondicionalGlobalEvent")]
public class CondicionalGlobalEvent : GlobalEvent
{
    [SerializeField] protected BooleanGlobalEvent _condicion;

    // When receive an caller
    public override void Trigger(object caller)
    {
        // A raise while the condition is off is dropped, not queued.
        if (!_condicion.IsActivate())
            return;

        base.Trigger(caller);
    }
}


[CreateAssetMenu(fileName = "BooleanGlobalEvent", menuName = "GlobalEvent/CreateBooleanGlobalEvent")]
public class BooleanGlobalEvent : GlobalEvent
{
    [ReadOnly]
    [SerializeField] protected bool _isActivate;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable resets the flag to off without raising, so the state starts false.
        _isActivate = false;
    }

    public bool IsActivate()
    {
        return _isActivate;
    }

    public virtual void ActiveState()
    {
        Active();
    }

    public virtual bool TryActiveState()
    {
        if (_isActivate) return false;
        Active();
        return true;
    }
    
    protected virtual void Active()
    {
        // Only a real change raises the event; activating an already active flag is a no-op.
        if(_isActivate)
            return;

        _isActivate = true;
        Trigger(this);
    }

    public virtual void DesactiveState()
    {
        Desactive();
    }

    public virtual bool TryDesactiveState()
    {
        if (!_isActivate) return false;
        Desactive();
        return true;
    }

    protected virtual void Desactive()
    {
        // Mirrors Active: deactivating an inactive flag raises nothing.
        if (!_isActivate)
            return;

        _isActivate = false;
        Trigger(this);
    }

    public virtual void ToogleState()
    {
        if (_isActivate)
            Desactive();
        else
            Active();
    }

    public virtual bool TryToogleState()
    {
        if (_isActivate) return TryDesactiveState();
        return TryActiveState();
    }
}
