using System;
using System.Collections.Generic;
using IxvoTec;

/// <summary>
/// A list that raises an event for each item added or removed.
/// </summary>
[Serializable]
public class ObservableList<T>
{
    private readonly List<T> _items = new List<T>();
    private readonly EventSlot<T> _onAdd = new EventSlot<T>();
    private readonly EventSlot<T> _onRemove = new EventSlot<T>();

    public IEventRegister<T> OnAdd => _onAdd;

    public IEventRegister<T> OnRemove => _onRemove;

    public int Count => _items.Count;

    public T this[int index] => _items[index];

    public void Add(T item)
    {
        _items.Add(item);
        // The event fires after the item is stored, so listeners already see the new Count.
        _onAdd.Trigger(item);
    }

    public bool Remove(T item)
    {
        // This removes the first equal item. If the item is absent, no event fires.
        if (!_items.Remove(item))
            return false;
        _onRemove.Trigger(item);
        return true;
    }

    public void RemoveAt(int index)
    {
        // A bad index throws here, before the list changes or an event fires.
        var item = _items[index];
        _items.RemoveAt(index);
        _onRemove.Trigger(item);
    }
}
