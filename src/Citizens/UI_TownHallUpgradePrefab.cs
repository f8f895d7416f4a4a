/*
 * Renders one upgrade node of the town-hall tree and unlocks it on click. SetUpgrade picks an
 * empty, locked, unlocked single-purchase or repeatable look from the upgrade's requirement,
 * affordability and unlock state. After an unlock, every node is refreshed through the shared
 * upgrades panel, which also shows descriptions on hover.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.BattleGame;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace SoltaVex.Citizens
{
    public class UI_TownHallUpgradePrefab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private TownHallUpgrade upgrade;

        [SerializeField] private Button upgradeButton;
        [SerializeField] private Image icon;
        [SerializeField] private Image frame;
        [SerializeField] private GameObject unlockedFrame;
        [SerializeField] private GameObject lockedFrame;
        [SerializeField] private TMP_Text amountText;
        [SerializeField] private List<GameObject> activeLinesAfterUnlock;

        [SerializeField] private AudioClip unlockSound;

        public void SetUpgrade()
        {
            if(upgrade == null)
            {
                upgradeButton.interactable = false;
                amountText.text = "";
                return;
            }

            // This is only the starting value; an unlocked single upgrade sets it back to true
            // further down.
            upgradeButton.interactable = upgrade.CanUpgrade() && upgrade.MeetsRequirements();
            icon.sprite = upgrade.Icon;

            // Cleared here and shown again below only while the upgrade is unlocked.
            unlockedFrame.SetActive(false);
            foreach (var item in activeLinesAfterUnlock)
            {
                item.SetActive(false);
            }

            // Unmet requirements take priority over every other state: the icon turns grey, the
            // locked frame shows, no amount is shown and the connecting lines stay off.
            if (!upgrade.MeetsRequirements())
            {
                lockedFrame.SetActive(true);
                icon.color = Color.gray;
                amountText.text = "";
                return;
            }

            lockedFrame.SetActive(false);

            if (upgrade.IsUnlocked())
            {
                foreach (var item in activeLinesAfterUnlock)
                {
                    item.SetActive(true);
                }
                // A bought single upgrade shows its unlocked frame and stops here, with no tint or
                // amount.
                if (upgrade.SingleUpgrade)
                {
                    unlockedFrame.SetActive(true);
                    icon.color = Color.white;
                    upgradeButton.interactable = true;
                    return;
                }
            }
            // Otherwise the icon is white when affordable and red-tinted when not. Repeatable
            // upgrades show the amount the upgrades manager holds for this ID.
            icon.color = upgrade.CanUpgrade() ? Color.white : (Color)new Color32(255,114,114,255);
            amountText.text = upgrade.SingleUpgrade ? "" : UpgradesManager.instance.GetUpgradeAmount(upgrade.ID).ToString();
        }

        public void Button_unlock()
        {
            // An unlocked single upgrade ignores further clicks; this check is needed because
            // SetUpgrade leaves its button interactable.
            if(upgrade.SingleUpgrade && upgrade.IsUnlocked())
                return;

            if(unlockSound != null)
                SoundManager.Instance.Play(unlockSound);

            Debug.Log($"TechTree unlock: {upgrade.ID}");
            upgrade.Unlock();


            // Refreshes all nodes, not just this one, so upgrades that depend on this unlock
            // update as well.
            UI_TownHallUpgrades.instance.RefreshAllButtons();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(upgrade == null)
                return;

            UI_TownHallUpgrades.instance.ShowUpgradeDescr(upgrade);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            UI_TownHallUpgrades.instance.HideUpgradeDescr();
        }
    }
}
