// Replacement for Rewired (not served by NuGet): ControllerMap and ActionElementMap, the bindings of actions to controller elements.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>One player's bindings for one controller, in one map category and layout.</summary>
    public class ControllerMap
    {
        private static int _nextId;
        internal readonly List<ActionElementMap> _elementMaps = new List<ActionElementMap>();

        internal ControllerMap(Player player, Controller controller, int categoryId, int layoutId)
        {
            id = _nextId++;
            playerId = player.id;
            this.controller = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        public int id { get; }
        public int playerId { get; }
        public Controller controller { get; }
        public ControllerType controllerType => controller.type;
        public int controllerId => controller.id;
        public int categoryId { get; }
        public int layoutId { get; }
        public bool enabled { get; set; } = true;
        public int elementMapCount => _elementMaps.Count;
        public IEnumerable<ActionElementMap> AllMaps => _elementMaps.ToList();
        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) => _elementMaps.Where(m => m.actionId == actionId).ToList();

        public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName)
            => ElementMapsWithAction(ReInput.mapping.GetAction(actionName)?.id ?? -1);

        public ActionElementMap GetElementMap(int elementMapId) => _elementMaps.FirstOrDefault(m => m.id == elementMapId);

        /// <summary>Binds an action to an element; for a keyboard the element id is the KeyCode value.</summary>
        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType,
            AxisRange axisRange, bool invert)
        {
            var map = new ActionElementMap(this);
            map.Set(actionId, elementIdentifierId, elementType, axisRange, axisContribution, invert);
            _elementMaps.Add(map);
            return map;
        }

        public bool DeleteElementMap(int elementMapId) => _elementMaps.RemoveAll(m => m.id == elementMapId) > 0;
        public void ClearElementMaps() => _elementMaps.Clear();
    }

    public class ActionElementMap
    {
        private static int _nextId;

        internal ActionElementMap(ControllerMap controllerMap)
        {
            id = _nextId++;
            this.controllerMap = controllerMap;
        }

        public int id { get; }
        public ControllerMap controllerMap { get; }
        public int actionId { get; private set; }
        public string actionDescriptiveName => ReInput.mapping.GetAction(actionId)?.descriptiveName;
        public int elementIdentifierId { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public AxisType axisType { get; private set; }

        /// <summary>The part of the axis element read (Full, or one half for a split axis).</summary>
        public AxisRange axisRange { get; private set; }

        /// <summary>The direction the element drives the action in.</summary>
        public Pole axisContribution { get; private set; }
        public bool invert { get; private set; }
        public bool enabled { get; set; } = true;

        public string elementIdentifierName
        {
            get
            {
                var e = controllerMap.controller.GetElementIdentifierById(elementIdentifierId);
                if (e == null)
                    return "";
                return axisType != AxisType.Split ? e.name : e.name + (axisRange == AxisRange.Negative ? " -" : " +");
            }
        }

        public KeyCode keyCode => controllerMap.controllerType == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None;
        public override string ToString() => ReInput.mapping.GetAction(actionId)?.name + " <- " + elementIdentifierName;

        internal void Set(int actionId, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, Pole axisContribution, bool invert)
        {
            this.actionId = actionId;
            this.elementIdentifierId = elementIdentifierId;
            this.elementType = elementType;
            this.axisRange = elementType == ControllerElementType.Button ? AxisRange.Full : axisRange;
            this.axisContribution = axisContribution;
            this.invert = invert;
            axisType = elementType == ControllerElementType.Button ? AxisType.None : this.axisRange == AxisRange.Full ? AxisType.Normal : AxisType.Split;
        }

        // A whole axis gives its value; a button or a half axis gives its size in the contribution's direction.
        internal float ValueAt(int frame)
        {
            float raw = controllerMap.controller.ValueAt(elementIdentifierId, frame);
            float v;
            if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Full)
            {
                v = raw;
            }
            else
            {
                float size = elementType == ControllerElementType.Button ? Mathf.Abs(raw)
                    : axisRange == AxisRange.Positive ? Mathf.Max(raw, 0f) : -Mathf.Min(raw, 0f);
                v = axisContribution == Pole.Positive ? size : -size;
            }
            return invert ? -v : v;
        }
    }

    /// <summary>An element of a controller (and the part of it) that a binding reads.</summary>
    public readonly struct ControllerElementTarget
    {
        public ControllerElementTarget(int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange)
        {
            this.elementIdentifierId = elementIdentifierId;
            this.elementType = elementType;
            this.axisRange = axisRange;
        }

        public int elementIdentifierId { get; }
        public ControllerElementType elementType { get; }
        public AxisRange axisRange { get; }

        public static implicit operator ControllerElementTarget(ActionElementMap map)
            => map == null ? new ControllerElementTarget(-1, ControllerElementType.Button, AxisRange.Full)
                : new ControllerElementTarget(map.elementIdentifierId, map.elementType, map.axisRange);
    }
}
