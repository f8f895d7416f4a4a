/*
 * Holds a civilisation's pool of Troop records built from serialized rosters. Awake binds to the
 * Civilisation on the same object and subscribes SetupArmy to its setup callback, which appends
 * troops for each Setup entry. Start scales the counts of each unit type by a gameplay multiplier
 * unless the level is loaded. Lookups match troops by unit ID and deployment state.
 */
using System.Linq;
using Databox;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens.Cultures
{
    public class Army : MonoBehaviour
    {
        [SerializeField] public System.Collections.Generic.List<Troop> Units = new System.Collections.Generic.List<Troop>();


        public Civilisation Civilisation;
        [SerializeField] private Setup _setup;
        [SerializeField] private DebugArmy _debugArmy;

        [ContextMenu("Setup fake army")]
        void FakeArmySetup()
        {
            SetupFakeArmy(_debugArmy);
        }

        /// <summary>
        /// Replaces the pool with the debug roster. A null argument falls back to the serialized
        /// debug army.
        /// </summary>
        public void SetupFakeArmy(DebugArmy army)
        {
            if (army == null)
            {
                army = _debugArmy;
            }

            Units.Clear();
            foreach (var soldier in army.Soldiers)
            {
                for (int i = 0; i < soldier.Number; i++)
                {
                    Units.Add(new Troop(soldier.UnitObject, Civilisation));
                }
            }
        }

        void Awake()
        {
            Civilisation = GetComponent<Civilisation>();
            Civilisation.OnCivilistationSetupCallback += SetupArmy;
            // Troops that have no owner are given this civilisation.
            foreach (var unit in Units)
            {
                if (unit.OwnerCiv == null)
                    unit.OwnerCiv = Civilisation;
            }
        }

        

        void Start()
        {
            SetUpUnitsAmountOnStart();
        }

        void OnDestroy()
        {
            Civilisation.OnCivilistationSetupCallback -= SetupArmy;
        }

        /// <summary>
        /// Skipped when there is no level manager or the level is loaded. It counts troops per unit
        /// object and then adds floor(count × multiplier) − count more of each. With 4 troops and a
        /// multiplier of 1.6, floor(6.4) = 6, so 2 are added. A multiplier below 1 gives a negative
        /// difference and adds none.
        /// </summary>
        void SetUpUnitsAmountOnStart()
        {
            if (LevelManager.instance == null) return;
            if (LevelManager.instance.isLoaded) return;

            var UnitCounter = new System.Collections.Generic.Dictionary<UnitObject, int>();
            foreach (Troop u in Units)
            {
                if (UnitCounter.ContainsKey(u.unitObject)) UnitCounter[u.unitObject]++;
                else UnitCounter.Add(u.unitObject, 1);
            }

            foreach (var k in UnitCounter)
            {
                int max = Mathf.FloorToInt(k.Value * GameplayManager_Old.instance.GetUnitsMultiplier());
                int add = max - k.Value;

                for (int i = 0; i < add; i++)
                {
                    //Spawn a new unit
                    Units.Add(new Troop(k.Key, Civilisation));
                }
            }
        }

        /// <summary>
        /// Appends rather than clears, so troops already in the pool stay.
        /// </summary>
        void SetupArmy()
        {
            //Creates every single unit in our troops pool
            foreach (var unit in _setup.Soldiers)
            {
                for (int i = 0; i < unit.Number; i++)
                {
                    Units.Add(new Troop(unit.UnitObject, Civilisation));
                }
            }
        }

        /// <summary>
        /// Matches by ID, so distinct unit objects that share an ID are grouped together.
        /// </summary>
        public System.Collections.Generic.List<Troop> GetUnitType(UnitObject unitObject)
        {
            return Units.FindAll(n => n.unitObject.ID == unitObject.ID);
        }

        /// <summary>
        /// Returns the first troop of this type that is not deployed, or null when there is none.
        /// </summary>
        public Troop GetUndeployedUnitType(UnitObject unitObject)
        {
            System.Collections.Generic.List<Troop> unitOfType =
                Units.Where(n => n.IsDeployed == false && n.unitObject.ID == unitObject.ID).ToList();
            if (unitOfType != null)
            {
                return unitOfType.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Returns the first deployed troop of this type, or null when there is none.
        /// </summary>
        public Troop GetDeployedUnitType(UnitObject unitObject)
        {
            System.Collections.Generic.List<Troop> unitOfType =
                Units.Where(n => n.IsDeployed == true && n.unitObject.ID == unitObject.ID).ToList();
            if (unitOfType != null)
            {
                return unitOfType.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Serialized roster in which each Soldier adds Number troops of its unit object.
        /// </summary>
        [System.Serializable]
        public class Setup
        {
            public System.Collections.Generic.List<Soldier> Soldiers = new System.Collections.Generic.List<Soldier>();

            [System.Serializable]
            public class Soldier
            {
                public int Number;
                public UnitObject UnitObject;
            }
        }
    }
}
