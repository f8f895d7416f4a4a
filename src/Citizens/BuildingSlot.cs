/*
 * Manages a spot where one building can stand: clicking reports the slot through ActionsManager,
 * Build instantiates a building under the placement point, and hover events switch the cursor and
 * highlight. Building hides the slot visual and disables its collider; when ActionsManager reports
 * that this slot's building was destroyed, the slot shows again and is locked for
 * BaseDisableTimeOnDestruction seconds, counted down by the once-per-second Tick. Awake must run
 * before Build, which uses the collider cached there.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using UnityEngine;
using Unity.Collections;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens
{
    public class BuildingSlot : MonoBehaviour, Clickable, CachedComponents
    {
        [SerializeField] [ReadOnly] private BuildingSlotType _slotType;
        [SerializeField] private GameObject _visual;
        [SerializeField] private GameObject _placementPoint;
        [SerializeField] private Building _building;
        
        //----visual----
        [SerializeField, Header("Visual")]
        private SpriteRenderer visualIcon;
        [SerializeField]
        private GameObject visualIconGO;
        [SerializeField]
        private Color normalColor;
        
        public string ID = string.Empty;
        public bool Unreachable;
        public bool Locked;
        public GameObject LockVisual;
        public int BaseDisableTimeOnDestruction = 10;
        /// <summary>
        /// Seconds left on the lock, decremented by Tick; Lock adds to it, so repeated locks stack.
        /// </summary>
        private int disableTime;
        /// <summary>
        /// Marks a slot that tints its icon red and is destroyed once its building is destroyed.
        /// </summary>
        public bool OnceOnly;
        public Civilisation Owner;
        public bool DestroyOnBuildingDestroy;
        public List<ClickActions> ClickActions = new List<ClickActions>();
        
        public Transform CachedTransform { get; set; }
        public GameObject CachedGameObject { get; set; }
        public Building Building => _building;
        public bool Active => _visual.activeInHierarchy;
        public BuildingSlotType SlotType => _slotType;
        private BoxCollider _collider;

        void Awake()
        {
            _collider = GetComponent<BoxCollider>();
            CachedTransform = transform;
            CachedGameObject = gameObject;
        }

        void Start()
        {
            SetupUnreachable();

            // Both subscriptions are removed in OnDestroy, so a destroyed slot stops receiving
            // them.
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnBuildingDestroyed;
            ActionsManager.instance.Time.OnSecondTickCallback += Tick;
            BuildingsManager.instance.BuildingSlots.Add(this);
        }

        public void SetupUnreachable()
        {

            if (OnceOnly)
            {
                // Setting normalColor too means ResetCursor restores red rather than the inspector
                // colour after a hover.
                normalColor = Color.red;
                visualIcon.color = Color.red;
            }
        }
        
        void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnBuildingDestroyed;
            ActionsManager.instance.Time.OnSecondTickCallback -= Tick;
        }

        public void Lock(int time, bool activateVisual = true)
        {
            // Time adds to whatever remains, and with activateVisual false the slot is locked with
            // no visible sign.
            disableTime += time;
            Locked = true;
            LockVisual.SetActive(activateVisual);
        }

        void Tick(int currentsecond)
        {
            if (disableTime >= 0)
            {
                disableTime--;
                // Unlocks only on the tick where the countdown reaches exactly zero; a missing
                // LockVisual logs a warning and leaves the slot locked.
                if (disableTime == 0 && Locked)
                {
                    if (LockVisual == null)
                    {
                        Debug.LogWarning("Lock visual is empty " + SceneManager.GetActiveScene().name + ", " + gameObject.name );
                        return;
                    }

                    LockVisual.SetActive(false);
                    Locked = false;
                }
            }
        }

        public void Build(Building building)
        {
            // Player-owned slots pay the building cost, others build for free, and sound plays.
            Build(building, Owner.IsPlayer);
        }

        public void Build(Building building, bool takeCosts, bool suppressSound = false)
        {
            // With the collider off, clicks and hover no longer reach the slot while a building
            // occupies it.
            _collider.enabled = false;

            // Passing true keeps the world position, so the next two lines snap the copy onto the
            // placement point and match its parent's rotation.
            var buildingGO = Instantiate(building.gameObject, _placementPoint.transform, true);
            buildingGO.gameObject.transform.localPosition = new Vector3(0, 0, 0);
            buildingGO.transform.rotation = buildingGO.transform.parent.rotation;

            Building buildingScript = buildingGO.GetComponent<Building>();
            buildingScript.SuppressSound = suppressSound;
            buildingScript.Build(this, takeCosts);
            
            _building = buildingScript;
            _visual.SetActive(false);


            GameObject chosenEffect = VisualEffectsManager.Instance.Lib.BuildEffect;
            var effect = Instantiate(chosenEffect, _placementPoint.transform, true);
            effect.transform.localPosition = new Vector3(0, 0, 0);
        }
        
        public void DisableVisual()
        {
            _visual.SetActive(false);
        }

        void OnBuildingDestroyed(Building building)
        {
            // Every slot receives every destruction event, so only the slot matching the
            // building's BuildingSlot reacts.
            if (building.BuildingSlot == this)
            {
                // The slot reappears but ignores clicks until the lock counts down.
                Lock(BaseDisableTimeOnDestruction);
                _collider.enabled = true;
                _visual.SetActive(true);

                if (DestroyOnBuildingDestroy)
                {
                    Destroy(gameObject);
                }
                _building = null;
                
                if (OnceOnly)
                {
                    Destroy(gameObject);
                }
            }
        }

        public void Click(Vector3 point, int mouseButton)
        {
            // Ignores clicks during a drag selection or while locked, and only the left button (0)
            // acts.
            if (global_selection.dragSelect || Locked) return;

            if (mouseButton == 0)
            {
                ActionsManager.instance.Buildings.CallBuildingSlotClicked(this);
            }
        }
        
        #region Hover indicator

        void OnMouseEnter()
        {
            if (RaycastManager.PointerOverGameObject) return;

            if (Building != null)
            {
                // With a building present, a weapons panel shows if it has weapons, and the
                // garrison cursor is chosen only if some player flag can garrison and has no
                // garrison yet.
                if (Building.BuildingWeapons.Count > 0)
                {
                    UI_MiniUnitPanel.instance.ShowPanel_Building(Building);
                }

                if (Building.Garrisonables.Count > 0)
                {
                    if (NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Any(n => n.Value != null && n.Value.UnitStats.CanGarrison && n.Value.Garrison == null))
                    {
                        CursorManager.instance.SetArchersOnWallCursor();
                        return;
                    }
                    CursorManager.instance.SetBuildingCursor();
                    return;
                }
                
                CursorManager.instance.SetBuildingCursor();
                return;
            }
            
            
            // An empty slot fades its icon to white over 0.2 seconds; ResetCursor cancels the
            // tween and restores normalColor.
            LeanTween.color(visualIconGO, Color.white, 0.2f);
            CursorManager.instance.SetBuildingSlotCursor();
        }
        
        void OnMouseOver()
        {
            if (RaycastManager.PointerOverGameObject) return;

            // Re-arming a 0.1 second ResetCursor on each over event resets cursor and highlight
            // shortly after these events stop, such as when the pointer moves onto UI.
            CancelInvoke("ResetCursor");
            Invoke("ResetCursor", 0.1f);
        }

        void ResetCursor()
        {
            CancelInvoke("ResetCursor");
            CursorManager.instance.ResetCursor();
            LeanTween.cancel(visualIconGO);
            visualIcon.color = normalColor;
        }

        void OnMouseExit()
        {
            this.ResetCursor();
            UI_MiniUnitPanel.instance.HidePanel();
        }
        
        #endregion
    }
}
