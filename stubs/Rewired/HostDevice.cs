// Replacement for Rewired (not served by NuGet): HostDevice, the host's input hardware for the replacement (not a Rewired API).
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Lets a test or the example attach joysticks and press elements. A change made between frames N and N+1 reads
    /// from frame N+1 (GetButtonDown only in N+1, GetButton until released); a press and release before one frame
    /// still reads as pressed for that frame. Keyboard keys and mouse buttons are also pressed on UnityEngine.Input.
    /// </summary>
    public static class HostDevice
    {
        /// <summary>ConnectJoystick's default: the first player without a joystick gets it (none if all have one).</summary>
        public const int AutoAssign = int.MinValue;

        /// <summary>The element ids of every joystick (a generic pad; see Rewired.Data.Mapping.HardwareJoystickMap.Gamepad).</summary>
        public enum Pad
        {
            LeftStickX = 0,
            LeftStickY = 1,
            RightStickX = 2,
            RightStickY = 3,
            LeftTrigger = 4,
            RightTrigger = 5,
            A = 6,
            B = 7,
            X = 8,
            Y = 9,
            LeftShoulder = 10,
            RightShoulder = 11,
            Back = 12,
            Start = 13,
            LeftStickButton = 14,
            RightStickButton = 15,
            DPadUp = 16,
            DPadRight = 17,
            DPadDown = 18,
            DPadLeft = 19,
            Guide = 20
        }

        /// <summary>Plugs in a pad, assigns it (to playerId, or see AutoAssign; a missing id leaves it unassigned) and raises ControllerConnectedEvent.</summary>
        public static Joystick ConnectJoystick(string name = "Xbox One Controller", int playerId = AutoAssign, bool gamepadTemplate = true)
            => ReInput.Connect(name, gamepadTemplate, playerId);

        /// <summary>Unplugs it: it leaves its players and ControllerDisconnectedEvent is raised.</summary>
        public static void DisconnectJoystick(Joystick joystick) => ReInput.Disconnect(joystick);

        public static void PressKey(KeyCode key) => Press(ReInput.controllers.Keyboard, (int)key);
        public static void ReleaseKey(KeyCode key) => Release(ReInput.controllers.Keyboard, (int)key);
        public static void Press(Joystick joystick, Pad element) => Press(joystick, (int)element);
        public static void Release(Joystick joystick, Pad element) => Release(joystick, (int)element);
        public static void SetAxis(Joystick joystick, Pad element, float value) => SetAxis(joystick, (int)element, value);

        /// <summary>Presses a button (or pushes an axis fully positive) of the controller.</summary>
        public static void Press(Controller controller, int elementIdentifierId) => SetAxis(controller, elementIdentifierId, 1f);

        public static void Release(Controller controller, int elementIdentifierId) => SetAxis(controller, elementIdentifierId, 0f);

        /// <summary>Sets an element's value: -1..1 for an axis, non-zero is pressed for a button.</summary>
        public static void SetAxis(Controller controller, int elementIdentifierId, float value)
        {
            var element = controller.GetElementIdentifierById(elementIdentifierId);
            if (element == null)
                Debug.LogError("HostDevice: " + controller.name + " has no element " + elementIdentifierId + ".");
            else
                controller.SetValue(element, value);
        }

        /// <summary>Drives an action of a player directly, whatever its maps say (value -1..1; 1 presses a button action).</summary>
        public static void PressAction(Player player, string actionName, float value = 1f)
        {
            var action = ReInput.mapping.GetAction(actionName);
            if (action == null)
                Debug.LogError("HostDevice: there is no action named \"" + actionName + "\".");
            else
                player.PressAction(action.id, value);
        }

        public static void ReleaseAction(Player player, string actionName) => PressAction(player, actionName, 0f);

        /// <summary>Releases every element of every controller and every directly pressed action.</summary>
        public static void ReleaseAll()
        {
            foreach (var c in ReInput.controllers.Controllers)
                c.ReleaseAll();
            foreach (var p in ReInput.players.AllPlayers)
            {
                foreach (var h in p._pressedActions.Values)
                    h.Set(0f);
            }
        }
    }
}
