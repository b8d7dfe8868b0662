// Replacement for Rewired (not served by NuGet): controller templates (IGamepadTemplate), which give a recognized pad's elements generic names.
using System.Collections.Generic;
using System.Linq;
using Rewired.Data.Mapping;

namespace Rewired
{
    /// <summary>
    /// Builds a gamepad template from a hardware joystick map. Each hardware element that has a
    /// template name becomes a template element, with the hardware element's id and a source that
    /// targets that element over its full range. GetElementTargets goes the other way: it finds the
    /// template elements whose source has the asked element identifier id and gives each one the
    /// asked axis range. Unlike Rewired, which recognizes many controller models with a hardware
    /// map for each, only one generic pad map is defined here.
    /// </summary>
    public interface IControllerTemplate
    {
        Controller controller { get; }

        IList<IControllerTemplateElement> elements { get; }

        /// <summary>Adds to results the template elements that read the target's element; returns how many were added.</summary>
        int GetElementTargets(ControllerElementTarget target, IList<ControllerTemplateElementTarget> results);
    }

    public interface IGamepadTemplate : IControllerTemplate
    {
    }

    public interface IControllerTemplateElement
    {
        int id { get; }
        string descriptiveName { get; }
        IControllerTemplateElementSource source { get; }
    }

    public interface IControllerTemplateElementSource
    {
        ControllerElementTarget target { get; }
    }

    public interface IControllerTemplateButtonSource : IControllerTemplateElementSource
    {
    }

    public interface IControllerTemplateAxisSource : IControllerTemplateElementSource
    {
    }

    public readonly struct ControllerTemplateElementTarget
    {
        public ControllerTemplateElementTarget(IControllerTemplateElement element, AxisRange axisRange)
        {
            this.element = element;
            this.axisRange = axisRange;
        }

        public IControllerTemplateElement element { get; }
        public AxisRange axisRange { get; }
    }

    internal sealed class GamepadTemplate : IGamepadTemplate
    {
        private readonly List<IControllerTemplateElement> _elements;

        public GamepadTemplate(Controller controller, HardwareJoystickMap hardware)
        {
            this.controller = controller;
            _elements = hardware.elements.Where(e => e.templateName != null)
                .Select(e => (IControllerTemplateElement)new Element(e))
                .ToList();
        }

        public Controller controller { get; }
        public IList<IControllerTemplateElement> elements => _elements.AsReadOnly();
        public int GetElementTargets(ControllerElementTarget target, IList<ControllerTemplateElementTarget> results)
        {
            int count = 0;
            foreach (var e in _elements.Where(e => e.source.target.elementIdentifierId == target.elementIdentifierId))
            {
                results.Add(new ControllerTemplateElementTarget(e, target.axisRange));
                count++;
            }
            return count;
        }

        private sealed class Element : IControllerTemplateElement
        {
            public Element(HardwareJoystickMap.Element hardware)
            {
                id = hardware.id;
                descriptiveName = hardware.templateName;
                var target = new ControllerElementTarget(hardware.id, hardware.elementType, AxisRange.Full);
                source = hardware.elementType == ControllerElementType.Button ? new ButtonSource(target) : (IControllerTemplateElementSource)new AxisSource(target);
            }

            public int id { get; }
            public string descriptiveName { get; }
            public IControllerTemplateElementSource source { get; }
        }

        private sealed class ButtonSource : IControllerTemplateButtonSource
        {
            public ButtonSource(ControllerElementTarget target) => this.target = target;

            public ControllerElementTarget target { get; }
        }

        private sealed class AxisSource : IControllerTemplateAxisSource
        {
            public AxisSource(ControllerElementTarget target) => this.target = target;

            public ControllerElementTarget target { get; }
        }
    }
}

namespace Rewired.Data.Mapping
{
    /// <summary>The elements of a joystick model: id, device name and gamepad template name (null when the template has none).</summary>
    public sealed class HardwareJoystickMap
    {
        /// <summary>The generic pad every joystick of the replacement is; its ids are HostDevice.Pad.</summary>
        public static HardwareJoystickMap Gamepad { get; } = new HardwareJoystickMap(new[]
        {
            new Element(0, ControllerElementType.Axis, "Left Stick X", "Left Stick X"),
            new Element(1, ControllerElementType.Axis, "Left Stick Y", "Left Stick Y"),
            new Element(2, ControllerElementType.Axis, "Right Stick X", "Right Stick X"),
            new Element(3, ControllerElementType.Axis, "Right Stick Y", "Right Stick Y"),
            new Element(4, ControllerElementType.Axis, "Left Trigger", "Left Shoulder 2"),
            new Element(5, ControllerElementType.Axis, "Right Trigger", "Right Shoulder 2"),
            new Element(6, ControllerElementType.Button, "A", "Action Bottom Row 1"),
            new Element(7, ControllerElementType.Button, "B", "Action Bottom Row 2"),
            new Element(8, ControllerElementType.Button, "X", "Action Top Row 1"),
            new Element(9, ControllerElementType.Button, "Y", "Action Top Row 2"),
            new Element(10, ControllerElementType.Button, "Left Shoulder", "Left Shoulder 1"),
            new Element(11, ControllerElementType.Button, "Right Shoulder", "Right Shoulder 1"),
            new Element(12, ControllerElementType.Button, "Back", "Center 1"),
            new Element(13, ControllerElementType.Button, "Start", "Center 2"),
            new Element(14, ControllerElementType.Button, "Left Stick Button", "Left Stick Button"),
            new Element(15, ControllerElementType.Button, "Right Stick Button", "Right Stick Button"),
            new Element(16, ControllerElementType.Button, "D-Pad Up", "D-Pad Up"),
            new Element(17, ControllerElementType.Button, "D-Pad Right", "D-Pad Right"),
            new Element(18, ControllerElementType.Button, "D-Pad Down", "D-Pad Down"),
            new Element(19, ControllerElementType.Button, "D-Pad Left", "D-Pad Left"),
            new Element(20, ControllerElementType.Button, "Guide", "Center 3")
        });

        private HardwareJoystickMap(IList<Element> elements)
        {
            this.elements = elements.ToList().AsReadOnly();
        }

        public IList<Element> elements { get; }

        public sealed class Element
        {
            public Element(int id, ControllerElementType elementType, string name, string templateName)
            {
                this.id = id;
                this.elementType = elementType;
                this.name = name;
                this.templateName = templateName;
            }

            public int id { get; }
            public ControllerElementType elementType { get; }
            public string name { get; }
            public string templateName { get; }
            internal ControllerElementIdentifier ToIdentifier() => new ControllerElementIdentifier(id, name, elementType);
        }
    }
}
