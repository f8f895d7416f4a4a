/*
 * Shows a tooltip-style panel singleton. ShowPanel places it at position plus offset with the
 * given pivot, optionally localizes the text, clamps the panel inside the screen and fades it in
 * from transparent. HidePanel only deactivates it.
 */
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;
namespace SoltaVex.Citizens
{
    public class UI_MenuInfoPanel : MonoBehaviour
    {
        public static UI_MenuInfoPanel instance;
        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private RectTransform rectTransform;
        [SerializeField]
        private RectTransform panelSizeRT;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private TMP_Text title;
        [SerializeField]
        private TMP_Text desc;
        [SerializeField]
        private float animSpeed = 0.5f;

        private void Awake()
        {
            // Each Awake overwrites the instance, so the last panel created is the one used.
            instance = this;
        }

        public void ShowPanel(string title, string desc, Vector3 position,Vector3 offset,Vector2 pivot,bool translate = true)
        {
            if (panel == null)
            {
                return;
            }
            panel.SetActive(true);
            rectTransform.position = position + offset;
            rectTransform.pivot = pivot;

            this.title.text = translate ? LocalizationManager.instance.GetText(title) : title;
            // An empty description is shown as-is and never passed to localization, while the
            // title always is when translate is true.
            this.desc.text = translate && desc != string.Empty ? LocalizationManager.instance.GetText(desc) : desc;

            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            // The size includes local scale, so a scaled panel is clamped by its on-screen size.
            float panelWidth = panelSizeRT.rect.width * panelSizeRT.localScale.x;
            float panelHeight = panelSizeRT.rect.height * panelSizeRT.localScale.y;

            Vector2 targetPosition = new Vector2(position.x + offset.x, position.y + offset.y);
            // The clamp keeps half the panel size from each edge; e.g. a 200-wide panel on a 1920
            // screen keeps x between 100 and 1820.
            targetPosition.x = Mathf.Clamp(targetPosition.x, panelWidth / 2, screenSize.x - panelWidth / 2);
            targetPosition.y = Mathf.Clamp(targetPosition.y, panelHeight / 2, screenSize.y - panelHeight / 2);

            rectTransform.position = new Vector3(targetPosition.x, targetPosition.y, position.z);

            // Alpha is reset to 0 so each show fades in from fully transparent over animSpeed
            // seconds.
            canvasGroup.alpha = 0;
             
            LeanTween.cancel(panel);
            LeanTween.alphaCanvas(canvasGroup, 1, animSpeed);
        }
        public void HidePanel()
        {
            if (panel == null)
            {
                return;
            }
            panel.SetActive(false);
        }
    }
}
