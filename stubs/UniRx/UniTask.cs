// Stand-in for UniTask's UniRx.Async (not served by NuGet): the non-generic UniTask, an awaitable over System.Threading.Tasks.Task.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UniRx.Async
{
    [AsyncMethodBuilder(typeof(UniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        public UniTask(Task task)
        {
            _task = task;
        }

        public static UniTask CompletedTask => new UniTask(Task.CompletedTask);

        /// <summary>
        /// Awaiting uses the wrapped Task's TaskAwaiter, whereas UniTask has its own awaiter type;
        /// a default UniTask holds no task and awaits as already completed.
        /// </summary>
        public TaskAwaiter GetAwaiter() => AsTask().GetAwaiter();

        public Task AsTask() => _task ?? Task.CompletedTask;
    }

    public struct UniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder _builder;

        public static UniTaskMethodBuilder Create() => new UniTaskMethodBuilder { _builder = AsyncTaskMethodBuilder.Create() };

        public UniTask Task => new UniTask(_builder.Task);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => _builder.Start(ref stateMachine);

        public void SetStateMachine(IAsyncStateMachine stateMachine) => _builder.SetStateMachine(stateMachine);

        public void SetResult() => _builder.SetResult();

        public void SetException(Exception exception) => _builder.SetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitOnCompleted(ref awaiter, ref stateMachine);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => _builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
