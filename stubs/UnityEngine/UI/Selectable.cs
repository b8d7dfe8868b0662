// Stand-in for UnityEngine.UI.Selectable (Unity is not available here): the base of UI controls. Tracks pointer and
// selection state, is interactable only while its own flag and every CanvasGroup above it allow (up to one with
// ignoreParentGroups), selects itself through EventSystem.current and finds neighbours for move events.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler,
        IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled
        }

        // Enabled selectables, in the order they were enabled.
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Graphic m_TargetGraphic;
        [SerializeField] private bool m_Interactable = true;

        private bool isPointerInside;
        private bool isPointerDown;
        private bool hasSelection;

        static Selectable()
        {
            EngineLoop.Resetting += () => s_Selectables.Clear();
        }

        public static Selectable[] allSelectablesArray => s_Selectables.ToArray();

        public static int allSelectableCount => s_Selectables.Count;

        public Navigation navigation
        {
            get => m_Navigation;
            set
            {
                m_Navigation = value;
                OnSetProperty();
            }
        }

        public Graphic targetGraphic
        {
            get => m_TargetGraphic;
            set
            {
                m_TargetGraphic = value;
                OnSetProperty();
            }
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        /// <summary>Turning it off also drops the event system's selection if this object holds it.</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        /// <summary>Disabled, pressed, selected, highlighted or normal, from the interactable, pointer and selection state.</summary>
        protected SelectionState currentSelectionState => EvaluateState();

        /// <summary>False when the flag is off or a CanvasGroup above (until one that ignores its parents) is not interactable.</summary>
        public virtual bool IsInteractable() => m_Interactable && GroupsAllowInteraction();

        /// <summary>
        /// Walks the CanvasGroups on every call in this stub, unlike Unity, which keeps the result
        /// cached and refreshes it when told the canvas groups changed.
        /// </summary>
        private bool GroupsAllowInteraction()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        stop = true;
                }
                if (stop)
                    break;
            }
            return true;
        }

        protected override void OnCanvasGroupChanged() => OnSetProperty();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this))
                s_Selectables.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                hasSelection = true;
            isPointerDown = false;
            DoStateTransition(EvaluateState(), true);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            DoStateTransition(SelectionState.Normal, true);
        }

        private void OnSetProperty() => DoStateTransition(EvaluateState(), false);

        private SelectionState EvaluateState()
        {
            if (!IsInteractable())
                return SelectionState.Disabled;
            if (isPointerDown)
                return SelectionState.Pressed;
            if (hasSelection)
                return SelectionState.Selected;
            if (isPointerInside)
                return SelectionState.Highlighted;
            return SelectionState.Normal;
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable())
                return;
            DoStateTransition(currentSelectionState, false);
        }

        // Where Unity would tint, swap sprites or trigger the animator; nothing is drawn here.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        protected bool IsHighlighted()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            return isPointerInside && !isPointerDown && !hasSelection;
        }

        protected bool IsPressed()
        {
            if (!IsActive() || !IsInteractable())
                return false;
            return isPointerDown;
        }

        /// <summary>Makes this object the event system's selection, unless a selection change is already under way.</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // A null eventData counts as a left press in this stub, unlike Unity, which reads
            // eventData.button with no null check and so throws; OnPointerUp does the same.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        // ---- navigation ----
        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right:
                    Navigate(eventData, FindSelectableOnRight());
                    break;
                case MoveDirection.Up:
                    Navigate(eventData, FindSelectableOnUp());
                    break;
                case MoveDirection.Left:
                    Navigate(eventData, FindSelectableOnLeft());
                    break;
                case MoveDirection.Down:
                    Navigate(eventData, FindSelectableOnDown());
                    break;
            }
        }

        private static void Navigate(AxisEventData eventData, Selectable target)
        {
            if (target != null && target.IsActive())
                eventData.selectedObject = target.gameObject;
        }

        public virtual Selectable FindSelectableOnLeft() => FindOnAxis(Navigation.Mode.Horizontal, m_Navigation.selectOnLeft, Vector3.left);

        public virtual Selectable FindSelectableOnRight() => FindOnAxis(Navigation.Mode.Horizontal, m_Navigation.selectOnRight, Vector3.right);

        public virtual Selectable FindSelectableOnUp() => FindOnAxis(Navigation.Mode.Vertical, m_Navigation.selectOnUp, Vector3.up);

        public virtual Selectable FindSelectableOnDown() => FindOnAxis(Navigation.Mode.Vertical, m_Navigation.selectOnDown, Vector3.down);

        private Selectable FindOnAxis(Navigation.Mode axis, Selectable explicitTarget, Vector3 localDirection)
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit)
                return explicitTarget;
            if ((m_Navigation.mode & axis) != 0)
                return FindSelectable(transform.rotation * localDirection);
            return null;
        }

        /// <summary>
        /// The interactable, navigable selectable that lies most nearly in the given world direction from this one's edge:
        /// the one with the largest distance-along-direction over squared distance.
        /// </summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            var localDir = Quaternion.Inverse(transform.rotation) * dir;
            var from = transform.TransformPoint(PointOnRectEdge(transform as RectTransform, localDir));
            float bestScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (var sel in s_Selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                    continue;
                var rt = sel.transform as RectTransform;
                var center = rt != null ? (Vector3)rt.rect.center : Vector3.zero;
                var toSel = sel.transform.TransformPoint(center) - from;
                float along = Vector3.Dot(dir, toSel);
                if (along <= 0f)
                    continue;
                float score = along / toSel.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }

        // Where a ray from the rect's centre in the given local direction leaves the rect.
        private static Vector3 PointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null)
                return Vector3.zero;
            float largest = Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            if (largest > 0f)
                dir /= largest;
            var r = rect.rect;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }
    }
}
