// Stand-in for TMPro (TextMeshPro): TMP_Text, TextMeshProUGUI, TMP_InputField and TMP_Dropdown; text is kept as written (rich-text tags included), nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of TextMeshPro texts: text, size and color.</summary>
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }
    }

    /// <summary>A TextMeshPro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A TextMeshPro text input: the text input that also shows its text in textComponent.</summary>
    public class TMP_InputField : InputField
    {
        [SerializeField] private TMP_Text m_TextComponent;

        public TMP_Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                Shown();
            }
        }

        public void SetTextWithoutNotify(string input) => Set(input, false);

        private protected override void Shown()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = text;
            }
        }
    }

    /// <summary>A TextMeshPro dropdown: option texts, the chosen index, and a caption showing it.</summary>
    public class TMP_Dropdown : Selectable
    {
        [SerializeField] private List<string> m_Options = new List<string>();
        [SerializeField] private int m_Value;
        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public UnityEvent<int> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public TMP_Text captionText
        {
            get => m_CaptionText;
            set => m_CaptionText = value;
        }

        /// <summary>Index of the chosen option, clamped to the options; setting a new one runs onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        /// <summary>Shows the chosen option's text in the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
            {
                m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value] : "";
            }
        }

        private void Set(int input, bool notify)
        {
            if (input == m_Value || m_Options.Count == 0)
            {
                return;
            }
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify)
            {
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }
}
