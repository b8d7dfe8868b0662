// Replacement for Rewired (not served by NuGet): the project's input data (actions, map categories, layouts, default maps) that Rewired keeps in its editor asset.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired.Data
{
    /// <summary>
    /// The action table (the names the game asks for, plus the hero's and the UI module's) and the default maps:
    /// P1 (and the system player) on WASD keys in category "Default", P2 on the arrows and keypad in category "P2Map",
    /// every joystick on a generic pad in category "Default".
    /// </summary>
    internal static class DefaultUserData
    {
        public const int DefaultCategoryId = 0;
        public const int P2CategoryId = 1;

        public static readonly IList<InputAction> Actions = new[]
        {
            Axis(0, "MoveHorizontal", 0, "Move Horizontal", "MoveRight", "MoveLeft"),
            Axis(1, "MoveVertical", 0, "Move Vertical", "MoveUp", "MoveDown"),
            Button(2, "Attack", 0),
            Button(3, "Dash", 0),
            Button(4, "Buddy", 0),
            Button(5, "PowerUp", 0),
            Button(6, "Skip", 0),
            Button(7, "Join", 1),
            Button(8, "Pause", 1),
            Button(9, "Cancel", 1),
            Button(10, "MenuConfirm", 1),
            Button(11, "MenuCancel", 1),
            Button(12, "MenuChangeCharacter", 1),
            Axis(13, "UIHorizontal", 2, "UI Horizontal", "UIRight", "UILeft"),
            Axis(14, "UIVertical", 2, "UI Vertical", "UIUp", "UIDown"),
            Button(15, "UISubmit", 2),
            Button(16, "UICancel", 2)
        }.ToList().AsReadOnly();

        public static readonly IList<InputMapCategory> MapCategories = new[]
        {
            new InputMapCategory { id = DefaultCategoryId, name = "Default", userAssignable = true },
            new InputMapCategory { id = P2CategoryId, name = "P2Map", userAssignable = true }
        }.ToList().AsReadOnly();

        public static readonly IList<InputLayout> Layouts = new[] { new InputLayout { id = 0, name = "Default" } }.ToList().AsReadOnly();

        // (action, positive key, negative key) for axis actions; (action, key, None) for buttons.
        private static readonly (string action, KeyCode pos, KeyCode neg)[] P1Keys =
        {
            ("MoveHorizontal", KeyCode.D, KeyCode.A), ("MoveVertical", KeyCode.W, KeyCode.S),
            ("Attack", KeyCode.J, KeyCode.None), ("Dash", KeyCode.K, KeyCode.None), ("Buddy", KeyCode.L, KeyCode.None),
            ("PowerUp", KeyCode.I, KeyCode.None), ("Skip", KeyCode.Space, KeyCode.None), ("Join", KeyCode.Return, KeyCode.None),
            ("Pause", KeyCode.Escape, KeyCode.None), ("Cancel", KeyCode.Backspace, KeyCode.None),
            ("MenuConfirm", KeyCode.Return, KeyCode.None), ("MenuCancel", KeyCode.Escape, KeyCode.None),
            ("MenuChangeCharacter", KeyCode.Tab, KeyCode.None), ("UIHorizontal", KeyCode.D, KeyCode.A), ("UIVertical", KeyCode.W, KeyCode.S),
            ("UISubmit", KeyCode.Return, KeyCode.None), ("UICancel", KeyCode.Escape, KeyCode.None)
        };

        private static readonly (string action, KeyCode pos, KeyCode neg)[] P2Keys =
        {
            ("MoveHorizontal", KeyCode.RightArrow, KeyCode.LeftArrow), ("MoveVertical", KeyCode.UpArrow, KeyCode.DownArrow),
            ("Attack", KeyCode.Keypad1, KeyCode.None), ("Dash", KeyCode.Keypad2, KeyCode.None), ("Buddy", KeyCode.Keypad3, KeyCode.None),
            ("PowerUp", KeyCode.Keypad4, KeyCode.None), ("Skip", KeyCode.Keypad0, KeyCode.None), ("Join", KeyCode.KeypadEnter, KeyCode.None),
            ("Pause", KeyCode.Keypad9, KeyCode.None), ("Cancel", KeyCode.Delete, KeyCode.None),
            ("MenuConfirm", KeyCode.KeypadEnter, KeyCode.None), ("MenuCancel", KeyCode.Delete, KeyCode.None),
            ("MenuChangeCharacter", KeyCode.Keypad5, KeyCode.None), ("UIHorizontal", KeyCode.RightArrow, KeyCode.LeftArrow),
            ("UIVertical", KeyCode.UpArrow, KeyCode.DownArrow), ("UISubmit", KeyCode.KeypadEnter, KeyCode.None), ("UICancel", KeyCode.Delete, KeyCode.None)
        };

        // Pad element ids (HostDevice.Pad): axis actions get a stick (whole axis) and the d-pad (two buttons).
        private static readonly (string action, int pos, int neg, int stick)[] PadButtons =
        {
            ("MoveHorizontal", 17, 19, 0), ("MoveVertical", 16, 18, 1),
            ("Attack", 8, -1, -1), ("Dash", 6, -1, -1), ("Buddy", 9, -1, -1), ("PowerUp", 11, -1, -1), ("Skip", 7, -1, -1),
            ("Join", 13, -1, -1), ("Pause", 13, -1, -1), ("Cancel", 7, -1, -1), ("MenuConfirm", 6, -1, -1), ("MenuCancel", 7, -1, -1),
            ("MenuChangeCharacter", 9, -1, -1), ("UIHorizontal", 17, 19, 0), ("UIVertical", 16, 18, 1), ("UISubmit", 6, -1, -1), ("UICancel", 7, -1, -1)
        };

        /// <summary>
        /// Maps are built in code from fixed tables: player 1's keyboard gets the P2 table, and
        /// every other player id gets the P1 table. The mouse, and any controller type other than
        /// keyboard or joystick, gets no map at all. In Rewired, each player's default maps come
        /// from what the editor data assigns to that player.
        /// </summary>
        public static IEnumerable<ControllerMap> CreateMaps(Player player, Controller controller)
        {
            var map = new ControllerMap(player, controller, player.id == 1 && controller.type == ControllerType.Keyboard ? P2CategoryId : DefaultCategoryId, 0);
            if (controller.type == ControllerType.Keyboard)
            {
                foreach (var (action, pos, neg) in player.id == 1 ? P2Keys : P1Keys)
                    AddButtons(map, action, (int)pos, neg == KeyCode.None ? -1 : (int)neg);
            }
            else if (controller.type == ControllerType.Joystick)
            {
                foreach (var (action, pos, neg, stick) in PadButtons)
                {
                    if (stick >= 0)
                        map.CreateElementMap(Id(action), Pole.Positive, stick, ControllerElementType.Axis, AxisRange.Full, false);
                    AddButtons(map, action, pos, neg);
                }
            }
            else
            {
                return Enumerable.Empty<ControllerMap>();
            }
            return new[] { map };
        }

        private static void AddButtons(ControllerMap map, string action, int pos, int neg)
        {
            map.CreateElementMap(Id(action), Pole.Positive, pos, ControllerElementType.Button, AxisRange.Full, false);
            if (neg >= 0)
                map.CreateElementMap(Id(action), Pole.Negative, neg, ControllerElementType.Button, AxisRange.Full, false);
        }

        private static int Id(string action) => Actions.First(a => a.name == action).id;

        private static InputAction Axis(int id, string name, int category, string descriptive, string positive, string negative)
            => new InputAction
            {
                id = id, name = name, type = InputActionType.Axis, categoryId = category, userAssignable = category != 2,
                descriptiveName = descriptive, positiveDescriptiveName = positive, negativeDescriptiveName = negative
            };

        private static InputAction Button(int id, string name, int category)
            => new InputAction
            {
                id = id, name = name, type = InputActionType.Button, categoryId = category, userAssignable = category != 2,
                descriptiveName = name, positiveDescriptiveName = name, negativeDescriptiveName = ""
            };
    }
}
