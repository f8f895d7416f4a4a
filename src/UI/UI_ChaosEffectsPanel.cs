/*
 * Keeps a growing pool of chaos-effect entries and fills a free one each time a modifier is added
 * to a player. When chaos mode is missing or off, Start removes this component so no entries are
 * created.
 */
using System.Collections.Generic;
using SoltaVex.Citizens;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_ChaosEffectsPanel : MonoBehaviour
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private Transform prefabsContainer;

        [SerializeField] private List<UI_ChaosEffect> prefabsList = new List<UI_ChaosEffect>();

        private void Start()
        {
            if (ChaosModeManager.instance == null || !ChaosModeManager.instance.IsOn)
            {
                Destroy(this);
                return;
            }

            ActionsManager.instance.Game.OnPlayerModifiedAddedCallback += CreateUIEffect;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnPlayerModifiedAddedCallback -= CreateUIEffect;
        }

        private void CreateUIEffect(UnitAbilityModifier modifier, BattlePlayer player)
        {
            GetFreePrefab().SetEffect(modifier, player);
        }

        public UI_ChaosEffect GetFreePrefab()
        {
            foreach (var prefab in prefabsList)
            {
                // An entry counts as free once its panel is inactive; only when none is free is a
                // new one created and added, so the pool never shrinks.
                if (prefab.IsActive() == false) return prefab;
            }

            // After the loop, prefab names the serialized prefab field again, not the loop
            // variable.
            var go = Instantiate(prefab, prefabsContainer);
            var uiPrefab = go.GetComponent<UI_ChaosEffect>();
            prefabsList.Add(uiPrefab);
            return uiPrefab;
        }
    }
}
