// Stand-in for UnityEngine.UI.InputField (Unity is not available here): the text (cut to characterLimit, single-line
// fields drop line breaks), onValueChanged only when it changes, and focus: selecting or ActivateInputField focuses the
// field on the next LateUpdate; losing the selection (or being disabled) unfocuses it and sends onEndEdit.
// No keyboard typing is modelled here: the host sets text.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private LineType m_LineType = LineType.SingleLine;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private bool m_ReadOnly;
        [SerializeField] private bool m_ShouldActivateOnSelect = true;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        private bool m_AllowInput;
        private bool m_ShouldActivateNextUpdate;

        public Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set
            {
                m_Placeholder = value;
                UpdateLabel();
            }
        }

        public LineType lineType
        {
            get => m_LineType;
            set => m_LineType = value;
        }

        public bool multiLine => m_LineType != LineType.SingleLine;

        /// <summary>The most characters the text may hold; 0 means no limit.</summary>
        public int characterLimit
        {
            get => m_CharacterLimit;
            set
            {
                m_CharacterLimit = Math.Max(0, value);
                UpdateLabel();
            }
        }

        public bool readOnly
        {
            get => m_ReadOnly;
            set => m_ReadOnly = value;
        }

        public bool shouldActivateOnSelect
        {
            get => m_ShouldActivateOnSelect;
            set => m_ShouldActivateOnSelect = value;
        }

        public SubmitEvent onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public string text
        {
            get => m_Text ?? "";
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public bool isFocused => m_AllowInput;

        private void SetText(string value, bool sendCallback)
        {
            value ??= "";
            value = value.Replace("\0", "");
            if (m_LineType == LineType.SingleLine)
                value = value.Replace("\n", "").Replace("\t", "");
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
                value = value.Substring(0, m_CharacterLimit);
            if (value == text)
                return;
            m_Text = value;
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        // Shows the text in the text component, and the placeholder only while the text is empty.
        private void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = text;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(text);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_Text ??= "";
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        /// <summary>Asks for focus; it is taken on the next LateUpdate, which also selects the field.</summary>
        public void ActivateInputField()
        {
            if (m_TextComponent == null || !IsActive() || !IsInteractable())
                return;
            if (isFocused)
                return;
            m_ShouldActivateNextUpdate = true;
        }

        protected virtual void LateUpdate()
        {
            if (!m_ShouldActivateNextUpdate)
                return;
            m_ShouldActivateNextUpdate = false;
            if (isFocused)
                return;
            if (EventSystem.current == null)
                return;
            if (EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            m_AllowInput = true;
            UpdateLabel();
        }

        /// <summary>Gives up focus (and any pending activation) and sends onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            m_ShouldActivateNextUpdate = false;
            if (!m_AllowInput)
                return;
            m_AllowInput = false;
            if (m_Placeholder != null)
                m_Placeholder.enabled = string.IsNullOrEmpty(text);
            if (m_TextComponent != null && IsInteractable())
                m_OnEndEdit.Invoke(text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            if (m_ShouldActivateOnSelect)
                ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // A null eventData counts as a left click in this stub, unlike Unity, which reads
            // eventData.button with no null check and so throws.
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            ActivateInputField();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            if (!isFocused)
                m_ShouldActivateNextUpdate = true;
        }
    }
}
