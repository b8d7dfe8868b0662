// Stand-in for UnityEngine.EventSystems.EventSystem (Unity is not available here): holds the UI selection and sends
// OnDeselect/OnSelect to the handlers on the objects losing and gaining it. The latest enabled EventSystem is
// EventSystem.current. No raycasting happens here, so the pointer is never over UI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        // Enabled event systems, the current one first.
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        private readonly List<BaseInputModule> m_SystemInputModules = new List<BaseInputModule>();
        private BaseInputModule m_CurrentInputModule;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private bool m_PendingFirstSelection;
        private BaseEventData m_DummyData;

        static EventSystem()
        {
            EngineLoop.Resetting += () => s_EventSystems.Clear();
        }

        public static EventSystem current
        {
            get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            set
            {
                if (value == null)
                    return;
                s_EventSystems.Remove(value);
                s_EventSystems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents
        {
            get => m_sendNavigationEvents;
            set => m_sendNavigationEvents = value;
        }

        public int pixelDragThreshold
        {
            get => m_DragThreshold;
            set => m_DragThreshold = value;
        }

        public BaseInputModule currentInputModule => m_CurrentInputModule;

        public GameObject firstSelectedGameObject
        {
            get => m_FirstSelected;
            set => m_FirstSelected = value;
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        /// <summary>True while SetSelectedGameObject is sending its OnDeselect/OnSelect events.</summary>
        public bool alreadySelecting => m_SelectionGuard;

        private BaseEventData baseEventDataCache => m_DummyData ??= new BaseEventData(this);

        public void UpdateModules()
        {
            m_SystemInputModules.Clear();
            foreach (var module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive())
                    m_SystemInputModules.Add(module);
            }
        }

        /// <summary>Moves the selection: OnDeselect to the old object's handlers, then OnSelect to the new one's.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                    return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            var data = baseEventDataCache;
            data.Reset();
            SetSelectedGameObject(selected, data);
        }

        // Nothing is raycast here, so the pointer is never over a UI object.
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        public bool IsPointerOverGameObject(int pointerId) => m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId);

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Remove(this);
            s_EventSystems.Insert(0, this);
            m_PendingFirstSelection = true;
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
                return;
            UpdateModules();
            foreach (var module in m_SystemInputModules)
                module.UpdateModule();

            BaseInputModule active = null;
            foreach (var module in m_SystemInputModules)
            {
                if (module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    active = module;
                    break;
                }
            }
            if (active != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null)
                    m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = active;
                if (active != null)
                    active.ActivateModule();
                m_PendingFirstSelection = false;
                return;
            }
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.Process();
                return;
            }
            // Without an input module, the first frame after enabling stands in for a module's activation:
            // the current selection is kept, or else the first selected object is selected.
            if (m_PendingFirstSelection)
            {
                m_PendingFirstSelection = false;
                SetSelectedGameObject(m_CurrentSelected != null ? m_CurrentSelected : m_FirstSelected, baseEventDataCache);
            }
        }
    }
}
