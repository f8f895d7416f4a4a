/*
 * Persistent singleton holding serialized references to visual effect prefabs and icon sprites,
 * grouped in Lib so other scripts can read them through Instance.
 */
using UnityEngine;
using SoltaVex.Citizens.Managers;
using DamageNumbersPro;

namespace SoltaVex.Citizens.Managers.VisualEffectsManager
{
    public class VisualEffectsManager : MonoBehaviour
    {
        public static VisualEffectsManager Instance;

        /// <summary>
        /// Serialized so the prefab slots can be set in the Inspector; Icons nests the sprite
        /// references inside it.
        /// </summary>
        [System.Serializable]
        public class Library
        {
            public GameObject TroopHit;
            public GameObject BuildEffect;
            public GameObject DestroyBuildingEffect;
            public GameObject Angel;
            public GameObject AttackEffect;
            public GameObject LevelUpEffect;
            public GameObject GoldBag;
            public GameObject SubunitUpgrade;
            public GameObject Range2D;
            public DamageNumber ChargePrefab;

            public Icons Icons;
        };

        public Library Lib;

        [System.Serializable]
        public class Icons
        {
            public Sprite Parry;
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Reports no screen effect for every id: time is set to 0 and false is returned.
        /// </summary>
        public bool GetScreenEffect(string id, out int time)
        {
            time = 0;
            return false;
        }




    }
}
