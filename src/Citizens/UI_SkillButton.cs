/*
 * Drives one ability slot on the battle HUD. SetAbiliti binds an ability and the flag that casts
 * it, ClearAbility empties the slot, and RefreshCooldownSlider updates the fill and clickability
 * from the ability's state. The ability fires from a button click or from its key binding, which
 * is read at Start and reloaded whenever bindings change. Hovering shows a tooltip whose
 * description is formatted from the ability's property values.
 */
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_SkillButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [SerializeField] private GameObject iconObj;
        [SerializeField] private Image slider;
        [SerializeField] private TMP_Text shortcutText;

        private GameAbility ability;

        private Flag flag;

        [SerializeField] string keyBindingsField;
        [SerializeField] private KeyCode shortcut;
        [SerializeField] private KeyCode primaryShortcut;
        private string shortutDisplayText;

        private void Start()
        {
            OnShortCutChange(keyBindingsField);

            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback += OnShortCutChange;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback -= OnShortCutChange;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        /// <summary>
        /// The checks run in order: no ability, passive ability, not ready, game paused. A
        /// targetable ability is handed to the targeting manager with the casting flag; any other
        /// ability starts at once with a zero position and no target.
        /// </summary>
        public void UseAbility()
        {
            if (ability == null)
                return;
            if (ability.Ability.Type == AbilityType.Passive)
                return;
            if (ability.Ready)
            {
                if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused())
                    return;

                if (ability.Ability.IsTargetable)
                {
                    TargetingManager.Instance.StartTargetAbility(ability,flag);
                    return;
                }
                flag.StartAbility(ability, Vector3.zero, null, true, ability.Ability.CastOnEnable);      
            }
        }

        public void SetAbiliti(GameAbility ability, Flag flag)
        {
            panel.SetActive(true);
            this.ability = ability;
            this.flag = flag;
            iconObj.SetActive(true);
            icon.sprite = ability.Ability.AbilityObject.Icon;
            RefreshCooldownSlider();
            // Only active abilities show their key label, because UseAbility ignores passive ones.
            shortcutText.enabled = ability.Ability.Type == AbilityType.Active;
        }

        public void ClearAbility()
        {
            panel.SetActive(false);
            ability = null;
            iconObj.SetActive(false);
            slider.fillAmount = 0;
            shortcutText.enabled = true;
        }

        public void RefreshCooldownSlider()
        {
            if (ability == null)
                return;
            button.interactable = ability.Ready;
            // The fill is the current cooldown value divided by the full cooldown: 3 against 12
            // gives 0.25.
            slider.fillAmount = ability.Cooldown / ability.Ability.CooldownSeconds;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ability == null)
                return;
            // The localized description is a format string with placeholders {0} to {20}, so the
            // values array must hold at least 21 entries.
            float[] values = ability.Ability.AbilityObject.Properties.GetDescriptionValues();

            // Placeholder {20} takes the passive boost from the active hero-ability card, which
            // replaces whatever the property values held there.
            if(LocalizationManager.instance.GetText(ability.Ability.AbilityObject.Description).Contains("{20}"))
            {
                values[20] = GetPasiveValueFromAbility(ability.Ability.AbilityObject);
            }

            string desc = string.Format(LocalizationManager.instance.GetText(ability.Ability.AbilityObject.Description),
                values[0], values[1], values[2], values[3],
                values[4], values[5], values[6], values[7],
                values[8], values[9], values[10], values[11],
                values[12], values[13], values[14], values[15],
                values[16], values[17], values[18], values[19],
                values[20]);
            
            UI_ActionInfoBox.instance.ShowPanel(LocalizationManager.instance.GetText(ability.Ability.AbilityObject.Id), desc,shortutDisplayText);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.HidePanel();
        }


        /// <summary>
        /// Scans the active cards for the first hero-ability card that lists this ability and
        /// returns its multiplier as a percentage, so 0.15 gives 15. With no match it returns 0.
        /// </summary>
        public static float GetPasiveValueFromAbility(ScriptableAbility ability)
        {
            foreach (var item in CardSystem.CardsManager.instance.GetActiveCards)
            {
                if(item is CardSystem.Card_HeroAbility)
                {
                    CardSystem.Card_HeroAbility card = (CardSystem.Card_HeroAbility)item;
                    foreach (var abilityItem in card.Ability)
                    {
                        if(abilityItem==ability)
                        {
                            return card.MultiplierBoost*100;
                        }
                    }
                }
            }
            return 0;
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (ability == null)
                return;

            if (keyCode != shortcut)
                return;

            // Ignored while shortcuts are blocked, like the other battle shortcuts.
            if (GameStateManager.Instance.BlockShortcuts)
                return;

            if (primaryShortcut != KeyCode.None)
            {
                // When a modifier key is configured, the shortcut fires only while that key is
                // held.
                if (!Input.GetKey(primaryShortcut))
                    return;
            }

            UseAbility();
        }

        private void OnShortCutChange(string fieldName)
        {
            // The incoming field name is not used; every binding change reloads this button's own
            // field, so any change refreshes it.
            shortcut = SettingsManager.Instance.GetKeyBinding(keyBindingsField);
            primaryShortcut = KeyBindings.Skill_Primary;
            // The tooltip shows the full combination with the modifier, while the button label
            // shows only the main key.
            shortutDisplayText = KeyBindings.GetkeyCodeName(shortcut, primaryShortcut);
            shortcutText.text = KeyBindings.GetkeyCodeName(shortcut);
        }
    }
}
