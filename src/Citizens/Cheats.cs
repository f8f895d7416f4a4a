/*
 * Debug shortcuts for a running game, kept only when SettingsManager has cheats enabled or when
 * running in the editor. Start records whether the active scene is the main menu, and Update maps
 * key chords to the public actions. In the main menu only gold and the panel toggle are available;
 * in a level there are also resources, fate points, killing enemies, using cards, victory and
 * defeat. The Change…Amount methods take text and replace the amounts that AddResources,
 * AddFatePoints and AddFlags grant.
 */
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.CardSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
    public class Cheats : MonoBehaviour
    {
        [SerializeField]
        private int resAmount = 1000;
        [SerializeField]
        private int fatePoints = 3000;
        [SerializeField]
        private int flagsAmount = 10;
        [SerializeField]
        private GameObject panel;

        private bool mainMenu;

		private void Start()
		{
			if (SettingsManager.Instance == null || !SettingsManager.Instance.Cheats)
			{
                // In the editor the component survives with cheats off and mainMenu keeps its
                // default false, so the level bindings apply in every scene.
                if (Application.isEditor)
                    return;

                Destroy(gameObject);
                return;
            }

			mainMenu = SceneManager.GetActiveScene().name == "MainMenu";
		}

		void Update()
        {
			// Chords are checked in else-if order, so at most one cheat runs per frame.
			if (mainMenu)
			{
                // The first key is held, the second pressed.
                if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.End))
                {
                    AddGold();
                }
                else if (Input.GetKeyDown(KeyCode.Backspace))
                {
                    TogglePanel();
                }
            }
			else
			{
                if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.End))
                {
                    AddResources();
                }
				else if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.Home))
				{
					AddFatePoints();
				}
				else if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.PageUp))
				{
					KillAllEnemies();
				}
				else if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.Insert))
				{
					UseAllCards();
				}
				else if (Input.GetKey(KeyCode.Delete) && Input.GetKeyDown(KeyCode.PageDown))
				{
					Win();
				}
				else if (Input.GetKey(KeyCode.End) && Input.GetKeyDown(KeyCode.PageDown))
				{
					Defeat();
				}
				else if (Input.GetKeyDown(KeyCode.Backspace))
				{
					TogglePanel();
				}
			}
		}

		private void KillAllEnemies()
		{
			var player = NewBattlefield.Instance.GetAiBattlePlayer();
			// Iterates a copy, so flags dying during the loop cannot disturb the enumeration of
			// OwnedFlags.
			var playerFlags = player.OwnedFlags.ToList();

            foreach (var flag in playerFlags)
            {
                flag.Die(null);
            }
			
			Debug.Log("CHEAT KillAllEnemies");
        }

		public void AddGold() {
            ResourcesManager.instance.AddGold(9999999);
            UI_MainMenu.instance.UpdateGold();
			PlaySound();
		}

		public void AddResources() {
			PlaySound();
			foreach (var res in ResourcesManager.instance.GameResource)
			{
				// Only resources held in Main or Mana storage are topped up; each gets resAmount,
				// tagged "Cheat".
				if (res.Storage == ResourceStorage.Main 
					|| res.Storage == ResourceStorage.Mana)
				{
					ResourcesManager.instance.AddResource(res, resAmount, "Cheat");
				}
			}
			Debug.Log("CHEAT AddResources");
		}

		public void AddFatePoints()
		{
			PlaySound();
			FateManager.instance.AddFatePoints(fatePoints);
			Debug.Log("CHEAT AddFatePoints");
		}

		public void AddFlags()
		{
			PlaySound();
			ResourcesManager.instance.ChangeStorageCapacity(ResourceStorage.Flags, flagsAmount);
			Debug.Log("CHEAT AddFlags");
		}

		public void UseAllCards() 
		{
			foreach (var card in CardsManager.instance.GetAllCards)
			{
                // Cards already active are skipped; every other card is used with the argument 1.
                if (!CardsManager.instance.HasActiveCard(card.ID))
                {
                    card.OnCardUse(1);
                }
            }
			Debug.Log("CHEAT UseAllCards");
		}

		public void AllBuildingCards() 
		{
			foreach (var card in CardsManager.instance.GetAllCards)
			{
				// Unlike UseAllCards, this leaves hidden cards and cards of any type other than
				// BUILDINGS alone.
				if (card.HidenCard) {
					continue;
				}
				if (!CardsManager.instance.HasActiveCard(card.ID) && card.Type == Card.CardType.BUILDINGS)
                {
                    card.OnCardUse(1);
                }
            }
			Debug.Log("CHEAT BuildingCards");
		}

		public void Win() {
			ActionsManager.instance.Game.CallOnLevelVictory();
			Debug.Log("CHEAT Win");
		}

		public void Defeat() {
			ActionsManager.instance.Game.CallOnLevelDefeat();
			Debug.Log("CHEAT Defeat");
		}

		public void BuyAllCards() 
		{
			CardsManager.instance.Debug_BuyAllCards();
		}

		public void ChangeResourceAmount(string amount)
		{
			// int.Parse throws on text that is not a whole number, and the previous amount then
			// stays.
			resAmount = int.Parse(amount);
		}

		public void ChangeFatePointsAmount(string amount)
		{
			fatePoints = int.Parse(amount);
		}

		public void ChangeFlagsAmount(string amount)
		{
			flagsAmount = int.Parse(amount);
		}

		private void TogglePanel()
		{
            // Without a panel, no sound plays either.
            if (panel == null)
                return;

            PlaySound();
            panel.SetActive(!panel.activeSelf);
		}

        private void PlaySound()
        {
			// Every cheat that calls this plays the same CaravanAppeared clip as feedback.
			SoundManager.Instance.Play(SoundLibrary.Instance.CaravanAppeared);
        }
    }
}
