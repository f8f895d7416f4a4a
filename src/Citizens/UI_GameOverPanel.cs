/*
 * Builds and shows the end-of-match summary. Start registers for the level-victory callback and
 * sets the localized defeat heading. If victory is reported later, SetVictoryText replaces that
 * heading, so the panel shows whichever result came last. ShowPanel freezes the game, then copies
 * map, combat, resource, hero and gold figures from the stats manager and other singletons into
 * the text and image fields before it activates the panel.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    public class UI_GameOverPanel : MonoBehaviour
    {
        [SerializeField] private GameObject panel;

        [SerializeField] private TMP_Text txt_MapName;
        [SerializeField] private TMP_Text txt_Defeat;
        [SerializeField] private TMP_Text txt_TimeSurvived;
        [SerializeField] private TMP_Text txt_EnemiesKilled;
        [SerializeField] private TMP_Text txt_TroopsLost;
        [SerializeField] private TMP_Text txt_BuildingsLost;
        [SerializeField] private TMP_Text txt_UnitsRecruited;
        [SerializeField] private TMP_Text txt_BuildingsBuilt;
        [SerializeField] private TMP_Text txt_WoodGathered;
        [SerializeField] private TMP_Text txt_StoneGathered;
        [SerializeField] private TMP_Text txt_IronGathered;
        [SerializeField] private TMP_Text txt_GoldTimeSurvived;
        [SerializeField] private TMP_Text txt_GoldLoot;
        [SerializeField] private TMP_Text txt_GoldBuilding;
        [SerializeField] private TMP_Text txt_GoldCaravans;
        [SerializeField] private TMP_Text txt_GoldOther;
        [SerializeField] private TMP_Text txt_GoldSpent;
        [SerializeField] private TMP_Text txt_GoldTotal;
        [SerializeField] private TMP_Text txt_HeroName;
        [SerializeField] private TMP_Text txt_HeroLevel;
        [SerializeField] private TMP_Text txt_HeroEnemiesKilled;
        [SerializeField] private TMP_Text txt_HeroDeaths;
        [SerializeField] private TMP_Text txt_HeroDamageDealt;
        [SerializeField] private TMP_Text txt_HeroDamageTanked;
        [SerializeField] private TMP_Text txt_HeroDamageHealed;
        [SerializeField] private Image img_HeroAvatar;
        [SerializeField] private Image img_HeroIcon;

        private void Start()
        {
            // Paired with the removal in OnDestroy so the victory callback does not reach this
            // panel after it is destroyed.
            ActionsManager.instance.Game.OnLevelVictoryCallback += SetVictoryText;
            txt_Defeat.text = LocalizationManager.instance.GetText("GameOver_Defeat_endPannel");
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnLevelVictoryCallback -= SetVictoryText;
        }

        /// <summary>
        /// The context menu entry lets the panel be opened from the Inspector during play.
        /// </summary>
        [ContextMenu("ShowPanel")]
        public void ShowPanel()
        {
            // The game is paused and speed changes and shortcuts are blocked before the speed is
            // reset. The stats are written before the panel becomes visible, so it does not appear
            // with its previous values.
            GameStateManager.Instance.Pause();
            Clock.BlockGameSpeedChange = true;
            GameStateManager.Instance.BlockShortcuts = true;
            Clock.Instance.ResetGameSpeed();
            SetStats();
            panel.SetActive(true);
            CameraController.instance.blockZoom = true;
        }

        private void SetStats()
        {
            StatsManager stats = StatsManager.instance;
            // Without a stats manager every text keeps what it held before, but ShowPanel still
            // shows the panel.
            if(stats == null)
                return;

            // Falls back to a fixed placeholder name when there is no gameplay manager or no
            // selected map.
            if(GameplayManager.instance != null && GameplayManager.instance.SelectedMap != null)
                txt_MapName.text = LocalizationManager.instance.GetText(GameplayManager.instance.SelectedMap.Name);
            else
                txt_MapName.text = "Test Map";
            txt_TimeSurvived.text = Clock.Instance.GetTime();
            txt_EnemiesKilled.text = NumberConverter.ConvertNumber(stats.GetStat("MapEnemiesKilled"));
            txt_TroopsLost.text = NumberConverter.ConvertNumber(stats.GetStat("MapTroopsLost"));
            txt_BuildingsLost.text = NumberConverter.ConvertNumber(stats.GetStat("MapBuildingLost"));
            txt_UnitsRecruited.text = NumberConverter.ConvertNumber(stats.GetStat("MapUnitsRecruited"));
            txt_BuildingsBuilt.text = NumberConverter.ConvertNumber(stats.GetStat("MapBuildingBuilt"));
            txt_WoodGathered.text = NumberConverter.ConvertNumber(stats.GetResourceGatheredStat("Wood_res_name"));
            txt_StoneGathered.text = NumberConverter.ConvertNumber(stats.GetResourceGatheredStat("Stone_res_name"));
            txt_IronGathered.text = NumberConverter.ConvertNumber(stats.GetResourceGatheredStat("Iron_res_name"));
            txt_HeroName.text = LocalizationManager.instance.GetText(CardsManager.instance.ActiveDeck.Hero.Name);
            // The stored level is shown one higher: a stored 4 displays as 5.
            txt_HeroLevel.text = (stats.GetStat("HeroMaxLevel")+ 1).ToString();
            txt_HeroEnemiesKilled.text = NumberConverter.ConvertNumber(stats.GetStat("HeroKills"));
            txt_HeroDeaths.text = stats.GetStat("HeroDeaths").ToString();
            // The damage figures are cut to int before formatting, which drops the fraction:
            // 1234.9 becomes 1234.
            txt_HeroDamageDealt.text = NumberConverter.ConvertNumber((int)stats.GetStat("HeroDamageDealt"));
            txt_HeroDamageTanked.text = NumberConverter.ConvertNumber((int)stats.GetStat("HeroDamageTaken"));
            txt_HeroDamageHealed.text = NumberConverter.ConvertNumber((int)stats.GetStat("HeroDamageHealed"));
            img_HeroAvatar.sprite = CardsManager.instance.ActiveDeck.Hero.Avatar;
            img_HeroIcon.sprite = CardsManager.instance.ActiveDeck.Hero.Icon;

            float goldBuilding = stats.GetResourceGatheredStat("Gold_res_name");
            // Unlike the other gold figures, the time-survived amount is computed by the gameplay
            // manager rather than read from stats.
            float goldTimeSurvived = GameplayManager.instance.GetGoldAmountForPlayingTime();
            float goldCaravans = stats.GetStat("CaravanGold");
            float goldLoot = stats.GetStat("LootGold");
            float goldOther = stats.GetStat("Other");
            float goldSpent = stats.GetStat("GoldSpent");
            // The total adds all six figures as read, including the spent amount. For example, 100
            // building, 50 time, 20 caravans, 10 loot, 0 other and 30 spent give 210.
            float goldTotal = goldBuilding + goldTimeSurvived + goldCaravans + goldLoot + goldOther + goldSpent;
            txt_GoldBuilding.text = NumberConverter.ConvertNumber(goldBuilding);
            txt_GoldTimeSurvived.text = NumberConverter.ConvertNumber(goldTimeSurvived);
            txt_GoldLoot.text = NumberConverter.ConvertNumber(goldLoot);
            txt_GoldBuilding.text = NumberConverter.ConvertNumber(goldBuilding);
            txt_GoldCaravans.text = NumberConverter.ConvertNumber(goldCaravans);
            txt_GoldOther.text = NumberConverter.ConvertNumber(goldOther);
            txt_GoldSpent.text = NumberConverter.ConvertNumber(goldSpent);
            txt_GoldTotal.text = NumberConverter.ConvertNumber(goldTotal);
        }

        public void SetVictoryText()
        {
            txt_Defeat.text = LocalizationManager.instance.GetText("GameOver_Victory_endPannel");
        }
    }
}
