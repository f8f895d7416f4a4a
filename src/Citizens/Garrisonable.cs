/*
 * Lets one flag at a time garrison inside a building slot. When a flag near an entrance is clicked
 * onto it, the flag enters at once; otherwise it is ordered to the entrance, whose trigger reports
 * back through ActionsManager. While a flag is inside, it is frozen at the location, its sub-units
 * are pinned to spawn positions every frame, and a remove action is offered on the owning
 * building. Removal or destruction of the building releases the flag at the entrance.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.AI;

namespace SoltaVex.Citizens
{
    public class Garrisonable : MonoBehaviour
    {
        
        [SerializeField] 
        private List<Transform> _entrances = new List<Transform>();

        [SerializeField] 
        private List<Transform> _locations = new List<Transform>();
        
        [SerializeField]
        private List<GameObject> _spawnPositions = new List<GameObject>();
        public Building OwnerBuilding;
        
        public Flag Occupier;

        public ClickActions RemoveAction;
        /// <summary>
        /// Returns the first entrance or location that is active in the hierarchy, or null when
        /// none is. Changing which child is active changes where flags enter and sit.
        /// </summary>
        public Transform Entrance => _entrances.FirstOrDefault(n=> n.gameObject.activeInHierarchy);
        public Transform Location => _locations.FirstOrDefault(n=> n.gameObject.activeInHierarchy);
        
        private void Update()
        {
            if (Occupier != null)
            {
                // Dead units and the banner carrier are skipped, so _spawnPositions needs at least
                // as many entries as the remaining sub-units, or indexing throws.
                var subUnits = Occupier.SubUnits.Where(n=> !n.Dead && !n.BannerCarrier).ToList();

                for (var index = 0; index < subUnits.Count; index++)
                {
                    subUnits[index].CachedTransform.position = _spawnPositions[index].transform.position;
                }
                
            }
        }

        private void Start()
        {
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnBuildingDestroyed;
            ActionsManager.instance.Units.OnGarrisonableClickedCallback += OnGarrisonableClicked;
            ActionsManager.instance.Units.OnRemoveFromGarrisonCallback += OnRemoveFromGarrison;
            ActionsManager.instance.Units.OnGarrisonableEntranceFlagEnterCallback += OnFlagEntersEntrance;
            
            if (OwnerBuilding != null)
            {
                // Only Start adds to OwnerBuilding.Garrisonables, while OnDisable and OnDestroy
                // both remove, so an object that is disabled and re-enabled stays out of the list.
                OwnerBuilding.Garrisonables.Add(this);
            }
        }
        
        private void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnBuildingDestroyed;
            ActionsManager.instance.Units.OnGarrisonableClickedCallback -= OnGarrisonableClicked;
            ActionsManager.instance.Units.OnRemoveFromGarrisonCallback -= OnRemoveFromGarrison;
            ActionsManager.instance.Units.OnGarrisonableEntranceFlagEnterCallback -= OnFlagEntersEntrance;
            if (OwnerBuilding != null)
            {
                OwnerBuilding.Garrisonables.Remove(this);
            }
            
        }

        private void OnDisable()
        {
            if (OwnerBuilding != null)
            {
                OwnerBuilding.Garrisonables.Remove(this);
            }
        }

        private void OnMouseEnter()
        {
            if (TargetingManager.Instance.IsTargetingGlobal)
            {
                return;
            }
            
            if (Entrance == null || Occupier != null)
            {
                return;
            }
            // The garrison cursor appears only if the player has an active flag that can garrison
            // and is not already garrisoned.
            if (NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Any(n=> n.Value != null && n.Value.UnitStats.CanGarrison && n.Value.Garrison == null))
            {
                CursorManager.instance.SetArchersOnWallCursor();
            }
        }

        public void OnBuildingDestroyed(Building building)
        {
            if (building == OwnerBuilding && Occupier != null)
            {
                Occupier.CurrentOrder = "MoveToPosition";
                Occupier.Garrison = null;
                Occupier.AIPath.canMove = true;
                // Unfreezes the occupier, puts it at the entrance and makes its own object its
                // target.
                Occupier.CachedTransform.position = Entrance.position;
                Occupier.ObjectTarget = Occupier.CachedGameObject;
                Occupier = null;
            }
        }

        public void OnGarrisonableClicked(Garrisonable garrisonable, Flag flag)
        {
            if (Entrance == null)
            {
                return;
            }
            
            // Events name their garrisonable, so an instance ignores any event that does not name
            // it, and an occupied one ignores them all.
            if (garrisonable != this || Occupier != null)
            {
                return;
            }

            // Within 4 units of the entrance, the flag enters at once. Farther away, it is ordered
            // to walk there, and GarrisonEntry completes the entry.
            if (Vector3.Distance(flag.CachedTransform.position, Entrance.transform.position) < 4f)
            {
                OnFlagEntersEntrance(this, flag);
                return;
            }
            
            flag.CurrentOrder = "GoToGarrison";
            flag.Target = Entrance.position;
            flag.UpdateOrderFlag();
        }

        public void OnRemoveFromGarrison(Flag flag, bool forcePosition = false)
        {
            if (flag.Garrison == this)
            {
                flag.CurrentOrder = "";
                OwnerBuilding.Actions.Remove(RemoveAction);
                Occupier = null;
                // With forcePosition, the flag's move target is also reset to the entrance,
                // replacing its previous target.
                if (forcePosition)
                {
                    flag.Target = Entrance.position;
                }
                flag.Garrison = null;
                flag.CachedTransform.position = Entrance.position;
                // The coroutine runs on this component, so it stops if this Garrisonable's object
                // is deactivated or destroyed first.
                StartCoroutine(flag.ResetCanMove(0.3f));
            }
        }

        public void OnFlagEntersEntrance(Garrisonable garrisonable, Flag flag)
        {
            if (garrisonable != this || Occupier != null)
            {
                return;
            }
            Occupier = flag;
            // The remove action shows the occupier's icon and name in the building's action list.
            RemoveAction.Icon = Occupier.UnitStats.Icon;
            OwnerBuilding.Actions.Add(RemoveAction);
            RemoveAction.Name = Occupier.UnitStats.Name;
            flag.Garrison = garrisonable;

            flag.CachedTransform.rotation = Location.transform.rotation;
            // Target becomes the position held before the move below, and movement is switched off
            // so the flag stays at Location.
            flag.Target = flag.CachedTransform.position;
            flag.ObjectTarget = flag.CachedGameObject;
            foreach (var sub in flag.SubUnits)
            {
                sub.WalkToIdle();
            }

            flag.AIPath.canMove = false;
            flag.CachedTransform.position = garrisonable.Location.position;
            // The position is changed outside normal movement, so the melee range grid position is
            // refreshed by hand.
            flag.MeleeRange.ForceUpdateGridPosition();
        }

        public void RemoveFromGarrison()
        {
            // Passes true for forcePosition, so the released flag's target is reset to the
            // entrance.
            ActionsManager.instance.Units.CallRemoveFromGarrison(Occupier, true);
        }
    }
}
