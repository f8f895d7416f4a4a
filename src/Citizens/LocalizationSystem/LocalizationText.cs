/*
 * Binds a UI Text or TextMeshPro component to a localization key and fills it with the translated
 * string from LocalizationManager. On start and on each enable, it finds the text components,
 * registers in the manager's ActiveTexts so language changes re-render it, and sets the text. On
 * disable it unregisters. After each text update it forces a layout rebuild of its own
 * RectTransform and its parent's.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens.LocalizationSystem
{
    public class LocalizationText : MonoBehaviour
    {
        [SerializeField]
        private string key;

        private Text text;
        private TMP_Text tmp_text;

        private void Start()
        {
            SetUp();
        }
        private void OnEnable()
        {
            SetUp();
        }

        private void SetUp()
        {
            // Components are looked up only while both are unset. If the object has both kinds,
            // SetText uses the UI Text one.
            if (text == null && tmp_text == null)
            {
                text = GetComponent<Text>();
                tmp_text = GetComponent<TMP_Text>();
            }

            // An empty key leaves the text untouched and unregistered, while a null key passes
            // this check and is shown as NULL.
            if (key == string.Empty)
            {
                return;
            }

            AddToActiveTexts();

            SetText();
        }

        void OnDisable()
        {
            if (key == string.Empty)
            {
                return;
            }

            if (LocalizationManager.instance.ActiveTexts.Contains(this))
            {
                LocalizationManager.instance.ActiveTexts.Remove(this);
            }
        }

        /// <summary>
        /// Sets the new key and renders it, then registers, so an object that started with an empty
        /// key joins ActiveTexts.
        /// </summary>
        public void SetKey(string _key)
        {
            key = _key;
            SetText();
            AddToActiveTexts();
        }

        private void AddToActiveTexts()
        {
            if (LocalizationManager.instance && !LocalizationManager.instance.ActiveTexts.Contains(this))
            {
                LocalizationManager.instance.ActiveTexts.Add(this);
            }
        }

        public void SetText()
        {
            if (text != null)
            { // UI-Text
                if (LocalizationManager.instance != null)
                {
                    text.text = LocalizationManager.instance.GetText(key) ?? string.Empty;
                }
            }
            else if (tmp_text != null)
            { // TMP_Text
                if (LocalizationManager.instance != null)
                {
                    tmp_text.text = LocalizationManager.instance.GetText(key) ?? string.Empty;
                }
            }
            // The casts require this object and its parent to be UI elements. Both are rebuilt so
            // size changes from the new text reach the parent's layout.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform.parent);
        }
    }
}
