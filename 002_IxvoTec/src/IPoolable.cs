using IxvoTec;
using UnityEngine;

/// <summary>
/// A component that DynamicPool can hand out, take back when it is destroyed and reset from its
/// reference copy.
/// </summary>
public interface IPoolable<T> where T : Component
{
    IEventRegister<T> OnObjDestroy { get; }
    void Reset(T reference);
}
