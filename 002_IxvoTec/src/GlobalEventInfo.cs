using System;

/// <summary>
/// What a GlobalEvent hands its listeners: the event and the object that raised it.
/// </summary>
public class GlobalEventInfo
{
    public GlobalEventInfo(GlobalEvent globalEvent, object caller)
    {
        Event = globalEvent;
        Caller = caller;
    }

    public GlobalEvent Event { get; }

    public object Caller { get; }

    /// <summary>
    /// Gives the caller as T; a number sent as one numeric type is read as another (an int as a float).
    /// </summary>
    public bool TryGetCallerValue<T>(out T value)
    {
        if (Caller is T t)
        {
            value = t;
            return true;
        }
        if (Caller is IConvertible && !(Caller is string) && typeof(T).IsPrimitive && typeof(T) != typeof(bool) && typeof(T) != typeof(char))
        {
            value = (T)Convert.ChangeType(Caller, typeof(T));
            return true;
        }
        value = default;
        return false;
    }
}
