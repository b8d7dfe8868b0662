/*
 * Untyped base for reactive value assets. Binders can populate any of them from a raw string, and
 * readers can ask for a typed view. A failed or empty populate marks the asset dirty, and
 * CheckDirt then raises _populateCaller.
 */
using UnityEngine;

public abstract class TypeReactiveScriptable : CustomScriptableObject
{
    [SerializeField]
    protected VoidGameEvent _populateCaller = new VoidGameEvent();

    protected bool _needUpdate = true;

    protected abstract bool InternalPopulate(string rawData);
    public abstract void ForceNotification();

    public void PopulateData(string rawData)
    {
        _needUpdate = !InternalPopulate(rawData);
    }

    public virtual TypeReactiveScriptable<T, J> GetReactiveScriptable<T, J>() where T : UniRx.ReactiveProperty<J>
    {
        // Returns null when T and J don't match the asset's actual type.
        return this as TypeReactiveScriptable<T, J>;
    }

    public void CheckDirt()
    {
        if (!_needUpdate) return;
        _populateCaller?.Trigger();
    }
}
