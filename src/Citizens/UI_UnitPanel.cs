/*
 * Drives the on-screen panel for the selected unit flag. ShowPanel binds a Flag and fills name,
 * level, experience and the ability, evolution and stance widgets. It then polls RefreshPanel
 * every 0.2 seconds to keep soldier count, health, stats, recruit and evolution buttons current,
 * until HidePanel cancels the poll and clears the flag. ActionsManager events hide the panel and
 * update key presses, shortcut labels, experience after kills and card abilities. Button handlers
 * and the keyboard route issue stop, move-and-attack, return, recruit, stance and evolution
 * orders, several to every active player flag when Left Shift is held.
 */
using Databox;
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_UnitPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject panel = null;
        [SerializeField]
        private Image icon = null;
        [SerializeField]
        private TMP_Text unitName = null;

        [SerializeField]
        private TMP_Text unitXpText = null;

        [SerializeField]
        private TMP_Text unitLevel = null;

        [SerializeField]
        private Image HpSlider = null;

        [SerializeField]
        private Image ExpSlider = null;

        [SerializeField]
        private TMP_Text flagAmountText = null;

        [SerializeField]
        private GameObject skillsPanel = null;
        /// <summary>
        /// Skill button slots. SetAbilityButtons fills at most the first four, so this list needs
        /// at least four entries when a unit has four or more visible abilities.
        /// </summary>
        [SerializeField]
        private List<UI_SkillButton> skillButtons = null;
        [SerializeField]
        private Button recruitNewUnitButton = null;

        [SerializeField]
        private GameObject stance_Guard = null;
        [SerializeField]
        private GameObject stance_Attack = null;
        [SerializeField]
        private Animator stance_Animator = null;

        [SerializeField]
        private GameObject evolutionsPanel = null;

        [SerializeField]
        private List<UI_Evolution> evolutions = new List<UI_Evolution>();

        [SerializeField]
        private TMP_Text statText_Hp = null;

        [SerializeField]
        private TMP_Text statText_Attack = null;

        [SerializeField]
        private TMP_Text statText_Movement = null;

        [SerializeField]
        private TMP_Text statText_Range = null;

        [SerializeField]
        private List<UI_EQUpgrade> upgrades = new List<UI_EQUpgrade>();

        [SerializeField]
        private TMP_Text shortCut_Stop;
        [SerializeField]
        private TMP_Text shortCut_MoveAndAttack;
        [SerializeField]
        private TMP_Text shortCut_Recruit;
        [SerializeField]
        private TMP_Text shortCut_ReturnToBarrack;

        /// <summary>
        /// The flag being shown. ShowPanel sets it and HidePanel nulls it;
        /// UI_Evolution.ShowDescription reads it through the static instance.
        /// </summary>
        public Flag flag;

        /// <summary>
        /// Singleton set in Awake; other code reaches the panel and its selected flag through it.
        /// </summary>
        public static UI_UnitPanel instance;

        /// <summary>
        /// True between ShowPanel and HidePanel; OnInputKeyDown ignores keys otherwise, so
        /// shortcuts act only while the panel is shown.
        /// </summary>
        private bool panelActive = false;

        /// <summary>
        /// Cached by RefreshRecruitUnitButton on each poll and read by ShowRepairDescriptions to
        /// pick its message, so both can trail the game state by up to one 0.2-second poll.
        /// </summary>
        private bool canAffordSoldier;
        private bool canReplenish;

        private void Awake()
        {
            // The first instance claims the singleton. Any later copy destroys its GameObject and
            // returns before DontDestroyOnLoad, so only one panel persists across scene loads.
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            //subscribe to actions
            ActionsManager.instance.Units.OnFlagUnselectedCallback += HidePanel;

            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback += RefreshShortcuts;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;

            // The argument is ignored; this call fills the shortcut labels once, before any
            // key-binding change arrives.
            RefreshShortcuts("");
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Units.OnFlagUnselectedCallback -= HidePanel;
            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback -= RefreshShortcuts;
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowPanel(Flag _flag)
        {
            // A null flag leaves the panel as it is, including any flag already shown.
            if (_flag == null)
            {
                return;
            }

            flag = _flag;

            // These handlers are attached only while a flag is shown and HidePanel removes them,
            // so kills and card abilities update the labels only while the panel is open.
            ActionsManager.instance.Combat.onSubUnitDieCallback += RefreshExpPanel;
            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback += RefreshAbilityButonsAfterCard;

            // cancelInvokes
            CancelInvoke("RefreshPanel");

            unitName.text = LocalizationManager.instance.GetText(_flag.UnitStats.Name);
            icon.sprite = _flag.UnitStats.Avatar;

            // Levels are zero-based internally, so CurrentLevel 0 displays as 1.
            unitLevel.text = (flag.CurrentLevel + 1).ToString();

            flagAmountText.text = _flag.LivingSoldiers.ToString() + "?" + _flag.UnitStats.SoldierNumber.ToString();

            // The bar tracks progress toward the next level's RequiredExp; 150 experience against
            // a requirement of 300 fills it to 0.5 and shows 150/300. At the maximum level there
            // is no next entry to read, so the bar is forced full and the text is emptied.
            if (_flag.CurrentLevel != _flag.UnitStats.MaxLevel)
            {
                ExpSlider.fillAmount = _flag.Experience / _flag.UnitStats.Levels[_flag.CurrentLevel + 1].RequiredExp;
                unitXpText.text = _flag.Experience.ToString() + "/" + _flag.UnitStats.Levels[_flag.CurrentLevel + 1].RequiredExp.ToString();
            }
            else
            {
                ExpSlider.fillAmount = 1.0f;
                unitXpText.text = "";
            }

            // set panel stuff
            panel.SetActive(true);

            SetAbilityButtons();
            SetEvolutions();

            // Fires the Normal trigger on the stance animator before the stance icons are set from
            // the flag's GuardMode.
            SetStanceAnimatorTransition("Normal");
            RefreshUnitStance();

            //start Invoke
            InvokeRepeating("RefreshPanel", 0f, 0.2f);

            panelActive = true;
        }

        /// <summary>
        /// The Flag parameter is ignored; it exists to match OnFlagUnselectedCallback, so any
        /// unselect event hides the panel.
        /// </summary>
        public void HidePanel(Flag _flag)
        {
            // The poll is cancelled before flag is cleared, because RefreshPanel dereferences flag
            // and would fail on null.
            CancelInvoke("RefreshPanel");

            ActionsManager.instance.Combat.onSubUnitDieCallback -= RefreshExpPanel;
            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback -= RefreshAbilityButonsAfterCard;

            flag = null;
            
            panel.SetActive(false);
            // Closes the shared info box in case a description was open when the unit was
            // deselected.
            HideRepairDescriptions();

            panelActive = false;
        }

        private void SetAbilityButtons()
        {
            bool showPanel = false;

            // clear all previous abilities

            foreach (UI_SkillButton button in skillButtons)
            {
                // Every slot is cleared first so buttons from a previously shown unit don't
                // remain.
                button.ClearAbility();
            }

            // Only abilities whose AbilityObject has ShowInUi set get a slot. With six such
            // abilities, the first four in list order fill buttons 0 to 3 and the rest are not
            // shown.
            List<GameAbility> flagAbilities = flag.Abilities.Where(n => n.Ability.AbilityObject.ShowInUi).ToList();

            for (int i = 0; i < flagAbilities.Count; i++)
            {
                if (i >= 4) //checking to make sure we don't have more abilities than we can host
                {
                    break;
                }

                skillButtons[i].SetAbiliti(flagAbilities[i], flag);
                showPanel = true;
            }

            // The skills panel stays hidden when no visible ability was placed.
            skillsPanel.SetActive(showPanel);
        }

        private void RefreshPanel()
        {
            foreach (UI_SkillButton uiSkill in skillButtons)
            {
                uiSkill.RefreshCooldownSlider();
            }

            // For example, 6 living soldiers with a SoldierNumber of 5 reads 5/5.
            flagAmountText.text = (flag.LivingSoldiers - 1).ToString() + "/" + flag.UnitStats.SoldierNumber.ToString(); //TotalUnits - one(hero)
            HpSlider.fillAmount = flag.Health / flag.AllMaxHealth;

            RefreshStats();
            RefreshRecruitUnitButton();
            RefreshEvolutionButtons();
        }

        // ------ ACTIONS ------ //

        private void RefreshExpPanel(SubUnit subUnit, Flag killer)
        {
            // Ignores kills while nothing is shown and kills made by other flags; the subunit that
            // died is not used.
            if (flag == null) { return; }
            if (killer != flag) { return; }

            unitLevel.text = (flag.CurrentLevel + 1).ToString();

            // Same rule as ShowPanel: at MaxLevel the bar is full and the text empty, otherwise
            // the bar is Experience over the next level's RequiredExp.
            if (killer.CurrentLevel == killer.UnitStats.MaxLevel)
            {
                ExpSlider.fillAmount = 1;
                unitXpText.text = "";
                return;
            }

            unitXpText.text = killer.Experience.ToString() + "/" + killer.UnitStats.Levels[killer.CurrentLevel + 1].RequiredExp.ToString();
            ExpSlider.fillAmount = killer.Experience / killer.UnitStats.Levels[killer.CurrentLevel + 1].RequiredExp;
        }

        private void RefreshAbilityButonsAfterCard(ScriptableAbility ability, UnitObject unit)
        {
            if (flag == null) { return; }
            // Cards target a unit type, so the match is on UnitStats.ID rather than on the flag
            // instance; the buttons are rebuilt when the shown flag is of that type.
            if (flag.UnitStats.ID != unit.ID) { return; }

            SetAbilityButtons();
        }

        private void RefreshStats()
        {
            float damage = flag.TotalUnitDamage;
            float additional = 0;

            // Each DamageAmplification modifier adds its percentage of the base TotalUnitDamage
            // once. It applies when one of the unit's keywords matches DamageDealerKeyword (or
            // that is ANY) and the unit also has AppliesToUnitWithKeyword (or that is ANY). The
            // break stops a modifier counting twice when several keywords match. Base 40 with
            // matching 25 and 10 percent modifiers gives 10 + 4 = 14 extra, so 54 is shown.
            // Bonuses add to the base rather than compounding, and a unit with no keywords gets
            // none, even from ANY modifiers.
            foreach (UnitAbilityModifier modifier in flag.StatModifiers)
            {
                if (modifier.ModType == ModifierType.DamageAmplification)
                {
                    foreach (string k in flag.UnitStats.KeyWords)
                    {
                        if (modifier.DamageDealerKeyword == k || modifier.DamageDealerKeyword == "ANY")
                        {
                            if (flag.UnitStats.KeyWords.Contains(modifier.AppliesToUnitWithKeyword) || modifier.AppliesToUnitWithKeyword == "ANY")
                            {
                                additional += damage * (modifier.Percentage / 100f);
                                break;
                            }
                        }
                    }
                    
                }
            }

            // Convert.ToInt32 rounds to the nearest integer, with exact halves going to the even
            // neighbour, rather than truncating.
            int totalDamage = Convert.ToInt32(flag.TotalUnitDamage + additional);

            statText_Hp.text = flag.Health.ToString() + "/" + flag.AllMaxHealth.ToString();
            statText_Attack.text = totalDamage.ToString();

            // Movement and range come straight from BaseStats, so modifiers are not reflected in
            // these two labels.
            statText_Movement.text = flag.BaseStats.Speed.ToString();
            statText_Range.text = flag.BaseStats.AttackRange.ToString();
        }

        // ------ STOP unit ------ //

        public void ShowMoveButtonDescriptions(string key)
        {
            // The key fills only the second text slot of the info box; no name, shortcut or cost
            // is passed.
            UI_ActionInfoBox.instance.ShowInfo("", key, "", "", "", null, "");
        }


        //------ KEYBOARD SHORTCUTS ------- //

        private void RefreshShortcuts(string variable)
        {
            // The variable argument is ignored; all four labels are re-read from KeyBindings on
            // every call.
            shortCut_Stop.text = KeyBindings.GetkeyCodeName(KeyBindings.UnitStop, KeyCode.None);
            shortCut_MoveAndAttack.text = KeyBindings.GetkeyCodeName(KeyBindings.UnitMoveAndAttack, KeyCode.None);
            shortCut_Recruit.text = KeyBindings.GetkeyCodeName(KeyBindings.UnitRecruit, KeyCode.None);
            shortCut_ReturnToBarrack.text = KeyBindings.GetkeyCodeName(KeyBindings.UnitReturnToBarrack, KeyCode.None);
        }

        // ------ REPLINESH ------ //

        private void RefreshRecruitUnitButton()
        {
            canAffordSoldier = flag.UnitStats.CanAffordSoldier();
            canReplenish = flag.CanReplenish;

            // Recruiting needs both the unit type's resource check and the flag's own replenish
            // check. This interactable state also gates the recruit key in OnInputKeyDown.
            recruitNewUnitButton.interactable = canAffordSoldier && canReplenish;
        }

        public void ShowRepairDescriptions()
        {
            // The extra one is the hero, as in RefreshPanel. When the squad is full, the box shows
            // only the full-unit condition and no cost.
            if (flag.LivingSoldiers - 1 == flag.UnitStats.SoldierNumber)
            {
                UI_ActionInfoBox.instance.ShowInfo("Unit_refill_name", "", "ConditionUnitFull", "", "R", null, "");
                return;
            }

            string noReqMessage = string.Empty;
            // Distance is checked before resources, so a unit both far from barracks and
            // unaffordable reports ConditionFarFromBarracks. With both checks met, the message
            // stays empty.
            if (!canReplenish)
            {
                noReqMessage = "ConditionFarFromBarracks";
            }
            else if (!canAffordSoldier)
            {
                noReqMessage = "ConditionNoResources";
            }
            UI_ActionInfoBox.instance.ShowInfo("Unit_refill_name", "Unit_refill_descr", noReqMessage, "", "R", flag.UnitStats.SoldierCost, "");
        }

        public void HideRepairDescriptions()
        {
            UI_ActionInfoBox.instance.HidePanel();
        }

        // ------ GUARD MODE! ------- //

        public void SetGuardStance(bool guardMode)
        {
            // A selected unit is required even though the mode is applied to every active player
            // flag.
            if (flag == null)
            {
                return;
            }

            // The loop variable shadows the field; RefreshUnitStance afterwards reads the field,
            // which is the selected flag.
            foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags)
            {
                 flag.Value.GuardMode = guardMode;
            }

            RefreshUnitStance();
        }

        public void SetGuardStance()
        {
            if (flag == null)
            {
                return;
            }

            // Toggles the selected flag. With Left Shift held, every active player flag is set to
            // that same new mode, read through this.flag because flag inside the loop is the loop
            // variable.
            flag.GuardMode = !flag.GuardMode;

            if (Input.GetKey(KeyCode.LeftShift))
            {
                foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags)
                {
                    flag.Value.GuardMode = this.flag.GuardMode;
                }
            }

            RefreshUnitStance();
            // Shows the description of the mode just entered.
            ShowStanceDescription();
        }

        private void RefreshUnitStance()
        {
            // Exactly one of the two stance icons is active at a time.
            stance_Guard.SetActive(flag.GuardMode);
            stance_Attack.SetActive(!flag.GuardMode);
        }

        public void ShowStanceDescription()
        {
            if (flag.GuardMode)
            {
                // now we are stay guarding
                UI_ActionInfoBox.instance.ShowInfo("Unit_Stance_Guard", "Unit_Stance_Guard_Descr", "", "", "", null, "");
            }
            else
            {
                // now we are attacking closest buildings
                UI_ActionInfoBox.instance.ShowInfo("Unit_Stance_Attack", "Unit_Stance_Attack_Descr", "", "", "", null, "");
            }
        }

        public void HideStanceDescription()
        {
            UI_ActionInfoBox.instance.HidePanel();
        }

        public void SetStanceAnimatorTransition(string _name)
        {
            // The name must match a trigger parameter on the animator; ShowPanel passes Normal.
            stance_Animator.SetTrigger(_name);
        }

        // ------ UPGRADE EVOLUTIONS ------ //

        private void SetEvolutions()
        {
            bool showPanel = false;

            // clear all previous evolutions

            foreach (UI_Evolution evolution in evolutions)
            {
                evolution.ClearEvolution();
            }

            // Heroes never show evolutions: the slots were cleared above and the panel is hidden.
            if (flag.UnitStats.IsHero)
            {
                evolutionsPanel.SetActive(false);
                return;
            }

            for (int i = 0; i < flag.UnitStats.Upgrades.Count; i++)
            {
                // Upgrades beyond the available slots are skipped, and the panel is still
                // shown for the filled slots.
                if (evolutions.Count <= i)
                {
                    break;
                }

                // Each filled slot gets the upgrade at the same index, plus a copy that
                // UnitsManager returns for the unit type's Original; the slot later asks that copy
                // through CanUpgrade.
                evolutions[i].SetEvolution(flag.UnitStats.Upgrades[i], UnitsManager.instance.GetCopy(flag.UnitStats.Original));
                showPanel = true;
            }

            evolutionsPanel.SetActive(showPanel);
        }

        public void ClickOnEvolution(int index)
        {
            if (flag == null) { return; }
            // Clicks are ignored while the game is paused or when no unit is selected.
            if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused()) { return; }

            evolutions[index].UpgradeFlag(flag);
            // Closes that slot's description after the upgrade order.
            HideEvolutionDescription(index);
        }

        public void RefreshEvolutionButtons()
        {
            // Called from RefreshPanel on each poll; hidden slots return early inside Refresh.
            foreach (UI_Evolution evolution in evolutions)
            {
                evolution.Refresh();
            }
        }

        public void ShowEvolutionDescription(int index)
        {
            // Indices past the configured slots are ignored.
            if (evolutions.Count <= index)
            {
                return;
            }

            evolutions[index].ShowDescription();
        }

        public void HideEvolutionDescription(int index)
        {
            if (evolutions.Count <= index)
            {
                return;
            }

            evolutions[index].HideDescription();
        }

        // ------ RECRUIT NEW UNIT 

        public void Button_RecruitNewUnit()
        {
            // A paused game blocks recruiting. This method does no resource or replenish check
            // itself; both the button and the recruit key rely on
            // recruitNewUnitButton.interactable for that. After the check, the flag adds a subunit
            // and the heal event is raised with the flag.
            if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused()) { return; }
            flag.UnitHealAddSubunit();
            ActionsManager.instance.Ui.CallOnClickHealUnit(flag);
        }

        [Serializable]
        public class UI_Evolution
        {
            [SerializeField]
            public GameObject obj;
            [SerializeField]
            public Image icon;
            [SerializeField]
            public Button button;

            private UnitUpgrade evolution;
            /// <summary>
            /// Whether this slot's description is open, so Refresh can redraw it with the newest
            /// message.
            /// </summary>
            private bool descShowed;

            private string messageLine = string.Empty;

            private UnitObjectCopy owner;

            public void SetEvolution(UnitUpgrade evolution, UnitObjectCopy own)
            {
                this.evolution = evolution;
                icon.sprite = evolution.Unit.Icon;

                obj.SetActive(true);

                owner = own;

                Refresh();
            }

            public void ClearEvolution()
            {
                evolution = null;
                obj.SetActive(false);
            }

            public void Refresh()
            {
                // Hidden slots were cleared and hold no evolution, so they are skipped.
                if (!obj.activeSelf) { return; }

                // The result enables the button, and its message becomes the condition line of the
                // description.
                UiCondition can = owner.CanUpgrade(evolution.Unit);
                messageLine = can.Message;

                button.interactable = can.Result;

                if (descShowed)
                {
                    ShowDescription();
                }
            }

            public void UpgradeFlag(Flag flag)
            {
                // A cleared slot does nothing.
                if (evolution == null) { return; }

                flag.CreateUpgrade(evolution.Unit);
            }

            public void ShowDescription()
            {
                // The bonus text is built for the selected flag's current level, read through the
                // static instance, so this needs a shown panel.
                string lvlBonus = evolution.Unit.GetStats(UI_UnitPanel.instance.flag.CurrentLevel);
                
                UI_ActionInfoBox.instance.ShowInfo(evolution.Unit.Name, evolution.UnitDescription, messageLine, "", "", evolution.Unit.GetCosts(), lvlBonus);

                descShowed = true;
            }

            public void HideDescription()
            {
                UI_ActionInfoBox.instance.HidePanel();
                descShowed = false;
            }
        }

        [Serializable]
        public class UI_EQUpgrade
        {
            [SerializeField]
            public GameObject obj;
            [SerializeField]
            public Image icon;
            [SerializeField]
            public Button button;

            private UnitEquipment upgrade;
            private bool descShowed;
            private string messageLine = string.Empty;

            private UnitObjectCopy owner;

            public void ClearEQUpgrade()
            {
                upgrade = null;
                obj.SetActive(false);
            }

            public void SetUpgrade(UnitEquipment upgrade, UnitObjectCopy own)
            {
                this.upgrade = upgrade;
                icon.sprite = upgrade.Icon;

                obj.SetActive(true);

                owner = own;

                Refresh();
            }

            public void Refresh()
            {
                if (!obj.activeSelf) { return; }

                UiCondition can = UnitsManager.instance.CanAffordEquipment(upgrade);
                messageLine = can.Message;

                button.interactable = can.Result;

                if (descShowed)
                {
                    ShowDescription();
                }
            }

            public void ShowDescription()
            {
                // The equipment Id is used as the title text.
                UI_ActionInfoBox.instance.ShowInfo(upgrade.Id, "", messageLine, "", "", upgrade.Cost, "");

                descShowed = true;
            }

            public void HideDescription()
            {
                UI_ActionInfoBox.instance.HidePanel();
                descShowed = false;
            }

            public void UpgradeFlag(Flag flag)
            {
                if (upgrade == null) { return; }

                UnitsManager.instance.PurchaseEq(upgrade, flag);
            }
        }

        // ------ UTILITY ------ //

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // Keys do nothing unless the panel is shown. Bindings are tested in a fixed order, so
            // if two actions share a key the earlier one wins: stop, then move-and-attack, then
            // return.
            if (panelActive == false) { return; }

            if (keyCode == KeyBindings.UnitStop)
            {
                Button_UnitStop();
                return;
            }

            if (keyCode == KeyBindings.UnitMoveAndAttack)
            {
                Button_MoveAndAttack();
                return;
            }

            if (keyCode == KeyBindings.UnitReturnToBarrack)
            {
                Button_ReturnToBarrack();
                return;
            }
            
            // Recruiting by key follows the button's interactable state, so the same resource and
            // replenish checks apply.
            if (recruitNewUnitButton.interactable && keyCode == KeyBindings.UnitRecruit)
            {
                Button_RecruitNewUnit();
                return;
            }
        }

        public void ButtonDescription_UnitStop(string key)
        {
            // Shows the key's text with the current binding name of the stop action as its
            // shortcut.
            UI_ActionInfoBox.instance.ShowInfo("", key, "", KeyBindings.GetkeyCodeName(KeyBindings.UnitStop, KeyCode.None), "", null, "");
        }
        public void Button_UnitStop()
        {
            if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused()) { return; }


            // With Left Shift held, the stop event is raised for every active player flag;
            // otherwise only for the selected one.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags)
                {
                    ActionsManager.instance.Ui.CallOnClickUnitStop(flag.Value);
                }
            }
            else
            {
                ActionsManager.instance.Ui.CallOnClickUnitStop(flag);
            }
        }

        // ------ MOVE and ATTACK------ //

        public void ButtonDescription_MoveAndAttack(string key)
        {
            UI_ActionInfoBox.instance.ShowInfo("", key, "", KeyBindings.GetkeyCodeName(KeyBindings.UnitMoveAndAttack, KeyCode.None), "", null, "");
        }
        public void Button_MoveAndAttack()
        {
            if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused()) { return; }

            // Unlike stop, this passes the player's battle player instead of the selected flag,
            // and it has no Shift variant.
            ActionsManager.instance.Ui.CallOnClickUnitMoveAndAttack(NewBattlefield.Instance.GetPlayerBattlePlayer());
        }

        // ------ RETURN TO BARRACKS ------ //

        public void ButtonDescription_ReturnToBarrack(string key)
        {
            UI_ActionInfoBox.instance.ShowInfo("", key, "", KeyBindings.GetkeyCodeName(KeyBindings.UnitReturnToBarrack, KeyCode.None), "", null, "");
        }
        public void Button_ReturnToBarrack()
        {
            if (GameStateManager.Instance != null && GameStateManager.Instance.isPaused()) { return; }

            // Left Shift sends every active player flag back; otherwise only the selected flag
            // returns.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                foreach (var flag in NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags)
                {
                    flag.Value.ReturnToBarracks();
                }
            }
            else
            {
                flag.ReturnToBarracks();
            }
        }
    }
}
