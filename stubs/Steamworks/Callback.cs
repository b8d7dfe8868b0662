// Stand-in for Steamworks.NET's Callback<T> and GameOverlayActivated_t (not served by NuGet; Steam is not available here): the host raises a callback with Callback<T>.HostRaise.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        /// <summary>1 while the Steam overlay is shown, 0 when it closes.</summary>
        public byte m_bActive;
    }

    public sealed class Callback<T> : System.IDisposable where T : struct
    {
        private static readonly List<Callback<T>> _registered = new List<Callback<T>>();
        private DispatchDelegate _func;

        public delegate void DispatchDelegate(T param);

        static Callback()
        {
            EngineLoop.Resetting += () => _registered.Clear();
        }

        public Callback(DispatchDelegate func, bool bGameServer = false)
        {
            Register(func);
        }

        /// <summary>How many callbacks of this type are registered now.</summary>
        public static int RegisteredCount => _registered.Count;

        public static Callback<T> Create(DispatchDelegate func) => new Callback<T>(func);

        public void Register(DispatchDelegate func)
        {
            _func = func;
            if (func != null && !_registered.Contains(this))
                _registered.Add(this);
        }

        public void Unregister() => _registered.Remove(this);

        public void Dispose() => Unregister();

        /// <summary>
        /// Host-side: Steam sends this callback now to every registered handler. Nothing is sent while
        /// SteamManager.Initialized is false, as the Steam client would not be there to send it. Returns the handlers reached.
        /// </summary>
        public static int HostRaise(T data)
        {
            if (!SteamManager.Initialized)
                return 0;
            int reached = 0;
            foreach (var cb in _registered.ToArray())
            {
                if (!_registered.Contains(cb) || cb._func == null)
                    continue;
                reached++;
                cb._func(data);
            }
            return reached;
        }
    }
}
