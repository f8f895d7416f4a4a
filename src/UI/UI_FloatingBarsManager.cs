/*
 * Turns game events into floating feedback in the world. Building production, loot pickups and
 * caravan deliveries become pooled bars showing an icon and a +amount text. Unit damage spawns a
 * damage number through the damage type's own prefab. Event handlers are attached in Start and
 * detached in OnDestroy.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.LocalizationSystem;
using UnityEngine;
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Buildings;
using System.Threading.Tasks;

namespace SoltaVex.UI
{
    public class UI_FloatingBarsManager : MonoBehaviour
    {
        public static UI_FloatingBarsManager instance;

        [SerializeField] private GameObject floatingBarPrefab;
        [SerializeField] private Transform container;

        private readonly List<GameObject> prefabs = new List<GameObject>();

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

        private void Start()
        {
            ActionsManager.instance.Resources.OnBuildingProducedResourceCallBack += CreateBar_BuildingProduce;

            ActionsManager.instance.Combat.onUnitTakeDamageCallback += CreateBar_UnitDamage;
            ActionsManager.instance.Units.OnPickedUpLootCallback += CreateBar_ResourceFromFlag;
            ActionsManager.instance.Units.OnCaravanGaveResourceCallback += CreateBar_ResourceFromFlag;
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Resources.OnBuildingProducedResourceCallBack -= CreateBar_BuildingProduce;

            ActionsManager.instance.Combat.onUnitTakeDamageCallback -= CreateBar_UnitDamage;
            ActionsManager.instance.Units.OnPickedUpLootCallback -= CreateBar_ResourceFromFlag;
            ActionsManager.instance.Units.OnCaravanGaveResourceCallback -= CreateBar_ResourceFromFlag;
        }

        public void CreateBar(Sprite icon, string text, Vector3 position, Color color)
        {
            // Bars come from the shared FloatingBar object factory pool rather than being
            // instantiated.
            UI_FloatingBar floatingbar = ObjectFactory.Instance.GetFactory("FloatingBar").GetFreeObject(false)
                .GetComponent<UI_FloatingBar>();
            floatingbar.SetBar(icon, text, position, color, 40, 1);
        }

        public void CreateBar_UnitDamage(Flag damaged, Flag attacker, float amount, DamageType damageType)
        {
            // Units without a UnitUi get no damage number.
            if (damaged.UnitUi == null)
            {
                return;
            }

            // The random offset scatters numbers from repeated hits: up to 2 units sideways on x
            // and z, and 3 to 6 units above the unit.
            float x = Random.Range(-2f, 2f);
            float y = Random.Range(3f, 6f);
            float z = Random.Range(-2f, 2f);

            damageType.DamageNumberPrefab.Spawn(damaged.UnitUi.SelfTransform.position + new Vector3(x, y, z), amount);
        }
        public void CreateBar_UnitDead(string text, Vector3 position, int delay = 0)
        {

        }

        private void CreateBar_BuildingProduce(Building building, Resource resource, int amount)
        {
            UI_FloatingBar floatingbar = ObjectFactory.Instance.GetFactory("FloatingBar").GetFreeObject(false)
                .GetComponent<UI_FloatingBar>();
            // The text shows the produced amount, for example +5 for 5, placed 10 units above the
            // building.
            floatingbar.SetBar(resource.Sprite, "+" + amount.ToString(), building.transform.position + new Vector3(0, 10, 0), Color.white, 40, 1);
        }


        private void CreateBar_ResourceFromFlag(Flag flag, List<ResourceAmount> resources)
        {
            // Loot pickups and caravan deliveries both arrive here; a null flag shows nothing.
            if (flag == null)
            {
                return;
            }

            CreateBar_Resources(flag.CachedTransform.position, resources);
        }

        /// <summary>
        /// Each resource gets its own bar at the same spot, 5 units up, and the 700 ms wait makes
        /// them appear in turn. The caller returns after the first bar while the rest continue
        /// asynchronously, and Task.Delay counts real time, not Unity game time.
        /// </summary>
        private async void CreateBar_Resources(Vector3 position, List<ResourceAmount> resources)
        {
            foreach(var r in resources)
            {
                UI_FloatingBar floatingbar = ObjectFactory.Instance.GetFactory("FloatingBar").GetFreeObject(false)
                    .GetComponent<UI_FloatingBar>();
                floatingbar.SetBar(r.Resource.Sprite, "+" + r.Amount.ToString(), position + new Vector3(0, 5, 0), Color.white, 40, 1);

                await Task.Delay(700);
            }
        }
    }
}
