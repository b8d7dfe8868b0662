// Stand-in for UnityEngine.UI.Button (Unity is not available here): a Selectable whose onClick runs on a left-button
// pointer click or a submit, only while it is active and interactable.
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // How long a submit shows the pressed state (Unity's default colour fade duration).
        private const float SubmitPressDuration = 0.1f;

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        private void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            // A listener may have disabled the button or made it non-interactable.
            if (!IsActive() || !IsInteractable())
                return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            float end = Time.unscaledTime + SubmitPressDuration;
            while (Time.unscaledTime < end)
                yield return null;
            DoStateTransition(currentSelectionState, false);
        }
    }
}
