/*
 * Adapts plain delegates of zero to four arguments to the IEventListener interfaces, pairing each
 * callback with a predicate that reports whether the listener is dead. Each class stores both
 * delegates at construction. Call forwards its arguments to the callback, and IsDead runs the
 * predicate afresh each time. The callback-only constructors supply a predicate returning false,
 * so those listeners never report dead.
 */
using System;

namespace IxvoTec
{
    public class DelegateEventListener : IEventListener
    {
        System.Action m_calback;
        /// <summary>
        /// Run on every check rather than cached, so the listener's liveness can change after
        /// construction.
        /// </summary>
        System.Func<bool> m_deadCall;

        public DelegateEventListener(System.Action callback, Func<bool> deadCall)
        {
            m_calback = callback;
            m_deadCall = deadCall;
        }
        public DelegateEventListener(System.Action callback) : this(callback, () => { return false; })
        {
        }
        public void Call()
        {
            // When the predicate returns true the callback is skipped entirely; only this
            // parameterless variant checks it inside Call.
            if (m_deadCall())
            {
            }
            else
            {
                m_calback();
            }
        }
        public bool IsDead()
        {
            return m_deadCall();
        }
    }


    public class DelegateEventListener<T> : IEventListener<T>
    {
        System.Action<T> m_calback;
        System.Func<bool> m_deadCall;

        public DelegateEventListener(System.Action<T> callback, Func<bool> deadCall)
        {
            m_calback = callback;
            m_deadCall = deadCall;
        }
        public DelegateEventListener(System.Action<T> callback) : this(callback, () => { return false; })
        {
        }


        /// <summary>
        /// Invokes the callback without consulting the dead predicate, so any dead check is left to
        /// the caller through IsDead.
        /// </summary>
        public void Call(T arg1)
        {
            m_calback(arg1);
        }
        public bool IsDead()
        {
            return m_deadCall();
        }
    }

    public class DelegateEventListener<T, J> : IEventListener<T, J>
    {
        System.Action<T, J> m_calback;
        System.Func<bool> m_deadCall;

        public DelegateEventListener(System.Action<T, J> callback, Func<bool> deadCall)
        {
            m_calback = callback;
            m_deadCall = deadCall;
        }
        public DelegateEventListener(System.Action<T, J> callback) : this(callback, () => { return false; })
        {
        }
        /// <summary>
        /// Forwards both arguments in order, with no dead check.
        /// </summary>
        public void Call(T arg1, J arg2)
        {
            m_calback(arg1, arg2);
        }
        public bool IsDead()
        {
            return m_deadCall();
        }
    }
    public class DelegateEventListener<T, J, K> : IEventListener<T, J, K>
    {
        System.Action<T, J, K> m_calback;
        System.Func<bool> m_deadCall;

        public DelegateEventListener(System.Action<T, J, K> callback, Func<bool> deadCall)
        {
            m_calback = callback;
            m_deadCall = deadCall;
        }
        public DelegateEventListener(System.Action<T, J, K> callback) : this(callback, () => { return false; })
        {
        }
        public void Call(T arg1, J arg2, K arg3)
        {
            m_calback(arg1, arg2, arg3);
        }
        public bool IsDead()
        {
            return m_deadCall();
        }
    }

    public class DelegateEventListener<T, J, K, W> : IEventListener<T, J, K, W>
    {
        System.Action<T, J, K, W> m_calback;
        System.Func<bool> m_deadCall;

        /// <summary>
        /// Both delegates are stored as given; a null one throws NullReferenceException only when
        /// Call or IsDead invokes it.
        /// </summary>
        public DelegateEventListener(System.Action<T, J, K, W> callback, Func<bool> deadCall)
        {
            m_calback = callback;
            m_deadCall = deadCall;
        }
        public DelegateEventListener(System.Action<T, J, K, W> callback) : this(callback, () => { return false; })
        {
        }
        /// <summary>
        /// Forwards all four arguments in order, with no dead check.
        /// </summary>
        public void Call(T arg1, J arg2, K arg3, W arg4)
        {
            m_calback(arg1, arg2, arg3, arg4);
        }
        public bool IsDead()
        {
            return m_deadCall();
        }
    }
}
