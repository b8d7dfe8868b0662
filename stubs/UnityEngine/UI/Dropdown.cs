// Stand-in for UnityEngine.UI.Dropdown (Unity is not available here): a list of options and the chosen index, kept
// within the options; onValueChanged runs only when the index changes, and the caption shows the chosen option.
// No option list is built or shown here: the host picks an option through value.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image)
            {
                this.text = text;
                this.image = image;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get => m_Options ??= new List<OptionData>();
                set => m_Options = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private Image m_ItemImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public RectTransform template
        {
            get => m_Template;
            set => m_Template = value;
        }

        public Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public Image captionImage
        {
            get => m_CaptionImage;
            set
            {
                m_CaptionImage = value;
                RefreshShownValue();
            }
        }

        public Text itemText
        {
            get => m_ItemText;
            set => m_ItemText = value;
        }

        public Image itemImage
        {
            get => m_ItemImage;
            set => m_ItemImage = value;
        }

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        // Kept within the options; nothing changes while there are none.
        private void Set(int input, bool sendCallback)
        {
            if (options.Count == 0)
                return;
            int newValue = Mathf.Clamp(input, 0, options.Count - 1);
            // Compared after clamping, so an input that clamps to the current index raises no
            // callback here (with 3 options and value 2, setting 10 does nothing); Unity compares
            // the raw input and would set 2 again and invoke onValueChanged.
            if (newValue == m_Value)
                return;
            m_Value = newValue;
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        /// <summary>Shows the chosen option's text and image in the caption (empty when there is no option).</summary>
        public void RefreshShownValue()
        {
            var data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null)
                m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data?.image;
                m_CaptionImage.enabled = m_CaptionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
                this.options.Add(new OptionData(text));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (var image in options)
                this.options.Add(new OptionData(image));
            RefreshShownValue();
        }

        /// <summary>Removes every option; the value goes back to 0 without a callback.</summary>
        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }
    }
}
