// Replacement for Rewired (not served by NuGet): ReInput, the static entry point (players, controllers, mapping, Reset, connection events).
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Holds the global input state: one keyboard, one mouse, the connected joysticks, two fixed
    /// players and the system player. This state is built on the first access to players,
    /// controllers or mapping, and Reset rebuilds it. When the engine loop resets, all of this
    /// state and the connection event handlers are dropped. Unlike Rewired, whose players, actions
    /// and maps come from the data set up in its editor, there are always exactly two players here,
    /// and their defaults come from DefaultUserData.
    /// </summary>
    public static class ReInput
    {
        public const int SystemPlayerId = 9999999;

        private static bool _ready;
        private static int _nextJoystickId;
        internal static Keyboard _keyboard;
        internal static Mouse _mouse;
        internal static readonly List<Joystick> _joysticks = new List<Joystick>();
        internal static readonly List<Player> _players = new List<Player>();
        internal static Player _systemPlayer;
        internal static UserDataStore_PlayerPrefs _dataStore;
        private static readonly PlayerHelper _playerHelper = new PlayerHelper();
        private static readonly ControllerHelper _controllerHelper = new ControllerHelper();
        private static readonly MappingHelper _mappingHelper = new MappingHelper();

        static ReInput()
        {
            EngineLoop.Resetting += () =>
            {
                _ready = false;
                _nextJoystickId = 0;
                _keyboard = null;
                _mouse = null;
                _joysticks.Clear();
                _players.Clear();
                _systemPlayer = null;
                _dataStore = null;
                ControllerConnectedEvent = null;
                ControllerDisconnectedEvent = null;
            };
        }

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>
        /// Reading players builds the state first, so this is true from the first call on. In
        /// Rewired, isReady stays false until its input manager has initialized.
        /// </summary>
        public static bool isReady => players != null;
        public static PlayerHelper players => Ready(_playerHelper);
        public static ControllerHelper controllers => Ready(_controllerHelper);
        public static MappingHelper mapping => Ready(_mappingHelper);

        /// <summary>Rebuilds the players with their default maps, assigns the connected joysticks again and loads the saved data.</summary>
        public static void Reset()
        {
            InputMapper.StopAll();
            _ready = false;
            EnsureReady();
        }

        private static T Ready<T>(T helper)
        {
            EnsureReady();
            return helper;
        }

        internal static void EnsureReady()
        {
            if (_ready)
                return;
            _ready = true;
            _keyboard = _keyboard ?? new Keyboard();
            _mouse = _mouse ?? new Mouse();
            _keyboard.enabled = _mouse.enabled = true;
            _players.Clear();
            _players.Add(new Player(0, "P1"));
            _players.Add(new Player(1, "P2"));
            _systemPlayer = new Player(SystemPlayerId, "SYSTEM");
            foreach (var p in players.AllPlayers)
                p.controllers.AddController(_keyboard, false);
            _players[0].controllers.AddController(_mouse, false);
            foreach (var j in _joysticks)
            {
                j.enabled = true;
                AutoAssign(j);
            }
            if (_dataStore != null)
                _dataStore.Load();
        }

        internal static void RegisterDataStore(UserDataStore_PlayerPrefs store)
        {
            _dataStore = store;
            if (_ready)
                store.Load();
            else
                EnsureReady();
        }

        internal static void UnregisterDataStore(UserDataStore_PlayerPrefs store)
        {
            if (_dataStore == store)
                _dataStore = null;
        }

        internal static Joystick Connect(string name, bool gamepadTemplate, int playerId)
        {
            EnsureReady();
            var joystick = new Joystick(_nextJoystickId++, name, gamepadTemplate);
            _joysticks.Add(joystick);
            var player = playerId == HostDevice.AutoAssign ? AutoAssign(joystick) : players.GetPlayer(playerId);
            player?.controllers.AddController(joystick, true);
            if (player != null && _dataStore != null)
                _dataStore.LoadMaps(player, joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
            return joystick;
        }

        internal static void Disconnect(Joystick joystick)
        {
            if (!_joysticks.Remove(joystick))
                return;
            foreach (var p in players.AllPlayers)
                p.controllers.RemoveController(joystick);
            joystick.isConnected = false;
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
        }

        // One joystick per player: the first player (system player excluded) without one gets it.
        private static Player AutoAssign(Joystick joystick)
        {
            var player = _players.FirstOrDefault(p => p.controllers.joystickCount == 0);
            player?.controllers.AddController(joystick, true);
            return player;
        }

        public sealed class PlayerHelper
        {
            public int allPlayerCount => AllPlayers.Count;
            public IList<Player> Players => _players.AsReadOnly();
            public Player SystemPlayer => _systemPlayer;

            /// <summary>The players and, last, the system player.</summary>
            public IList<Player> AllPlayers => _players.Concat(new[] { _systemPlayer }).ToList().AsReadOnly();

            public Player GetPlayer(int playerId) => AllPlayers.FirstOrDefault(p => p.id == playerId);
            public Player GetPlayer(string name) => AllPlayers.FirstOrDefault(p => p.name == name);
        }

        public sealed class ControllerHelper
        {
            public Keyboard Keyboard => _keyboard;
            public Mouse Mouse => _mouse;
            public IList<Joystick> Joysticks => _joysticks.AsReadOnly();
            public int joystickCount => _joysticks.Count;
            public IEnumerable<Controller> Controllers => new Controller[] { _keyboard, _mouse }.Concat(_joysticks).ToList();

            /// <summary>The keyboard and the mouse are found whatever id is asked (there is one of each).</summary>
            public Controller GetController(ControllerType controllerType, int controllerId)
                => Controllers.FirstOrDefault(c => c.type == controllerType && (c.type != ControllerType.Joystick || c.id == controllerId));
        }

        public sealed class MappingHelper
        {
            public IList<InputAction> Actions => DefaultUserData.Actions;
            public IList<InputMapCategory> MapCategories => DefaultUserData.MapCategories;
            public IList<InputLayout> MapLayouts(ControllerType controllerType) => DefaultUserData.Layouts;
            public IList<InputBehavior> GetInputBehaviors(int playerId) => players.GetPlayer(playerId)?._behaviors.AsReadOnly();
            public InputAction GetAction(int actionId) => Actions.FirstOrDefault(a => a.id == actionId);
            public InputAction GetAction(string actionName) => Actions.FirstOrDefault(a => a.name == actionName);
            public InputMapCategory GetMapCategory(string name) => MapCategories.FirstOrDefault(c => c.name == name);
            public InputLayout GetLayout(ControllerType controllerType, string name) => MapLayouts(controllerType).FirstOrDefault(l => l.name == name);
        }
    }

    public sealed class InputAction
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public int categoryId { get; internal set; }
        public bool userAssignable { get; internal set; }
        public string descriptiveName { get; internal set; }
        public string positiveDescriptiveName { get; internal set; }
        public string negativeDescriptiveName { get; internal set; }
        public override string ToString() => name;
    }

    public sealed class InputMapCategory
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public bool userAssignable { get; internal set; }
    }

    public sealed class InputLayout
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>A player's input settings; saved by the data store.</summary>
    public sealed class InputBehavior
    {
        public int id { get; internal set; }
        public string name { get; internal set; }

        /// <summary>How far an axis must move for its action to read as a pressed button.</summary>
        public float buttonDeadZone { get; set; } = 0.5f;
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public Controller controller { get; }
        public string name => controller.name;
        public int controllerId => controller.id;
        public ControllerType controllerType => controller.type;
    }
}
