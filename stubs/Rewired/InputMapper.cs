// Replacement for Rewired (not served by NuGet): InputMapper, which binds an action to the next element pressed on a controller.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// After Start it listens, once a frame (from a hidden object), on the context map's controller for an element
    /// pressed after the frame of Start; options.isElementAllowedCallback may refuse it. Other bindings of that element
    /// in the same map are a conflict: ConflictFoundEvent's responseCallback then replaces them, adds beside them or
    /// cancels (with no listener they are replaced). The binding replaces actionElementMapToReplace or is added;
    /// InputMappedEvent, then StoppedEvent. After options.timeout seconds of Time.unscaledTime: TimedOutEvent, StoppedEvent.
    /// </summary>
    public class InputMapper
    {
        private static readonly List<InputMapper> _listening = new List<InputMapper>();
        private static InputMapper _default;
        private static Ticker _ticker;
        private Context _context;
        private float _startTime;
        private int _startFrame;
        private int _session;
        private bool _awaitingResponse;

        static InputMapper()
        {
            EngineLoop.Resetting += () =>
            {
                _listening.Clear();
                _default = null;
                _ticker = null;
            };
        }

        public enum ConflictResponse
        {
            Cancel = 0,
            Replace = 1,
            Add = 2
        }

        public enum Status
        {
            Idle = 0,
            Listening = 1
        }

        public static InputMapper Default => _default ?? (_default = new InputMapper());

        public Options options { get; set; } = new Options();
        public Status status { get; private set; }

        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;
        public event Action<TimedOutEventData> TimedOutEvent;

        public void Start(Context context)
        {
            if (context?.controllerMap == null || ReInput.mapping.GetAction(context.actionId) == null)
            {
                Debug.LogError("Rewired InputMapper: the context needs a controller map and an existing action.");
                return;
            }
            _context = context;
            _startTime = Time.unscaledTime;
            _startFrame = Time.frameCount;
            _session++;
            _awaitingResponse = false;
            status = Status.Listening;
            if (!_listening.Contains(this))
                _listening.Add(this);
            if (_ticker == null)
            {
                var go = new GameObject("Rewired InputMapper");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                _ticker = go.AddComponent<Ticker>();
            }
        }

        public void Stop()
        {
            _listening.Remove(this);
            _session++;
            if (status == Status.Idle)
                return;
            status = Status.Idle;
            _awaitingResponse = false;
            StoppedEvent?.Invoke(new StoppedEventData { inputMapper = this });
        }

        public void RemoveAllEventListeners()
        {
            ConflictFoundEvent = null;
            InputMappedEvent = null;
            StoppedEvent = null;
            TimedOutEvent = null;
        }

        internal static void StopAll()
        {
            foreach (var m in _listening.ToList())
                m.Stop();
        }

        private void Tick()
        {
            if (status != Status.Listening || _awaitingResponse)
                return;
            var controller = _context.controllerMap.controller;
            if (Time.frameCount > _startFrame && controller.enabled && controller.isConnected)
            {
                foreach (var (element, value) in controller.ElementsActivatedAt(Time.frameCount))
                {
                    if (controller.type == ControllerType.Mouse
                        && ((options.ignoreMouseXAxis && element.id == Mouse.HorizontalAxisId) || (options.ignoreMouseYAxis && element.id == Mouse.VerticalAxisId)))
                        continue;
                    var info = new ControllerPollingInfo(controller, element, value);
                    if (!IsAllowed(info))
                        continue;
                    Heard(info);
                    return;
                }
            }
            if (options.timeout > 0f && Time.unscaledTime - _startTime >= options.timeout)
            {
                TimedOutEvent?.Invoke(new TimedOutEventData { inputMapper = this });
                Stop();
            }
        }

        // Every callback combined into the delegate must allow the element.
        private bool IsAllowed(ControllerPollingInfo info)
            => options.isElementAllowedCallback == null
                || options.isElementAllowedCallback.GetInvocationList().All(d => ((Predicate<ControllerPollingInfo>)d)(info));

        private void Heard(ControllerPollingInfo info)
        {
            var map = _context.controllerMap;
            var replaced = _context.actionElementMapToReplace;
            var conflicts = map._elementMaps.Where(m => m != replaced && m.elementIdentifierId == info.elementIdentifierId
                && (m.elementType == ControllerElementType.Button || m.axisRange == AxisRange.Full
                    || m.axisRange == (info.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative))).ToList();
            if (conflicts.Count == 0)
            {
                Assign(info);
                return;
            }
            if (ConflictFoundEvent == null)
            {
                Respond(_session, ConflictResponse.Replace, info, conflicts);
                return;
            }
            _awaitingResponse = true;
            int session = _session;
            ConflictFoundEvent(new ConflictFoundEventData
            {
                inputMapper = this, pollingInfo = info, conflicts = conflicts.AsReadOnly(), responseCallback = r => Respond(session, r, info, conflicts)
            });
        }

        private void Respond(int session, ConflictResponse response, ControllerPollingInfo info, List<ActionElementMap> conflicts)
        {
            if (session != _session || status != Status.Listening)
                return;
            _awaitingResponse = false;
            if (response == ConflictResponse.Cancel)
            {
                Stop();
                return;
            }
            if (response == ConflictResponse.Replace)
            {
                foreach (var c in conflicts)
                    _context.controllerMap.DeleteElementMap(c.id);
            }
            Assign(info);
        }

        private void Assign(ControllerPollingInfo info)
        {
            var map = _context.controllerMap;
            var action = ReInput.mapping.GetAction(_context.actionId);
            var pole = _context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            var range = info.elementType == ControllerElementType.Button ? AxisRange.Full
                : _context.actionRange == AxisRange.Full && action.type == InputActionType.Axis ? AxisRange.Full
                : info.axisPole == Pole.Positive ? AxisRange.Positive : AxisRange.Negative;
            var element = _context.actionElementMapToReplace;
            if (element != null && map._elementMaps.Contains(element))
                element.Set(action.id, info.elementIdentifierId, info.elementType, range, pole, false);
            else
                element = map.CreateElementMap(action.id, pole, info.elementIdentifierId, info.elementType, range, false);
            InputMappedEvent?.Invoke(new InputMappedEventData { inputMapper = this, actionElementMap = element });
            Stop();
        }

        /// <summary>
        /// Rewired's Options also has settings for whether and against which players to check for
        /// conflicts, and for which element kinds may be bound. This stub has none of these: it
        /// always checks for conflicts, only within the context's map, and it accepts axes and
        /// buttons alike, apart from the two mouse axes these flags can skip.
        /// </summary>
        public sealed class Options
        {
            /// <summary>Seconds of listening before giving up; 0 or less listens until stopped.</summary>
            public float timeout { get; set; } = 5f;

            public bool ignoreMouseXAxis { get; set; } = true;
            public bool ignoreMouseYAxis { get; set; } = true;
            public Predicate<ControllerPollingInfo> isElementAllowedCallback { get; set; }
        }

        public sealed class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }

            /// <summary>The direction of the action to bind: Positive, Negative, or Full for a whole axis.</summary>
            public AxisRange actionRange { get; set; } = AxisRange.Positive;

            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        public sealed class ConflictFoundEventData
        {
            public InputMapper inputMapper { get; internal set; }
            public ControllerPollingInfo pollingInfo { get; internal set; }

            /// <summary>The bindings of the same element in the same map.</summary>
            public IList<ActionElementMap> conflicts { get; internal set; }
            /// <summary>
            /// Always false in this stub, whatever the conflicts; in Rewired it is true when a
            /// conflict is protected and cannot be replaced.
            /// </summary>
            public bool isProtected => false;

            /// <summary>Call with Replace, Add or Cancel, now or later.</summary>
            public Action<ConflictResponse> responseCallback { get; internal set; }
        }

        public sealed class InputMappedEventData
        {
            public InputMapper inputMapper { get; internal set; }
            public ActionElementMap actionElementMap { get; internal set; }
        }

        public sealed class StoppedEventData
        {
            public InputMapper inputMapper { get; internal set; }
        }

        public sealed class TimedOutEventData
        {
            public InputMapper inputMapper { get; internal set; }
        }

        // The hidden object that gives listening mappers a frame tick.
        private sealed class Ticker : MonoBehaviour
        {
            private void Update()
            {
                foreach (var m in _listening.ToList())
                    m.Tick();
            }
        }
    }
}
