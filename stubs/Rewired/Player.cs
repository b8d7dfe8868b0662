// Replacement for Rewired (not served by NuGet): Player, whose actions read through the enabled maps of its controllers.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Reads each action from two sources: values pressed straight onto the action, and the enabled
    /// element maps of the player's enabled, connected controllers. The strongest value wins for
    /// each frame. Button queries compare this frame with the previous one. GetAxisRaw here returns
    /// exactly what GetAxis does, while in Rewired the raw value skips the sensitivity and
    /// smoothing that GetAxis applies.
    /// </summary>
    public class Player
    {
        private static readonly HashSet<string> _warnedActions = new HashSet<string>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<ControllerMap> _maps = new List<ControllerMap>();
        /// <summary>
        /// Every player gets only this one behavior, and Pressed uses its button dead zone for
        /// every action. In Rewired, each action can point to its own input behavior.
        /// </summary>
        internal readonly List<InputBehavior> _behaviors = new List<InputBehavior> { new InputBehavior { id = 0, name = "Default" } };
        internal readonly Dictionary<int, ElementHistory> _pressedActions = new Dictionary<int, ElementHistory>();

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        public bool GetButton(string actionName) => Pressed(ActionId(actionName), 0, 1);
        public bool GetButton(int actionId) => Pressed(actionId, 0, 1);
        public bool GetButtonDown(string actionName) => Down(ActionId(actionName), 1);
        public bool GetButtonDown(int actionId) => Down(actionId, 1);
        public bool GetButtonUp(string actionName) => Down(ActionId(actionName), -1);
        public bool GetButtonUp(int actionId) => Down(actionId, -1);
        public bool GetNegativeButton(string actionName) => Pressed(ActionId(actionName), 0, -1);
        public bool GetNegativeButton(int actionId) => Pressed(actionId, 0, -1);
        public bool GetNegativeButtonDown(string actionName) => Down(ActionId(actionName), 1, -1);
        public bool GetNegativeButtonDown(int actionId) => Down(actionId, 1, -1);
        public bool GetNegativeButtonUp(string actionName) => Down(ActionId(actionName), -1, -1);
        public bool GetNegativeButtonUp(int actionId) => Down(actionId, -1, -1);

        /// <summary>The action's value this frame; digital sources give -1, 0 or 1 (no smoothing is simulated).</summary>
        public float GetAxis(string actionName) => ValueAt(ActionId(actionName), Time.frameCount);
        public float GetAxis(int actionId) => ValueAt(actionId, Time.frameCount);
        public float GetAxisRaw(string actionName) => GetAxis(actionName);
        public float GetAxisRaw(int actionId) => GetAxis(actionId);

        public bool GetAnyButton() => ReInput.mapping.Actions.Any(a => Pressed(a.id, 0, 1));
        public bool GetAnyButtonDown() => ReInput.mapping.Actions.Any(a => Down(a.id, 1));
        public bool GetAnyNegativeButtonDown() => ReInput.mapping.Actions.Any(a => Down(a.id, 1, -1));

        /// <summary>Sets a motor of every joystick of the player; a duration of 0 or less lasts until changed.</summary>
        public void SetVibration(int motorIndex, float motorLevel) => SetVibration(motorIndex, motorLevel, 0f);

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (var j in controllers.Joysticks)
                j.SetVibration(motorIndex, motorLevel, duration);
        }

        public override string ToString() => name;

        private int ActionId(string actionName)
        {
            var action = ReInput.mapping.GetAction(actionName);
            if (action != null)
                return action.id;
            if (_warnedActions.Add(actionName))
                Debug.LogWarning("Rewired: there is no action named \"" + actionName + "\".");
            return -1;
        }

        private bool Pressed(int actionId, int frameOffset, int sign)
        {
            float v = ValueAt(actionId, Time.frameCount + frameOffset) * sign;
            return v > 0f && v >= _behaviors[0].buttonDeadZone;
        }

        // change 1: pressed now and not in the previous frame; change -1: the reverse.
        private bool Down(int actionId, int change, int sign = 1)
        {
            bool now = Pressed(actionId, 0, sign), before = Pressed(actionId, -1, sign);
            return change > 0 ? now && !before : before && !now;
        }

        // The strongest source wins, as when a stick and a d-pad drive the same action.
        internal float ValueAt(int actionId, int frame)
        {
            if (actionId < 0)
                return 0f;
            float best = _pressedActions.TryGetValue(actionId, out var pressed) ? pressed.At(frame) : 0f;
            foreach (var map in _maps)
            {
                if (!map.enabled || !map.controller.enabled || !map.controller.isConnected)
                    continue;
                foreach (var element in map._elementMaps)
                {
                    if (element.actionId != actionId || !element.enabled)
                        continue;
                    float v = element.ValueAt(frame);
                    if (Math.Abs(v) > Math.Abs(best))
                        best = v;
                }
            }
            return Mathf.Clamp(best, -1f, 1f);
        }

        internal void PressAction(int actionId, float value)
        {
            if (!_pressedActions.TryGetValue(actionId, out var history))
                _pressedActions[actionId] = history = new ElementHistory();
            history.Set(value);
        }

        public sealed class ControllerHelper
        {
            private readonly Player _player;

            internal ControllerHelper(Player player)
            {
                _player = player;
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }
            public IEnumerable<Controller> Controllers => _player._controllers.ToList();
            public IList<Joystick> Joysticks => _player._controllers.OfType<Joystick>().ToList().AsReadOnly();
            public int joystickCount => _player._controllers.Count(c => c is Joystick);

            public bool hasKeyboard
            {
                get => _player._controllers.Contains(ReInput._keyboard);
                set => SetAssigned(ReInput._keyboard, value);
            }

            public bool hasMouse
            {
                get => _player._controllers.Contains(ReInput._mouse);
                set => SetAssigned(ReInput._mouse, value);
            }

            public Keyboard Keyboard => hasKeyboard ? ReInput._keyboard : null;
            public Mouse Mouse => hasMouse ? ReInput._mouse : null;

            /// <summary>The keyboard and the mouse are found whatever id is asked.</summary>
            public Controller GetController(ControllerType controllerType, int controllerId)
                => _player._controllers.FirstOrDefault(c => c.type == controllerType && (c.type != ControllerType.Joystick || c.id == controllerId));

            public bool ContainsController(Controller controller) => _player._controllers.Contains(controller);

            /// <summary>Assigns the controller and gives the player its default maps for it.</summary>
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null || ContainsController(controller))
                    return;
                if (removeFromOtherPlayers)
                {
                    foreach (var p in ReInput.players.AllPlayers.Where(p => p != _player))
                        p.controllers.RemoveController(controller);
                }
                _player._controllers.Add(controller);
                maps.LoadDefaultMaps(controller);
            }

            public bool RemoveController(Controller controller)
            {
                _player._maps.RemoveAll(m => m.controller == controller);
                return _player._controllers.Remove(controller);
            }

            private void SetAssigned(Controller controller, bool assigned)
            {
                if (assigned)
                    AddController(controller, false);
                else
                    RemoveController(controller);
            }
        }

        public sealed class MapHelper
        {
            private readonly Player _player;

            internal MapHelper(Player player)
            {
                _player = player;
            }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
            {
                var category = ReInput.mapping.GetMapCategory(categoryName);
                var layout = ReInput.mapping.GetLayout(controllerType, layoutName);
                return category == null || layout == null ? null : GetMap(controllerType, controllerId, category.id, layout.id);
            }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
                => GetMaps(controllerType, controllerId).FirstOrDefault(m => m.categoryId == categoryId && m.layoutId == layoutId);

            public IEnumerable<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
            {
                var controller = _player.controllers.GetController(controllerType, controllerId);
                return _player._maps.Where(m => m.controller == controller).ToList();
            }

            public IEnumerable<ControllerMap> GetAllMaps() => _player._maps.ToList();

            /// <summary>Puts back the default maps of every assigned controller of this type.</summary>
            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (var c in _player._controllers.Where(c => c.type == controllerType).ToList())
                    LoadDefaultMaps(c);
            }

            internal void LoadDefaultMaps(Controller controller)
            {
                _player._maps.RemoveAll(m => m.controller == controller);
                _player._maps.AddRange(DefaultUserData.CreateMaps(_player, controller));
            }
        }
    }

    /// <summary>
    /// The timed values of one element (or one directly pressed action). A change made between frames N and N+1,
    /// or during frame N, shows from frame N+1; a press and release before the same frame still shows for one frame.
    /// </summary>
    internal sealed class ElementHistory
    {
        private readonly List<KeyValuePair<int, float>> _changes = new List<KeyValuePair<int, float>>();

        public float Current => _changes.Count == 0 ? 0f : _changes[_changes.Count - 1].Value;

        public float At(int frame)
        {
            for (int i = _changes.Count - 1; i >= 0; i--)
            {
                if (_changes[i].Key <= frame)
                    return _changes[i].Value;
            }
            return 0f;
        }

        public void Set(float value)
        {
            int frame = Time.frameCount + 1;
            if (_changes.Count > 0)
            {
                var last = _changes[_changes.Count - 1];
                if (last.Value == value)
                    return;
                if (last.Key >= frame)
                {
                    if (last.Value != 0f && value == 0f)
                    {
                        frame = last.Key + 1;
                    }
                    else
                    {
                        _changes.RemoveAt(_changes.Count - 1);
                        if (Current == value)
                            return;
                    }
                }
            }
            _changes.Add(new KeyValuePair<int, float>(frame, value));
            while (_changes.Count > 2 && _changes[1].Key <= Time.frameCount - 1)
                _changes.RemoveAt(0);
        }
    }
}
