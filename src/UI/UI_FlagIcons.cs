/*
 * Pools flag icon objects and maps flag types to slider sprites. GetUnusedFlagIcon reuses a pooled
 * icon or instantiates one under prefabContainer, and SetAsUnused disables an icon and puts it
 * back in the pool.
 */
using System.Collections.Generic;
using static SoltaVex.Citizens.UnitUI;
using UnityEngine;

namespace SoltaVex.UI
{
    public class UI_FlagIcons : MonoBehaviour
    {
        /// <summary>
        /// Singleton; a duplicate destroys its own GameObject.
        /// </summary>
        public static UI_FlagIcons instance;

        [SerializeField] private GameObject prefab;
        [SerializeField] private Transform prefabContainer;

        private List<UI_FlagIcon_Prefab> unUsedFlagIcons = new List<UI_FlagIcon_Prefab>();

        [SerializeField]
        private List<Sprite> slidersSprites;
        [SerializeField]
        private List<Sprite> slidersBGSprites;
        [SerializeField]
        private List<Sprite> bordersSprites;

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

        public UI_FlagIcon_Prefab GetUnusedFlagIcon()
        {
            if (unUsedFlagIcons.Count == 0)
            {
                return Instantiate(prefab, prefabContainer).GetComponent<UI_FlagIcon_Prefab>();
            }
            UI_FlagIcon_Prefab result = unUsedFlagIcons[0];

            // The icon leaves the pool here, so it can't be handed out twice until SetAsUnused
            // returns it.
            unUsedFlagIcons.Remove(result);

            return result;
        }

        public void SetAsUnused(UI_FlagIcon_Prefab uI_Flag)
        {
            uI_Flag.Disable();
            unUsedFlagIcons.Add(uI_Flag);
        }

        public Sprite GetSliderSprite(FlagType flagType)
        {
            // Sprites are looked up by the FlagType value, so the list order must follow the enum:
            // value 2 picks the third sprite.
            return slidersSprites[((int)flagType)];
        }

        public Sprite GetSliderBGSprite(FlagType flagType)
        {
            return slidersBGSprites[((int)flagType)];
        }
    }
}
