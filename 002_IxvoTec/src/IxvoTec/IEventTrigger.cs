namespace IxvoTec
{
    /// <summary>
    /// Side of an event that can fire it.
    /// </summary>
    public interface IEventTrigger
    {
        void Trigger();
    }

    public interface IEventTrigger<T>
    {
        void Trigger(T arg1);
    }
}
