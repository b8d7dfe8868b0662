using System.Collections.Generic;

namespace IxvoTec
{
    /// <summary>
    /// Code event: listeners run in the order they registered. A listener found dead is dropped
    /// without being called; one registered while the slot fires waits for the next trigger.
    /// </summary>
    public class EventSlot : IEventRegister, IEventTrigger
    {
        private readonly List<IEventListener> _listeners = new List<IEventListener>();

        public void Register(IEventListener listener)
        {
            // Nothing stops duplicates: a listener registered twice is called twice per trigger.
            _listeners.Add(listener);
        }

        public void Trigger()
        {
            // Dead listeners are pruned only when the slot fires. Iterating a copy lets a listener
            // register or die during the trigger without breaking the loop.
            foreach (var listener in _listeners.ToArray())
            {
                if (listener.IsDead())
                    _listeners.Remove(listener);
                else
                    listener.Call();
            }
        }
    }

    /// <summary>
    /// Same rules as EventSlot: calls go in registration order, and dead listeners are dropped at
    /// trigger time.
    /// </summary>
    public class EventSlot<T> : IEventRegister<T>, IEventTrigger<T>
    {
        private readonly List<IEventListener<T>> _listeners = new List<IEventListener<T>>();

        public void Register(IEventListener<T> listener)
        {
            _listeners.Add(listener);
        }

        public void Trigger(T arg1)
        {
            foreach (var listener in _listeners.ToArray())
            {
                if (listener.IsDead())
                    _listeners.Remove(listener);
                else
                    listener.Call(arg1);
            }
        }
    }

    /// <summary>
    /// Same rules as EventSlot, with two arguments passed to every listener.
    /// </summary>
    public class EventSlot<T, J> : IEventRegister<T, J>
    {
        private readonly List<IEventListener<T, J>> _listeners = new List<IEventListener<T, J>>();

        public void Register(IEventListener<T, J> listener)
        {
            _listeners.Add(listener);
        }

        public void Trigger(T arg1, J arg2)
        {
            foreach (var listener in _listeners.ToArray())
            {
                if (listener.IsDead())
                    _listeners.Remove(listener);
                else
                    listener.Call(arg1, arg2);
            }
        }
    }

    /// <summary>
    /// Same rules as EventSlot, with three arguments passed to every listener.
    /// </summary>
    public class EventSlot<T, J, K> : IEventRegister<T, J, K>
    {
        private readonly List<IEventListener<T, J, K>> _listeners = new List<IEventListener<T, J, K>>();

        public void Register(IEventListener<T, J, K> listener)
        {
            _listeners.Add(listener);
        }

        public void Trigger(T arg1, J arg2, K arg3)
        {
            foreach (var listener in _listeners.ToArray())
            {
                if (listener.IsDead())
                    _listeners.Remove(listener);
                else
                    listener.Call(arg1, arg2, arg3);
            }
        }
    }
}
