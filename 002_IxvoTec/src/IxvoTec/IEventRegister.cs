namespace IxvoTec
{
    /// <summary>
    /// Side of an event that others can listen to; the owner keeps the side that triggers it.
    /// </summary>
    public interface IEventRegister
    {
        void Register(IEventListener listener);
    }

    public interface IEventRegister<T>
    {
        void Register(IEventListener<T> listener);
    }

    public interface IEventRegister<T, J>
    {
        void Register(IEventListener<T, J> listener);
    }

    public interface IEventRegister<T, J, K>
    {
        void Register(IEventListener<T, J, K> listener);
    }

    public interface IEventRegister<T, J, K, W>
    {
        void Register(IEventListener<T, J, K, W> listener);
    }
}
