namespace IxvoTec
{
    /// <summary>
    /// A listener of an event slot; a dead listener is dropped instead of called.
    /// </summary>
    public interface IEventListener
    {
        void Call();
        bool IsDead();
    }

    public interface IEventListener<T>
    {
        void Call(T arg1);
        bool IsDead();
    }

    public interface IEventListener<T, J>
    {
        void Call(T arg1, J arg2);
        bool IsDead();
    }

    public interface IEventListener<T, J, K>
    {
        void Call(T arg1, J arg2, K arg3);
        bool IsDead();
    }

    public interface IEventListener<T, J, K, W>
    {
        void Call(T arg1, J arg2, K arg3, W arg4);
        bool IsDead();
    }
}
