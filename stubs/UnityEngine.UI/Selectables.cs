// Stand-in for UnityEngine.UI (Unity uGUI): Selectable, Button, Toggle, ToggleGroup, Slider, Dropdown and InputField.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of interactive UI; a parent CanvasGroup with interactable off makes it non-interactable.</summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>True when active, enabled and interactable (also by every parent CanvasGroup).</summary>
        internal bool CanUse
        {
            get
            {
                if (!m_Interactable || !isActiveAndEnabled)
                {
                    return false;
                }
                for (Transform t = transform; t != null; t = t.parent)
                {
                    foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    {
                        if (g.enabled && !g.interactable)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

    /// <summary>A button: a left click runs onClick when it can be used.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && CanUse)
            {
                m_OnClick.Invoke();
            }
        }
    }

    /// <summary>An on/off toggle; in a group, turning one on turns the others off.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group?.Toggles.Remove(this);
                m_Group = value;
                Join();
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && CanUse)
            {
                isOn = !isOn;
            }
        }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled
                && (m_IsOn || !m_Group.allowSwitchOff && !m_Group.Toggles.Exists(t => t.m_IsOn)))
            {
                m_IsOn = true;
                m_Group.TurnOthersOff(this, notify);
            }
            if (notify)
            {
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        private void Join()
        {
            if (m_Group != null && isActiveAndEnabled)
            {
                if (!m_Group.Toggles.Contains(this))
                {
                    m_Group.Toggles.Add(this);
                }
                if (m_IsOn)
                {
                    m_Group.TurnOthersOff(this, true);
                }
            }
        }

        private void OnEnable()
        {
            Join();
        }

        private void OnDisable()
        {
            m_Group?.Toggles.Remove(this);
        }
    }

    /// <summary>Keeps at most one of its toggles on.</summary>
    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] internal readonly List<Toggle> Toggles = new List<Toggle>();

        [SerializeField] private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        /// <summary>
        /// Unity's ToggleGroup also checks its toggles on start and enable: when switch-off is not
        /// allowed and none is on, it turns the first on, and it turns off any extra ones that are
        /// on. This stub changes toggles only through this call, when a member toggle turns on.
        /// </summary>
        internal void TurnOthersOff(Toggle on, bool notify)
        {
            foreach (Toggle t in Toggles.ToArray())
            {
                if (t == on)
                {
                    continue;
                }
                if (notify)
                {
                    t.isOn = false;
                }
                else
                {
                    t.SetIsOnWithoutNotify(false);
                }
            }
        }
    }

    /// <summary>A slider whose value stays within minValue..maxValue.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            if (notify)
            {
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>A legacy dropdown: options and the chosen index.</summary>
    public class Dropdown : Selectable
    {
        /// <summary>One option of the list.</summary>
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private UnityEvent<int> m_OnValueChanged = new UnityEvent<int>();

        public List<OptionData> options
        {
            get => m_Options;
            set => m_Options = value;
        }

        public UnityEvent<int> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Index of the chosen option, clamped to the options; setting a new one runs onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    /// <summary>A legacy text input; setting text runs onValueChanged when it changes.</summary>
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
        [SerializeField] private UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public UnityEvent<string> onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public UnityEvent<string> onEndEdit
        {
            get => m_OnEndEdit;
            set => m_OnEndEdit = value;
        }

        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        /// <summary>
        /// Unlike Unity's InputField, which drops null characters, strips line breaks and tabs in a
        /// single-line field, and applies its character limit and validation, this stub stores the
        /// text exactly as given (only null becomes empty).
        /// </summary>
        private protected void Set(string input, bool notify)
        {
            input ??= "";
            if (m_Text == input)
            {
                return;
            }
            m_Text = input;
            Shown();
            if (notify)
            {
                m_OnValueChanged.Invoke(input);
            }
        }

        /// <summary>Shows the new text where the field has a view of it.</summary>
        private protected virtual void Shown()
        {
        }
    }
}
