/*
 * Pool of components that grows on demand. GetObject reuses a queued instance or creates a new
 * one, wakes it and hands it out. Each created instance registers a callback on OnObjDestroy so
 * that it is reset and queued again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicPool<T> where T : Component, IPoolable<T>
{
    protected Func<T> _createFunc;
    protected Action<T> _destroyFunc;
    protected Action<T> _setToSleep;
    protected Action<T> _wakeUp;

    protected T _reference;

    protected Queue<T> _pool = new Queue<T>();

    public DynamicPool(Func<T> createFunc, Action<T> destroyFunc = null, Action<T> setToSleep = null, Action<T> wakeUp = null)
    {
        _createFunc = createFunc;
        // The default hooks deactivate an object when it sleeps, and reactivate and unparent it
        // when it wakes.
        _setToSleep = setToSleep ?? ((T obj) => { if (obj != null) obj.gameObject.SetActive(false); });
        _destroyFunc = destroyFunc ?? ((T obj) => { MonoBehaviour.Destroy(obj.gameObject); });
        _wakeUp = wakeUp ?? ((T obj) => { obj.gameObject.SetActive(true); obj.transform.SetParent(null); });

        // A template instance is created up front and put to sleep. It is never queued; SetToSleep
        // passes it to Reset.
        _reference = _createFunc.Invoke();
        _setToSleep.Invoke(_reference);
    }

    protected void Create()
    {
        var newObj = _createFunc.Invoke();

        if (newObj == null)
            throw new Exception($"Create Function for {typeof(T).Name} not working!");

        // The callback is registered once per instance, at creation, and stays in place across
        // later reuse cycles.
        newObj.OnObjDestroy.Register((o) => { SetToSleep(o); });
        _pool.Enqueue(newObj);
    }

    protected void SetToSleep(T poolable)
    {
        poolable.Reset(_reference);
        _setToSleep.Invoke(poolable);
        _pool.Enqueue(poolable);
    }

    public T GetObject()
    {
        // When the queue is empty, the pool grows by one instance.
        if (_pool.Count == 0)
            Create();

        T obj = _pool.Dequeue();
        _wakeUp(obj);
        return obj;
    }
}
