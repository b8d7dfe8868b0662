// Replacement for Rewired (not served by NuGet): the controllers (keyboard, mouse, joysticks), their elements and polling info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        private readonly List<ControllerElementIdentifier> _elementIdentifiers;
        private readonly Dictionary<int, ElementHistory> _values = new Dictionary<int, ElementHistory>();
        internal IControllerTemplate _template;

        internal Controller(int id, ControllerType type, string name, string hardwareIdentifier, IEnumerable<ControllerElementIdentifier> elements)
        {
            this.id = id;
            this.type = type;
            this.name = name;
            _elementIdentifiers = elements.ToList();
            // deviceInstanceGuid is a new random Guid for each joystick object created here, and
            // Guid.Empty for the keyboard and mouse, so a pad that is connected again gets a new
            // Guid; Rewired takes the Guid from what the input source reports for the device.
            identifier = new ControllerIdentifier(type, id, hardwareIdentifier, type == ControllerType.Joystick ? Guid.NewGuid() : Guid.Empty);
        }

        public int id { get; }
        public ControllerType type { get; }
        public string name { get; }
        /// <summary>
        /// In this stub it repeats name, where Rewired gives the name the hardware itself reports.
        /// </summary>
        public string hardwareName => name;
        public ControllerIdentifier identifier { get; }
        public bool enabled { get; set; } = true;
        public bool isConnected { get; internal set; } = true;
        public IList<ControllerElementIdentifier> ElementIdentifiers => _elementIdentifiers.AsReadOnly();
        public int buttonCount => _elementIdentifiers.Count(e => e.elementType == ControllerElementType.Button);
        public int axisCount => _elementIdentifiers.Count(e => e.elementType == ControllerElementType.Axis);

        public ControllerElementIdentifier GetElementIdentifierById(int elementIdentifierId)
            => _elementIdentifiers.FirstOrDefault(e => e.id == elementIdentifierId);

        /// <summary>The controller's template of that kind (a recognized gamepad has an IGamepadTemplate), or null.</summary>
        public T GetTemplate<T>() where T : class, IControllerTemplate => _template as T;

        public override string ToString() => name;

        internal float ValueAt(int elementIdentifierId, int frame)
            => _values.TryGetValue(elementIdentifierId, out var h) ? h.At(frame) : 0f;

        internal float CurrentValue(int elementIdentifierId)
            => _values.TryGetValue(elementIdentifierId, out var h) ? h.Current : 0f;

        internal virtual void SetValue(ControllerElementIdentifier element, float value)
        {
            if (!_values.TryGetValue(element.id, out var h))
                _values[element.id] = h = new ElementHistory();
            h.Set(element.elementType == ControllerElementType.Button ? (value != 0f ? 1f : 0f) : Mathf.Clamp(value, -1f, 1f));
        }

        internal void ReleaseAll()
        {
            foreach (var e in _elementIdentifiers.Where(e => CurrentValue(e.id) != 0f))
                SetValue(e, 0f);
        }

        /// <summary>The elements that became active in this frame: a button pressed, an axis pushed past half way.</summary>
        internal IEnumerable<(ControllerElementIdentifier element, float value)> ElementsActivatedAt(int frame)
        {
            foreach (var e in _elementIdentifiers)
            {
                float now = ValueAt(e.id, frame), before = ValueAt(e.id, frame - 1);
                if (Math.Abs(now) >= 0.5f && Math.Abs(before) < 0.5f)
                    yield return (e, now);
            }
        }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(0, ControllerType.Keyboard, "Keyboard", "Keyboard", Keys())
        {
        }

        internal override void SetValue(ControllerElementIdentifier element, float value)
        {
            base.SetValue(element, value);
            if (value != 0f)
                HostInput.Press((KeyCode)element.id);
            else
                HostInput.Release((KeyCode)element.id);
        }

        // One button per key, its id being the KeyCode value.
        private static IEnumerable<ControllerElementIdentifier> Keys()
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                string n = key.ToString();
                if (key == KeyCode.None || n.StartsWith("Mouse") || n.StartsWith("Joystick"))
                    continue;
                n = n.StartsWith("Alpha") ? n.Substring(5) : Regex.Replace(n, "(?<=[a-z])(?=[A-Z0-9])", " ");
                yield return new ControllerElementIdentifier((int)key, n, ControllerElementType.Button);
            }
        }
    }

    public sealed class Mouse : Controller
    {
        public const int HorizontalAxisId = 0;
        public const int VerticalAxisId = 1;

        /// <summary>
        /// Only three axes and three buttons in this stub; Rewired's mouse also has further
        /// buttons.
        /// </summary>
        internal Mouse() : base(0, ControllerType.Mouse, "Mouse", "Mouse", new[]
        {
            new ControllerElementIdentifier(HorizontalAxisId, "Mouse Horizontal", ControllerElementType.Axis),
            new ControllerElementIdentifier(VerticalAxisId, "Mouse Vertical", ControllerElementType.Axis),
            new ControllerElementIdentifier(2, "Mouse Wheel", ControllerElementType.Axis),
            new ControllerElementIdentifier(3, "Left Mouse Button", ControllerElementType.Button),
            new ControllerElementIdentifier(4, "Right Mouse Button", ControllerElementType.Button),
            new ControllerElementIdentifier(5, "Mouse Button 3", ControllerElementType.Button)
        })
        {
        }
    }

    public sealed class Joystick : Controller
    {
        private readonly Dictionary<int, (float level, float until)> _motors = new Dictionary<int, (float, float)>();

        internal Joystick(int id, string name, bool gamepadTemplate)
            : base(id, ControllerType.Joystick, name, name, HardwareJoystickMap.Gamepad.elements.Select(e => e.ToIdentifier()))
        {
            if (gamepadTemplate)
                _template = new GamepadTemplate(this, HardwareJoystickMap.Gamepad);
        }

        /// <summary>
        /// Fixed at 2 in this stub, where Rewired reports the motors the device has.
        /// </summary>
        public int vibrationMotorCount => 2;

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= vibrationMotorCount)
                return;
            // Only stores the level and its end time for GetVibration; nothing vibrates, unlike
            // Rewired, which drives the device's motor.
            _motors[motorIndex] = (Mathf.Clamp01(motorLevel), duration > 0f ? Time.unscaledTime + duration : float.PositiveInfinity);
        }

        /// <summary>The motor's level now (0 once its duration has run out in engine time).</summary>
        public float GetVibration(int motorIndex)
            => _motors.TryGetValue(motorIndex, out var m) && Time.unscaledTime < m.until ? m.level : 0f;
    }

    public sealed class ControllerElementIdentifier
    {
        internal ControllerElementIdentifier(int id, string name, ControllerElementType elementType)
        {
            this.id = id;
            this.name = name;
            this.elementType = elementType;
        }

        public int id { get; }
        public string name { get; }
        public ControllerElementType elementType { get; }
    }

    public readonly struct ControllerIdentifier
    {
        internal ControllerIdentifier(ControllerType controllerType, int controllerId, string hardwareIdentifier, Guid deviceInstanceGuid)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.hardwareIdentifier = hardwareIdentifier;
            this.deviceInstanceGuid = deviceInstanceGuid;
        }

        public ControllerType controllerType { get; }
        public int controllerId { get; }

        /// <summary>Names the model, not the device: two pads of one model share saved maps.</summary>
        public string hardwareIdentifier { get; }
        public Guid deviceInstanceGuid { get; }
        public override string ToString() => controllerType + " " + controllerId + " (" + hardwareIdentifier + ")";
    }

    /// <summary>What the InputMapper heard: one element of one controller.</summary>
    public readonly struct ControllerPollingInfo
    {
        internal ControllerPollingInfo(Controller controller, ControllerElementIdentifier element, float value)
        {
            this.controller = controller;
            elementIdentifierId = element.id;
            elementIdentifierName = element.name;
            elementType = element.elementType;
            axisPole = value < 0f ? Pole.Negative : Pole.Positive;
            keyboardKey = controller.type == ControllerType.Keyboard ? (KeyCode)element.id : KeyCode.None;
        }

        public Controller controller { get; }
        public ControllerType controllerType => controller.type;
        public int controllerId => controller.id;
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }
        public ControllerElementType elementType { get; }
        public Pole axisPole { get; }
        public KeyCode keyboardKey { get; }
    }
}
