/*
 * A global event asset that tells listeners to add or remove a screen shader. It has two extra
 * slots for pushing static and per-update parameters to its materials.
 */
using IxvoTec;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShaderEvent", menuName = "ShaderEvent/ShaderEventBase")]
public class ShaderEvent : GlobalEvent, ISerializationCallbackReceiver
{
    public List<Material> ShaderMaterials;
    
    private EventSlot _onSetStaticParameters = new EventSlot();
    private EventSlot _onUpdateParameters = new EventSlot();


    public IEventRegister OnSetStaticParameters => _onSetStaticParameters;
    public IEventRegister OnUpdateParameters => _onUpdateParameters;

    protected bool _add;
    
    public virtual void SetStaticParameters()
    {
        _onSetStaticParameters.Trigger();
    }

    public virtual void UpdateParameters()
    {
        _onUpdateParameters.Trigger();
    }

    [InspectorButton]
    public virtual void AddShader()
    {
        // The flag is set before Trigger, so listeners reading IsAdding see the requested
        // direction.
        _add = true;
        Trigger(this);
    }

    [InspectorButton]
    public virtual void RemoveShader()
    {
        _add = false;
        Trigger(this);
    }

    public bool IsAdding => _add;

    public void OnBeforeSerialize(){}

    public void OnAfterDeserialize()
    {
        // Fresh slots replace any listeners after each deserialization, so listeners must register
        // again.
        _onUpdateParameters = new EventSlot();
        _onSetStaticParameters = new EventSlot();
    }
}
