/*
 * Shows a small info panel for the unit (Flag) or Building the player last picked, as a scene-wide
 * singleton. ShowPanel_Unit and ShowPanel_Building each clear the other target, cancel its refresh
 * loop, switch on the matching stats sub-panel and start a refresh that repeats every 0.2 seconds.
 * As a result, flag and building are never both set. A refresh hides the panel once its target
 * field is null, and HidePanel clears both targets and both loops. A building's range display is
 * turned on during its refresh and off whenever it stops being the target.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_MiniUnitPanel : MonoBehaviour
    {
        public static UI_MiniUnitPanel instance;
        [SerializeField] private GameObject panel;

        [SerializeField] private Image icon;
        public Flag flag;
        public Building building;
        [SerializeField] private TMP_Text unitName;
        [SerializeField] private Image HpSlider;

        [SerializeField] private GameObject unitStatsPanel;
        [SerializeField] private TMP_Text statText_Hp;
        [SerializeField] private TMP_Text statText_Attack;
        [SerializeField] private TMP_Text statText_Movement;
        [SerializeField] private TMP_Text statText_Range;
        [SerializeField] private TMP_Text tagsText;

        [SerializeField] private GameObject buildingStatsPanel;
        [SerializeField] private List<UIBuildingStats> uiBuildingStats;

        [SerializeField] private GameObject modsPanel;
        [SerializeField] private TMP_Text modsText_Names;
        [SerializeField] private TMP_Text modsText_Sprites;
        [SerializeField] private TMP_Text modsText_Values;

        /// <summary>
        /// Keeps the first instance; any later copy destroys its whole GameObject.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        public void ShowPanel_Unit(Flag flag)
        {
            // Clicks that land on UI leave the current selection unchanged.
            if (RaycastManager.PointerOverGameObject)
            {
                return;
            }

            if (this.flag == flag)
            {
                //uz zobrazujeme
                return;
            }

            // The old building's range display is hidden before the reference is dropped, because
            // that reference is the only way to reach it.
            if (building != null)
            {
                building.BuildingFlag.HideRangeInfo();
            }
            building = null;
            CancelInvoke(nameof(RefreshValues_Building));

            this.flag = flag;
            panel.SetActive(true);
            unitStatsPanel.SetActive(true);
            buildingStatsPanel.SetActive(false);
            SetValues_Unit();

            CancelInvoke(nameof(RefreshValues_Unit));
            // A delay of 0 runs the first refresh at once, then every 0.2 seconds until cancelled.
            InvokeRepeating(nameof(RefreshValues_Unit), 0, 0.2f);
        }

        private void SetValues_Unit()
        {
            // The name comes from the entry for the current level and is set once per selection,
            // not on every refresh.
            unitName.text = LocalizationManager.instance.GetText(flag.UnitStats.Levels[flag.CurrentLevel].UnitName);
        }

        private void RefreshValues_Unit()
        {
            // The field is cleared by HidePanel or by selecting a building, and this check then
            // ends the loop.
            if (flag == null)
            {
                HidePanel();
                return;
            }

            // Enemies are measured against their starting health, the player's own units against
            // AllMaxHealth.
            HpSlider.fillAmount = flag.IsEnemy() ? flag.Health / flag.StartHealth : flag.Health / flag.AllMaxHealth;
            statText_Hp.text = flag.Health.ToString() + "/" + flag.AllMaxHealth.ToString();

            float baseDamage = flag.TotalUnitDamage;
            float extraDamage = 0f;

            // Adds a bonus for each damage amplification modifier whose dealer keyword is one of
            // the unit's keywords or "ANY" and whose target keyword is "ANY". The break counts
            // each modifier at most once, and every bonus is a percentage of the same base, so
            // bonuses add rather than compound: base 40 with 25% and 10% gives 40 + 10 + 4 = 54.
            foreach (UnitAbilityModifier statModifier in flag.StatModifiers)
            {
                if (statModifier.ModType == ModifierType.DamageAmplification)
                {
                    foreach (string attackerKeyword in flag.UnitStats.KeyWords)
                    {
                        if (statModifier.DamageDealerKeyword == attackerKeyword || statModifier.DamageDealerKeyword == "ANY")
                        {
                            if (statModifier.AppliesToUnitWithKeyword == "ANY")
                            {
                                float damageIncrease = baseDamage * (statModifier.Percentage / 100f);
                                extraDamage += damageIncrease;
                                break;
                            }
                        }
                    }

                }
            }

            // Convert.ToInt32 rounds to the nearest integer and sends halves to even, so 54.5
            // becomes 54.
            int totalAmplifiedDmg = Convert.ToInt32(flag.TotalUnitDamage + extraDamage);
            statText_Attack.text = totalAmplifiedDmg.ToString();

            statText_Movement.text = flag.BaseStats.Speed.ToString();
            statText_Range.text = flag.BaseStats.AttackRange.ToString();

            var flagInfo = flag.GetFlagInfo();
            tagsText.text = flagInfo.GetTags();

            var mods = flagInfo.GetMods();
            modsText_Names.text = mods.Item1;
            modsText_Sprites.text = mods.Item2;
            modsText_Values.text = mods.Item3;

            // The mods block is shown only when the names string is not empty.
            modsPanel.SetActive(modsText_Names.text != string.Empty);
        }

        public void ShowPanel_Building(Building building)
        {
            if (RaycastManager.PointerOverGameObject)
            {
                return;
            }

            if (this.building == building)
            {
                //uz zobrazujeme
                return;
            }

            // The previous building's range display is turned off before it is replaced.
            if (this.building != null)
            {
                this.building.BuildingFlag.HideRangeInfo();
            }
            flag = null;
            CancelInvoke(nameof(RefreshValues_Unit));

            this.building = building;
            panel.SetActive(true);
            unitStatsPanel.SetActive(false);
            buildingStatsPanel.SetActive(true);
            SetValues_Building();

            CancelInvoke(nameof(RefreshValues_Building));
            InvokeRepeating(nameof(RefreshValues_Building), 0, 0.2f);
        }

        private void SetValues_Building()
        {
            unitName.text = LocalizationManager.instance.GetText(building.UnitObjectCopy.Levels[building.Level].UnitName);
        }

        private void RefreshValues_Building()
        {
            if (building == null)
            {
                HidePanel();
                return;
            }

            HpSlider.fillAmount = building.BuildingFlag.IsEnemy() ? building.BuildingFlag.Health / building.BuildingFlag.StartHealth : building.BuildingFlag.Health / building.BuildingFlag.AllMaxHealth;
            statText_Hp.text = building.BuildingFlag.Health.ToString() + "/" + building.BuildingFlag.AllMaxHealth.ToString();

            var bldData = building.GetWeaponData();

            // Runs on every refresh, so the range display stays on for as long as this building is
            // shown.
            building.BuildingFlag.ShowRangeInfo();

            // Weapon entries fill the stat rows in order; rows past the weapon count are hidden,
            // and weapons past the row count are not shown.
            for (int i = 0; i < uiBuildingStats.Count; i++)
            {
                if (i >= bldData.Count)
                {
                    uiBuildingStats[i].DisablePanel();
                    continue;
                }

                uiBuildingStats[i].SetBuildingStats(bldData[i]);
            }

            var flagInfo = building.BuildingFlag.GetFlagInfo();
            tagsText.text = flagInfo.GetTags();

            var mods = flagInfo.GetMods();
            modsText_Names.text = mods.Item1;
            modsText_Sprites.text = mods.Item2;
            modsText_Values.text = mods.Item3;

            modsPanel.SetActive(modsText_Names.text != string.Empty);
        }

        public void HidePanel()
        {
            // Range info is hidden before the reference is cleared, since the building is the only
            // way to reach it.
            if (building != null)
            {
                building.BuildingFlag.HideRangeInfo();
            }

            flag = null;
            building = null;
            CancelInvoke(nameof(RefreshValues_Unit));
            CancelInvoke(nameof(RefreshValues_Building));
            panel.SetActive(false);
        }

        /// <summary>
        /// One serializable row of building weapon stats, set up in the inspector as an item of
        /// uiBuildingStats.
        /// </summary>
        [Serializable]
        public class UIBuildingStats
        {
            [SerializeField] private GameObject panel;
            [SerializeField] private TMP_Text attackText, cooldownText, range;

            public void SetBuildingStats(WeaponData data)
            {
                // A null entry leaves the row as it was, neither shown nor updated.
                if (data == null)
                {
                    return;
                }

                panel.SetActive(true);

                attackText.text = data.Damage.ToString();
                cooldownText.text = data.Cooldown.ToString();
                // Range is shown as min-max, for example 2-6.
                range.text = data.MinRange.ToString() + "-" + data.MaxRange.ToString();
            }

            public void DisablePanel()
            {
                panel.SetActive(false);
            }
        }
    }
}
