// Stand-in for Unity's coroutine scheduler and yield instructions (Unity is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _root;
        internal string _methodName;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitFor;
        internal float _resumeAt;
        internal int _yieldFrame;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0f)
                    _waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _waitUntil)
                    return true;
                _waitUntil = -1f;
                return false;
            }
        }

        public override void Reset() => _waitUntil = -1f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone
        {
            get => _isDone;
            internal set
            {
                if (_isDone == value)
                    return;
                _isDone = value;
                if (value)
                    completed?.Invoke(this);
            }
        }

        /// <summary>
        /// progress is only ever 0 or 1 here, switching when isDone is set, unlike Unity, which
        /// reports partial progress while an operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        /// <summary>
        /// A handler added after isDone is already true is never called here, whereas Unity calls a
        /// handler registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static void Clear() => _running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _root = routine, _methodName = methodName };
            co._stack.Push(routine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in _running.Where(c => c._owner == (object)owner && match(c)).ToList())
                Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner) => Stop(owner, c => true);

        private static void Finish(Coroutine co)
        {
            co._done = true;
            _running.Remove(co);
        }

        // Runs the coroutine until its next yield; a yielded IEnumerator runs nested, as Unity does.
        private static void Advance(Coroutine co)
        {
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Debug.LogException(e);
                    return;
                }
                if (co._done)
                    return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._waitFor = yielded;
                co._yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                    co._resumeAt = Time.time + wait._seconds;
                return;
            }
        }

        internal enum Phase
        {
            Update,
            FixedUpdate,
            EndOfFrame
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in _running.ToList())
            {
                if (co._done || !ShouldResume(co, phase))
                    continue;
                if (Object.IsNull(co._owner) || !co._owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                Advance(co);
            }
        }

        private static bool ShouldResume(Coroutine co, Phase phase)
        {
            switch (co._waitFor)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
                case WaitForSeconds _:
                    return phase == Phase.Update && Time.time >= co._resumeAt && Time.frameCount > co._yieldFrame;
                case Coroutine child:
                    return phase == Phase.Update && child._done;
                case AsyncOperation op:
                    return phase == Phase.Update && op.isDone;
                default:
                    return phase == Phase.Update && Time.frameCount > co._yieldFrame;
            }
        }
    }

    internal static class Invoker
    {
        private class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public float Repeat;
        }

        private static readonly List<Entry> _entries = new List<Entry>();

        internal static void Clear() => _entries.Clear();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
            => _entries.Add(new Entry { Owner = owner, Method = method, At = Time.time + delay, Repeat = repeat });

        internal static void Cancel(MonoBehaviour owner, string method)
            => _entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => _entries.Any(e => e.Owner == (object)owner && (method == null || e.Method == method));

        internal static void Run()
        {
            foreach (var e in _entries.Where(x => x.At <= Time.time).ToList())
            {
                if (!_entries.Contains(e))
                    continue;
                if (Object.IsNull(e.Owner))
                {
                    _entries.Remove(e);
                    continue;
                }
                if (e.Repeat > 0f)
                    e.At += e.Repeat;
                else
                    _entries.Remove(e);
                if (e.Owner.gameObject.activeInHierarchy)
                    Messages.Invoke(e.Owner, e.Method, null);
            }
        }
    }
}
