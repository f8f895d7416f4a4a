/*
 * Shows the player's hero in a HUD panel. When a flag whose unit ID matches the active deck's hero
 * is initialised, it becomes the tracked hero, the avatar is set and HP events start updating the
 * health bar. When that hero dies, the HP handlers are detached and the panel is hidden. The panel
 * also shows fate points as a material fill with a points/next-level text, and clicks select the
 * hero or move the camera to it.
 */
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_HeroPanel : MonoBehaviour, IPointerClickHandler
    {
        private Flag hero;

        private BattlePlayer battlePlayer;

        [SerializeField] private GameObject panel;

        [SerializeField] private Image HeroAvatar;

        [SerializeField] private Image heroHpSlider;

        [SerializeField] private Image heroExpSlider;

        [SerializeField] private Material fatePointsMaterial;

        [SerializeField] private TMP_Text fatePointsText;


        //heroStates
        private bool heroDying;

        [SerializeField] private bool isSliderFilling;

        public float fillSpeed = 0.5f;

        [SerializeField] private int currentLevel;

        /// <summary>
        /// Handlers are attached and FateManager is read in Awake, so those managers must already
        /// exist when this object wakes.
        /// </summary>
        private void Awake()
        {
            ActionsManager.instance.Resources.OnFatePointsChangeCallBack += RefreshFatePointsSlider;

            ActionsManager.instance.Units.OnFlagInitialisedCallback += Sethero;

            ActionsManager.instance.Combat.OnFlagDieCallback += HeroDie;

            battlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();

            RefreshFatePointsSlider();

            heroHpSlider.fillAmount = 1.0f;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Resources.OnFatePointsChangeCallBack -= RefreshFatePointsSlider;

            ActionsManager.instance.Units.OnFlagInitialisedCallback -= Sethero;

            ActionsManager.instance.Combat.OnFlagDieCallback -= HeroDie;

            // The HP handlers are attached only in Sethero, so they are removed here too in case
            // the hero never died.
            ActionsManager.instance.Combat.onUnitTakeDamageCallback -= RefreshHeroHP;
            ActionsManager.instance.Units.OnFlagAddHpCallback -= RefreshHeroHP;
        }


        private void RefreshFatePointsSlider()
        {
            // While isSliderFilling is set, the fate display is left unchanged.
            if (isSliderFilling)
            {
                return;
            }

            fatePointsText.enabled = true;
            fatePointsText.text = FateManager.instance.FatePoints.ToString() + "/" + FateManager.instance.FatePointsToNextLevel.ToString();

            // int.MaxValue marks that there is no next level: the text becomes the localized max
            // label and the fill is full. Otherwise the fill is the ratio, for example 30 of 120
            // points gives 0.25.
            if (FateManager.instance.FatePointsToNextLevel == int.MaxValue)
            {
                fatePointsText.text = LocalizationManager.instance.GetText("Text_MaxValue");
                fatePointsMaterial.SetFloat("_FillLevel", 1);
            }
            else
            {
                fatePointsMaterial.SetFloat("_FillLevel", (float) FateManager.instance.FatePoints / FateManager.instance.FatePointsToNextLevel);
            }
        }


        private void Sethero(Flag flag)
        {
            // Only the flag matching the active deck's hero ID is tracked; other units are
            // ignored.
            if (flag.UnitStats.ID != CardsManager.instance.ActiveDeck.Hero.ID)
            {
                return;
            }

            hero = flag;

            HeroAvatar.sprite = hero.UnitStats.Avatar;

            RefreshHpBar();
            ActionsManager.instance.Combat.onUnitTakeDamageCallback += RefreshHeroHP;
            ActionsManager.instance.Units.OnFlagAddHpCallback += RefreshHeroHP;

            panel.SetActive(true);
        }

        private void HeroDie(Flag flag, Flag killer)
        {
            if (flag.UnitStats.ID != CardsManager.instance.ActiveDeck.Hero.ID)
            {
                return;
            }

            ActionsManager.instance.Combat.onUnitTakeDamageCallback -= RefreshHeroHP;
            ActionsManager.instance.Units.OnFlagAddHpCallback -= RefreshHeroHP;

            panel.SetActive(false);
        }

        #region Hp

        private void RefreshHeroHP(Flag damaged, Flag attacker, float amount, DamageType damageType)
        {
            // Both overloads check against UnitsManager.HeroFlag, so damage or healing on other
            // units leaves the bar alone.
            if (damaged != UnitsManager.instance.HeroFlag)
            {
                return;
            }

            RefreshHpBar();
        }

        private void RefreshHeroHP(Flag flag, float hpAdded)
        {
            if (flag != UnitsManager.instance.HeroFlag)
            {
                return;
            }

            RefreshHpBar();
        }

        private void RefreshHpBar()
        {
            // amount is the fraction of health lost, while fillAmount shows the fraction left.
            float amount = 1.0f - (hero.Health / hero.AllMaxHealth);

            heroHpSlider.fillAmount = 1 - amount;

            // heroDying makes the warning log once per drop. It logs when the lost fraction
            // reaches 0.8, for example with 0.2 of health left, and it re-arms only after the hero
            // heals back below 0.8 lost.
            if (!heroDying && amount >= 0.8f)
            {
                heroDying = true;
                GameLog.instance.AddLog("HeroDying", GameLog.LogColor.red);
            }
            else if (heroDying && amount < 0.8f)
            {
                heroDying = false;
            }
        }

        #endregion

        #region Input

        public void OnPointerClick(PointerEventData eventData)
        {
            int clickCount = eventData.clickCount;

            // A single click selects the hero and a double click moves the camera to it; other
            // click counts do nothing.
            if (clickCount == 1)
            {
                SelectHero();
            }
            else if (clickCount == 2)
            {
                GoTohero();
            }
        }

        private void SelectHero()
        {
            if (hero == null)
            {
                return;
            }

            // The hero replaces the current selection rather than being added to it.
            battlePlayer.deselectAll(false);
            battlePlayer.addSelected(hero);
        }

        private void GoTohero()
        {
            if (hero == null)
            {
                return;
            }

            CameraController.instance.Goto(hero.transform.position);
        }

        #endregion
    }
}
