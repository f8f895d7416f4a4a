/*
 * Full-screen view of the active cards. Opening it pauses the game, blocks camera zoom and
 * game-speed changes, and fills a pool of card views, growing the pool when needed. Closing it, by
 * a call or with Space or Escape, lifts the pause and speed lock only when the fate draw panel is
 * not also open. A single enlarged card can be shown over the list.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.UI
{
    public class UI_CardPanel : MonoBehaviour
    {

        public static UI_CardPanel instance;

        [SerializeField]
        GameObject panel;

        [SerializeField]
        GameObject uiCardPrefab;
        [SerializeField]
        Transform container;
        [SerializeField]
        List<UI_Card_Prefab> ui_Cards = new List<UI_Card_Prefab>();

        [SerializeField]
        UI_Card_Prefab bigCard;
        [SerializeField]
        GameObject bigCardObj;

        void Awake()
        {
            if(instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public bool IsActive { get { return panel.activeSelf; } }

        void Start()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnInputKeyDownCallback -= OnInputKeyDown;
        }

        public void ShowPanel()
        {
            GameStateManager.Instance.Pause();
            panel.SetActive(true);
            BlockCameraZoom(true);
            Clock.BlockGameSpeedChange = true;

            // Every pooled view is hidden first, so slots past the card count and slots for hidden
            // cards stay blank.
            foreach(UI_Card_Prefab ui_Card in ui_Cards)
                ui_Card.HideCard();

            var cards = CardSystem.CardsManager.instance.GetActiveCards;
            // The pool grows by a fixed 150 views at a time. With 10 views and 12 active cards it
            // becomes 160.
            if(cards.Count > ui_Cards.Count)
                AddPrefabs();

            for(int i = 0; i < cards.Count; i++)
            {
                // Skipping keeps slot i paired with card i. A hidden card leaves its slot empty
                // instead of shifting later cards up.
                if(cards[i].HidenCard)
                    continue;
                ui_Cards[i].SetCard(cards[i], false);
            }
        }

        public void HidePanel()
        {
            // While the fate draw panel is open, it keeps the pause and speed lock, and a soft
            // pause also stays in place. Camera zoom is unblocked in every case.
            if(UI_FateDrawPanel.instance.IsActive == false)
            {
                if(GameStateManager.Instance.SoftPause == false)
                    GameStateManager.Instance.Unpause();
                Clock.BlockGameSpeedChange = false;
            }
            panel.SetActive(false);
            BlockCameraZoom(false);
        }

        public void SetBigCard(UI_Card_Prefab card)
        {
            bigCard.SetCard(card.Card, false);
            bigCardObj.SetActive(true);
        }

        public void HideCard()
        {
            bigCardObj.SetActive(false);
        }

        private void BlockCameraZoom(bool block)
        {
            if(CameraController.instance != null)
            {
                CameraController.instance.blockZoom = block;
            }
        }

        private void AddPrefabs()
        {
            for(int i = 0; i < 150; i++)
            {
                var go = Instantiate(uiCardPrefab, container);
                ui_Cards.Add(go.GetComponent<UI_Card_Prefab>());
                go.SetActive(false);
            }
        }

        private void OnInputKeyDown(KeyCode keyCode)
        {
            if(keyCode != KeyCode.Space && keyCode != KeyCode.Escape)
                return;

            if(panel.activeSelf == false)
                return;
            HidePanel();
        }
    }

}
