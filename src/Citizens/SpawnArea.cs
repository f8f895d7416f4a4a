/*
 * A clickable area where a battle player's flags are placed during deployment. A left click spawns
 * the selected unit at the clicked point, and MassSpawn drops several copies at once. SpawnFlag
 * picks a prefab, initialises the flag for this area's BattlePlayer, optionally charges costs and
 * copies the player's new-flag modifiers, the same steps as NewBattlefield.SpawnFlagGeneric.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using UnityEngine.Serialization;

namespace SoltaVex.Citizens
{
    public class SpawnArea : MonoBehaviour, Clickable, ISpawnArea
    {
        public bool UseSpatial;
        [SerializeField] private UnitObject _selectedUnit;
        [SerializeField] private BattlePlayer _battlePlayer;
        public List<GameObject> SpawnPoints;
        [SerializeField] private GameObject _flag;

        public UnitObject SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
            }
        }

        public BattlePlayer BattlePlayer
        {
            get { return _battlePlayer; }
            set { _battlePlayer = value; }
        }

        public bool IsPlayer
        {
            get { return BattlePlayer.OwnerCivilisation.IsPlayer; }
        }

        public SpawnArea Area
        {
            get { return this; }
        }

        private void Start()
        {
            Setup();
        }

        /// <summary>
        /// Falls back to the human player only when no BattlePlayer was assigned in the inspector;
        /// the overload below overwrites it in every case.
        /// </summary>
        public void Setup()
        {
            if (_battlePlayer == null)
            {
                _battlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();
            }
            
        }

        public void Setup(BattlePlayer player)
        {
            _battlePlayer = player;
        }
        
        
        public void Click(Vector3 point, int mouseButton)
        {
            // Acts only during deployment, with a unit selected, and only for mouse button 0. The
            // placement limit is checked against the human player's BattlePlayer from
            // NewBattlefield, not this area's.
            if (NewBattlefield.Instance.State == BattleState.Deployment && SelectedUnit != null)
            {
                if (mouseButton == 0)
                {
                    if (NewBattlefield.Instance.GetPlayerBattlePlayer().CanPlaceAnotherFlag(SelectedUnit))
                    {
                        SpawnFlag(SelectedUnit, point);
                    }
                    
                }
            }
        
        }

        /// <summary>
        /// Spawns count flags of SelectedUnit, all at the same point one unit along x from the
        /// first spawn point, and fills each to MaxSquadSize.
        /// </summary>
        public void MassSpawn(int count)   
        {   
            var spawnPoint = SpawnPoints.FirstOrDefault().transform.position;
            for (int i = 0; i < count; i++)
            {
                var flag = SpawnFlag(SelectedUnit, spawnPoint + new Vector3(1, 0, 0));
                flag.SetupUnits(SelectedUnit, SelectedUnit.MaxSquadSize);
            }
        
        }

        /// <summary>
        /// The deployed callback runs before the BattlePlayer null check, so it fires even when
        /// null is returned. Prefab precedence is the battlefield default, then the civilisation's
        /// prefab, then the unit's own.
        /// </summary>
        public Flag SpawnFlag(UnitObject unit, Vector3 position, bool takeCosts = false, bool takeFlag = true)
        {
            if (NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }
            
            var prefabToUse = NewBattlefield.Instance.FlagPrefab; 

            if (BattlePlayer == null)
            {
                return null;
            }
            
            if (BattlePlayer.OwnerCivilisation.FlagPrefab != null)
            {
                prefabToUse = BattlePlayer.OwnerCivilisation.FlagPrefab;
            }
            
            if (unit.FlagPrefab)
            {
                prefabToUse = unit.FlagPrefab;
            }
            
            
            
            var flagGo = Instantiate(prefabToUse, position, Quaternion.identity);

            var flag = flagGo.GetComponent<Flag>();

            flag.Initialise(unit, BattlePlayer, takeFlag);
            flag.SpawnPoint = gameObject;

            if (takeCosts)
            {
                flag.UnitStats.TakeResources();
            }

            // Each modifier is copied into a new UnitAbilityModifier, so the flag does not share
            // the player's list entry.
            foreach (var mod in BattlePlayer.AbilityModifiersOnNewFlags)
            {
                UnitAbilityModifier modCopy = new UnitAbilityModifier();
                modCopy.Duration = mod.Duration;
                modCopy.Id = mod.Id;
                modCopy.Percentage = mod.Percentage;
                modCopy.SpecialInformation = mod.SpecialInformation;
                modCopy.IsPermanent = mod.IsPermanent;
                modCopy.ModType = mod.ModType;
                modCopy.DamageDealerKeyword = mod.DamageDealerKeyword;
                modCopy.AppliesToUnitWithKeyword = mod.AppliesToUnitWithKeyword;
                flag.AddMod(modCopy);
            }
            return flag;
        
        }
    }
}
