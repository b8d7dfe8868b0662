using UnityEngine;


[CreateAssetMenu(fileName = "CondicionalGlobalEvent", menuName = "GlobalEvent/CreateCondicionalGlobalEvent")]
public class CondicionalGlobalEvent : GlobalEvent
{
    [SerializeField] protected BooleanGlobalEvent _condicion;

    // When receive an caller
    public virtual void Trigger(object caller)
    {
        // Notifies only while the linked flag is active.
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

    /// <summary>
    /// The flag always starts off whenever the asset is enabled.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        _isActivate = false;
    }

    public bool IsActivate()
    {
        return _isActivate;
    }

    /// <summary>
    /// Unlike the Try form, this gives no sign of whether anything changed.
    /// </summary>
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
    
    /// <summary>
    /// Already-active calls do nothing, so listeners hear only real changes.
    /// </summary>
    protected virtual void Active()
    {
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

    /// <summary>
    /// Already-inactive calls do nothing, so no duplicate notification fires.
    /// </summary>
    protected virtual void Desactive()
    {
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

    /// <summary>
    /// A toggle always changes state, so this returns true.
    /// </summary>
    public virtual bool TryToogleState()
    {
        if (_isActivate) return TryDesactiveState();
        return TryActiveState();
    }
}
