/*
 * Runs one global-skill button during play. SetSkill binds a GlobalSkill, reads its cooldown and
 * resource state, and subscribes to skill-used, skill-cancelled, resource, key-binding and
 * key-down events on ActionsManager; OnDestroy removes these subscriptions. The button is usable
 * only when it is off cooldown and the skill has resources. Selecting it hands the skill to
 * GlobalSkillsManager and shows the selected frame until the skill is used or cancelled. After
 * use, the Cooldown coroutine counts down while the game is unpaused. Hovering shows the skill in
 * the shared info box, with a warning when it cannot be used.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.Citizens.UI
{
    public class UI_GlobalSkill : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GlobalSkill skill;

        [SerializeField] private string keyBindingsField;
        [SerializeField] private KeyCode shortcut;
        [SerializeField] private KeyCode primaryShortcut;
        /// <summary>
        /// Display text for the key combination, rebuilt by OnShortCutChange and passed to the info
        /// box.
        /// </summary>
        private string shortcutText;

        [Header("UI")]
        [SerializeField] private GameObject panel;
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private Image cooldownImage;
        [SerializeField] private TMP_Text cooldownText;
        [SerializeField] private GameObject selectedFrame;


        private bool isCooldown;
        /// <summary>
        /// Seconds remaining; the full length, cooldown, is copied from the skill in SetSkill.
        /// </summary>
        private float cooldownTimer;
        private float cooldown;

        private bool hasResources;
        private bool isActive;


        private void Start()
        {
            OnShortCutChange(keyBindingsField);
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Combat.onGlobalSkillUsedCallback -= OnGlobalSkillUsed;
            ActionsManager.instance.GlobalSkills.OnGlobalSkillCancelledCallback -= OnGlobalSkillCancelled;
            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback -= OnShortCutChange;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
            ActionsManager.instance.Resources.OnResourceChangeCallBack -= CheckResources;
        }

        public void SetSkill(GlobalSkill skill)
        {
            if (skill == null)
                return;

            this.skill = skill;
            icon.sprite = skill.Icon;
            panel.SetActive(true);

            cooldown = skill.Cooldown;
            hasResources = skill.HasResources();
            CheckInteractable();


            ActionsManager.instance.Combat.onGlobalSkillUsedCallback += OnGlobalSkillUsed;
            ActionsManager.instance.GlobalSkills.OnGlobalSkillCancelledCallback += OnGlobalSkillCancelled;
            ActionsManager.instance.Resources.OnResourceChangeCallBack += CheckResources;
            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback += OnShortCutChange;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;


        }




        private void CheckInteractable()
        {
            button.interactable = !isCooldown && hasResources;
        }

        public void SelectSkill()
        {
            // These checks repeat the button's interactable rule, so a key press cannot select a
            // skill the button would refuse.
            if (isCooldown)
                return;

            if (!hasResources)
                return;

            GlobalSkillsManager.instance.SelectSkill(skill);
            activeSelectedFrame(true);
        }



        public void OnPointerEnter(PointerEventData eventData)
        {
            string Warning = "";
            // Cooldown takes precedence: a skill that is cooling down and short of resources shows
            // only the cooldown key.
            if (isCooldown)
            {
                Warning = "ConditionCooldown";
            }
            else if (!hasResources)
            {
                Warning = "ConditionNoResources";
            }

            UI_ActionInfoBox.instance.ShowInfo(skill.Name, skill.Description, Warning, "", shortcutText, skill.Cost, "");
        }


        public void OnPointerExit(PointerEventData eventData)
        {
            UI_ActionInfoBox.instance.HidePanel();
        }

        private void OnGlobalSkillUsed(GlobalSkill globalSkill)
        {
            // Every button hears every skill use, so each one reacts only to its own skill.
            if (globalSkill != skill)
                return;

            StartCoroutine("Cooldown");
            activeSelectedFrame(false);
        }

        private void OnGlobalSkillCancelled()
        {
            activeSelectedFrame(false);
        }

        private void activeSelectedFrame(bool active)
        {
            selectedFrame.SetActive(active);
        }

        private void CheckResources(SoltaVex.Citizens.Resources.PlayerResource playerResource, int amount)
        {
            // Only changes to the resource named Mana_res_name trigger a recheck; other resources
            // are ignored.
            if (playerResource.Name != "Mana_res_name") { return; }
            hasResources = skill.HasResources();
            CheckInteractable();
        }

        private IEnumerator Cooldown()
        {
            cooldownTimer = cooldown;
            isCooldown = true;
            cooldownImage.fillAmount = 1;
            icon.color = Color.gray;
            CheckInteractable();
            SetCooldownText();
            // Ticks every 0.05 s but counts down only while the game is not paused, so a 3 s
            // cooldown takes 60 unpaused ticks. Fill is remaining over total; 1.5 s of 3 s gives
            // 0.5.
            while (isCooldown)
            {
                yield return new WaitForSeconds(0.05f);
                if (!GameStateManager.Instance.Paused)
                {
                    cooldownTimer -= 0.05f;
                    cooldownImage.fillAmount = cooldownTimer / cooldown;
                    SetCooldownText();
                    if (cooldownTimer <= 0f)
                    {
                        isCooldown = false;
                        icon.color = Color.white;
                        CheckInteractable();
                        cooldownText.text = string.Empty;
                    }
                }
            }
        }

        private void SetCooldownText()
        {
            // One decimal place with an s suffix; 2.4 becomes "2.4s".
            cooldownText.text = string.Format("{0:0.0}s", cooldownTimer);
        }


        private void OnInputKeyDown(KeyCode keyCode)
        {
            if (keyCode != shortcut)
                return;

            if (GameStateManager.Instance.BlockShortcuts)
                return;

            // When a primary modifier key is bound, it must be held down together with the
            // shortcut key.
            if (primaryShortcut != KeyCode.None)
                if (!Input.GetKey(primaryShortcut))
                    return;

            SelectSkill();
        }

        private void OnShortCutChange(string fieldName)
        {
            // Whatever field name arrives, the binding is re-read for this button's own
            // keyBindingsField.
            shortcut = SettingsManager.Instance.GetKeyBinding(keyBindingsField);
            primaryShortcut = KeyBindings.GlobalSkill_Primary;
            shortcutText = KeyBindings.GetkeyCodeName(shortcut, primaryShortcut);
        }
    }
}
