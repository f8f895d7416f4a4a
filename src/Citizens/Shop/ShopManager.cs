/*
 * Singleton MonoBehaviour. A later copy destroys its whole GameObject, and ShowShop currently does
 * nothing.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Placables;
using UnityEngine;

namespace SoltaVex.Citizens.Shop {
    public class ShopManager : MonoBehaviour {
        public static ShopManager instance;

        private void Awake() {
            if (instance == null) {
                instance = this;
                return;
            }
            Destroy(gameObject);
        }

        public void ShowShop() {
        }
    }
}
