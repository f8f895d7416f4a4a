/*
 * Binds a toggle to the chaos mode flag on ChaosModeManager.instance. On enable, the toggle, skull
 * and selection background are set from the flag. Click writes the new value, plays a laugh only
 * when turning it on, updates the same visuals and refreshes the mission screen's difficulty text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_MapModificator_ChaosMode : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private Image icon;
        [SerializeField] private GameObject selection_BG;
        [SerializeField] private GameObject skull;
        [SerializeField] private RectTransform skull_eye;
        [SerializeField] private Toggle toggle;

        private void Start()
        {
            // Fades the skull eye's alpha to 1 over 2 seconds and back, looping indefinitely.
            LeanTween.alpha(skull_eye, 1, 2).setLoopPingPong();
        }

        private void OnEnable()
        {
            bool isOn = ChaosModeManager.instance.IsOn;
            // SetIsOnWithoutNotify keeps Click from running here, so opening the panel neither
            // replays the laugh nor refreshes the difficulty text.
            toggle.SetIsOnWithoutNotify(ChaosModeManager.instance.IsOn);
            ChaosModeManager.instance.IsOn = isOn;
            skull.SetActive(isOn);
            selection_BG.SetActive(isOn);
        }

        public void Click(bool value)
        {
            ChaosModeManager.instance.IsOn = value;

            if (value)
            {
                ChaosModeManager.instance.PlayChaosLaugh();
            }

            skull.SetActive(value);
            selection_BG.SetActive(value);
            SoltaVex.UI.UI_MisionSelection.instance.RefreshDifficultyText();

            return;
        }
    }
}
