/*
 * Helpers that wrap plain delegates into DelegateEventListener objects and register them on an
 * event register, optionally with a Func<bool> dead check handed to the listener. RegisterOnce
 * attaches a check built by OnceDeadCall instead of a caller-supplied one.
 */
using System;
using IxvoTec;

public static class IEventRegisterExtensions
{

    public static void Register(this IEventRegister me, Action callback, Func<bool> deadCall = null)
    {
        // The wrapped check reports dead when the register reference is null or the caller's
        // deadCall returns true; a null deadCall alone never reports dead.
        me.Register(new DelegateEventListener(callback, () => me == null || (deadCall != null && deadCall())));
    }

    public static void Register<T>(this IEventRegister<T> me, Action<T> callback, Func<bool> deadCall = null)
    {
        me.Register(new DelegateEventListener<T>(callback, () => me == null || (deadCall != null && deadCall())));
    }

    public static void Register<T, J>(this IEventRegister<T, J> me, Action<T, J> callback, Func<bool> deadCall = null)
    {
        me.Register(new DelegateEventListener<T, J>(callback, () => me == null || (deadCall != null && deadCall())));
    }

    /// <summary>
    /// With exactly two arguments, C# picks this overload over the one with an optional deadCall,
    /// so no dead check is attached.
    /// </summary>
    public static void Register<T, J>(this IEventRegister<T, J> me, Action<T, J> callback)
    {
        me.Register(new DelegateEventListener<T, J>(callback));
    }

    public static void Register<T, J, K>(this IEventRegister<T, J, K> me, Action<T, J, K> callback, Func<bool> deadCall = null)
    {
        me.Register(new DelegateEventListener<T, J, K>(callback, () => me == null || (deadCall != null && deadCall())));
    }

    public static void Register<T, J, K>(this IEventRegister<T, J, K> me, Action<T, J, K> callback)
    {
        me.Register(new DelegateEventListener<T, J, K>(callback));
    }

    /// <summary>
    /// The four-argument form takes no dead check at all.
    /// </summary>
    public static void Register<T, J, K, W>(this IEventRegister<T, J, K, W> me, Action<T, J, K, W> callback)
    {
        me.Register(new DelegateEventListener<T, J, K, W>(callback));
    }

    public static void RegisterOnce(this IEventRegister me, Action callback)
    {
        me.Register(new DelegateEventListener(callback, OnceDeadCall()));
    }

    public static void RegisterOnce<T>(this IEventRegister<T> me, Action<T> callback)
    {
        me.Register(new DelegateEventListener<T>(callback, OnceDeadCall()));
    }

    public static void RegisterOnce<T, J>(this IEventRegister<T, J> me, Action<T, J> callback)
    {
        me.Register(new DelegateEventListener<T, J>(callback, OnceDeadCall()));
    }

    public static void RegisterOnce<T, J, K>(this IEventRegister<T, J, K> me, Action<T, J, K> callback)
    {
        me.Register(new DelegateEventListener<T, J, K>(callback, OnceDeadCall()));
    }

    /// <summary>
    /// Each call gets its own flag: the first query returns false and every later query returns
    /// true, e.g. false, true, true.
    /// </summary>
    private static Func<bool> OnceDeadCall()
    {
        var executed = false;
        return () =>
        {
            var value = executed;
            executed = true;
            return value;
        };
    }
}
