// Stand-in for Steamworks.NET's SteamInput (not served by NuGet; Steam is not available here): the host plugs in controllers; Init and RunFrame calls are counted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class Constants
    {
        public const int STEAM_INPUT_MAX_COUNT = 16;
    }

    public enum ESteamInputType
    {
        k_ESteamInputType_Unknown = 0,
        k_ESteamInputType_SteamController = 1,
        k_ESteamInputType_XBox360Controller = 2,
        k_ESteamInputType_XBoxOneController = 3,
        k_ESteamInputType_GenericGamepad = 4,
        k_ESteamInputType_PS4Controller = 5,
        k_ESteamInputType_AndroidController = 7,
        k_ESteamInputType_PS3Controller = 12
    }

    public struct InputHandle_t : IEquatable<InputHandle_t>
    {
        public ulong m_InputHandle;

        public InputHandle_t(ulong value)
        {
            m_InputHandle = value;
        }

        public bool Equals(InputHandle_t other) => m_InputHandle == other.m_InputHandle;

        public override bool Equals(object other) => other is InputHandle_t h && Equals(h);

        public override int GetHashCode() => m_InputHandle.GetHashCode();

        public override string ToString() => m_InputHandle.ToString();

        public static bool operator ==(InputHandle_t a, InputHandle_t b) => a.m_InputHandle == b.m_InputHandle;

        public static bool operator !=(InputHandle_t a, InputHandle_t b) => a.m_InputHandle != b.m_InputHandle;

        public static explicit operator InputHandle_t(ulong value) => new InputHandle_t(value);

        public static explicit operator ulong(InputHandle_t handle) => handle.m_InputHandle;
    }

    public static class SteamInput
    {
        private static readonly List<KeyValuePair<InputHandle_t, ESteamInputType>> _connected = new List<KeyValuePair<InputHandle_t, ESteamInputType>>();
        private static ulong _nextHandle;

        static SteamInput()
        {
            EngineLoop.Resetting += () =>
            {
                _connected.Clear();
                _nextHandle = 0;
                InitCount = 0;
                RunFrameCount = 0;
            };
        }

        /// <summary>How many times the game called Init.</summary>
        public static int InitCount { get; private set; }

        /// <summary>How many times the game called RunFrame.</summary>
        public static int RunFrameCount { get; private set; }

        /// <summary>The controllers the host plugged in, in Steam's slot order.</summary>
        public static IReadOnlyList<KeyValuePair<InputHandle_t, ESteamInputType>> Connected => _connected;

        /// <summary>Host-side: plugs in a controller of the given type; it takes the next free slot.</summary>
        public static InputHandle_t HostConnectController(ESteamInputType type)
        {
            var handle = new InputHandle_t(++_nextHandle);
            _connected.Add(new KeyValuePair<InputHandle_t, ESteamInputType>(handle, type));
            return handle;
        }

        /// <summary>Host-side: unplugs a controller; the ones after it move up a slot.</summary>
        public static void HostDisconnectController(InputHandle_t handle)
        {
            _connected.RemoveAll(c => c.Key == handle);
        }

        public static bool Init()
        {
            SteamApiGuard.RequireInitialized();
            InitCount++;
            return true;
        }

        public static void RunFrame()
        {
            SteamApiGuard.RequireInitialized();
            RunFrameCount++;
        }

        /// <summary>Writes the connected handles into the array (unused entries are left alone) and returns their count.</summary>
        public static int GetConnectedControllers(InputHandle_t[] handlesOut)
        {
            SteamApiGuard.RequireInitialized();
            if (handlesOut == null)
                throw new ArgumentNullException(nameof(handlesOut));
            int count = Math.Min(_connected.Count, Math.Min(handlesOut.Length, Constants.STEAM_INPUT_MAX_COUNT));
            for (int i = 0; i < count; i++)
                handlesOut[i] = _connected[i].Key;
            return count;
        }

        /// <summary>The type of a connected controller; Unknown for an empty or stale handle.</summary>
        public static ESteamInputType GetInputTypeForHandle(InputHandle_t inputHandle)
        {
            SteamApiGuard.RequireInitialized();
            foreach (var c in _connected)
            {
                if (c.Key == inputHandle)
                    return c.Value;
            }
            return ESteamInputType.k_ESteamInputType_Unknown;
        }
    }
}
