/*
 * Drives a building through its levels, from unbuilt at currentLevel -1 up to the last entry of
 * Levels. Build locks the slot, takes the slot's owner and calls Upgrade, which pays and applies
 * the next level's data and raises the level by one, then broadcasts the build. OnBuild reacts to
 * that broadcast by spawning the building's combat flag. Each level's visual pieces rise one after
 * another through a coroutine chain over the shared _activeVisuals list. DestroyBuilding undoes
 * the capacity of every level reached, pays destroy rewards, broadcasts and sinks the object
 * before removing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using SoltaVex.Citizens.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace SoltaVex.Citizens.Buildings
{
    /// <summary>
    /// Destruction setup for one level. DestructionPhysics uses only the entries whose Level equals
    /// the building's current level, so several entries may share a level.
    /// </summary>
    [Serializable]
    public class BuildingDestruction
    {
        public int Level;
        public RayFire.RayfireRigidRoot RayFire;
        public GameObject ToDeactivate;
        public List<GameObject> ToActivate = new List<GameObject>();
        public List<GameObject> MultipleDeactivations = new List<GameObject>();
    }

/// <summary>
/// One animated piece of a level's model. Upgrade drops it to InitialY, and BeginVisualBuilds eases
/// it back to local Y 0 over BuildingTime seconds and then sets Complete.
/// </summary>
[Serializable]
    public class Visual
    {
        /// <summary>
        /// BeginVisualBuilds chooses the next piece to animate as the first active visual still
        /// false here.
        /// </summary>
        public bool Complete = false;
        public GameObject GameObject;
        public float BuildingTime;
        public float InitialY = -5;
        /// <summary>
        /// When true, CompleteVisual hides the piece after the whole chain ends.
        /// ShowBuildingVisuals shows only pieces with this set to false.
        /// </summary>
        public bool DisableOnEnd = true;
        public AudioClip Sound;
    }

    [Serializable]
    public class BuildingModifierInfo
    {
        public Building Assignee;
        public GameObject VisualIcon;
    }

    [Serializable]
    public class ResourceModifier
    {
        public Resource Resource;
        public Modifier Modifier;
    }

    /// <summary>
    /// Data for one level. Index 0 is the first build and later indices are upgrades, and the Costs
    /// at an index are what is paid to reach that index.
    /// </summary>
    [Serializable]
    public class BuildingLevel
    {
        public List<Visual> Visuals;
        public List<ResourceAmount> Costs = new List<ResourceAmount>();
        public List<Capacity> AddCapacitiesOnBuild = new List<Capacity>();
        public List<ResourceAmount> AddResOnBuild = new List<ResourceAmount>();
        public List<ResourceAmount> AddResOnDestroy = new List<ResourceAmount>();
        /// <summary>
        /// Each object here is hidden on reaching this level and replaced by a clone that sinks 10
        /// units over one second and then destroys itself.
        /// </summary>
        public List<GameObject> ToDisable;
    }

    [Serializable]
    public class WeaponData
    {
        public Sprite Icon;
        public float Damage;
        public float Cooldown;
        public float MaxRange;
        public float MinRange;
    }

    public class Building : MonoBehaviour, Clickable
    {
        public string CivilisationId;
        public SoltaVex.Citizens.Cultures.Civilisation Owner;
        public bool CanReplenishUnits = false;
        public bool HasCustomSounds;
        public bool BuildOnStart = false;
        public bool IsBuilt = false;
        public bool SuppressSound;

        public List<AudioClip> ClickSounds = new List<AudioClip>();
        public List<Garrisonable> Garrisonables = new List<Garrisonable>();
        public List<BuildingWeapon> BuildingWeapons = new List<BuildingWeapon>();

        public AudioClip BuildSound;
        public AudioClip DestructionSound;

        public List<ClickActions> Actions;
        public List<UnityEvent> OnBuildEvents;

        /// <summary>
        /// -1 means not built. Upgrade raises it by one only while a next level exists, so it stays
        /// between -1 and Levels.Count - 1.
        /// </summary>
        [SerializeField] int currentLevel = -1;

        public int Level
        {
            get { return currentLevel; }
        }

        [SerializeField] private AudioSource _audioSource;
        public List<BuildingLevel> Levels = new List<BuildingLevel>();
        public List<BuildingDestruction> Destructions = new List<BuildingDestruction>();
        public List<ExternalBuildingUpgrade> Upgrades = new List<ExternalBuildingUpgrade>();

        /// <summary>
        /// Copy of the visuals list being animated by the current build or upgrade.
        /// BeginVisualBuilds and CompleteVisual both read it.
        /// </summary>
        private List<Visual> _activeVisuals;

        
        /// <summary>
        /// Set by DestroyBuilding. Click ignores the building once it is set, and CheckDeadFlag
        /// does not start a second destruction.
        /// </summary>
        public bool SetToDestroy;

        public string ID;
        public string Name;
        public string Description;
        public string LoreDescription;
        public Sprite Sprite;
        public BuildingType BuildingType;
        public UnitObject UnitObject;
        public UnitObjectCopy UnitObjectCopy;
        public SpawnArea SpawnArea;
        public RecruitmentQueue RecruitmentQueue;
        public BuildingSlot BuildingSlot;
        public Flag BuildingFlag;

        /// <summary>
        /// Counts the buildings in the manager's list that share this ID, including this one if it
        /// is listed.
        /// </summary>
        public int NumOfBuilt =>
            BuildingsManager.instance.CurrentBuildingsScripts.Where(n => n.ID == ID).Count();

        /// <summary>
        /// The handlers receive events for every building and filter for this one. OnDestroy
        /// removes these same three subscriptions.
        /// </summary>
        private void Awake()
        {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += OnBuild;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += OnBuildingDestroyed;
            ActionsManager.instance.Combat.OnFlagDieCallback += CheckDeadFlag;
        }

        /// <summary>
        /// Only weapons that are non-null, active and enabled, and flagged ShowInUi are listed, in
        /// list order.
        /// </summary>
        public List<WeaponData> GetWeaponData()
        {
            List<WeaponData> weaponData = new List<WeaponData>();
            foreach (var w in BuildingWeapons)
            {
                if (w != null)
                {
                    if (w.isActiveAndEnabled)
                    {
                        if (!w.ShowInUi) continue;
                        weaponData.Add(new WeaponData()
                        {
                            Cooldown = w.Cooldown,
                            Damage = w.GetDisplayDamage(),
                            MaxRange = w.MaximumDistance,
                            MinRange = w.MinimumDistance,
                            Icon = w.Icon
                        });
                    }
                }
            }

            return weaponData;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Gives each click action a link back to this building.
            foreach (var a in Actions)
            {
                a.OwnerBuilding = this;
            }

            UnitObjectCopy = UnitsManager.instance.GetCopy(UnitObject);

            // A pre-placed building hides the slot's visual and builds one second later through
            // DelayedBuild. That call takes costs only when the slot owner is the player.
            if (BuildOnStart)
            {
                BuildingSlot.DisableVisual();
                
                Invoke("DelayedBuild", 1);
            }
        }

        public void DelayedBuild()
        {
            Build(BuildingSlot);
        } 

        void OnDestroy()
        {
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= OnBuild;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= OnBuildingDestroyed;
            ActionsManager.instance.Combat.OnFlagDieCallback -= CheckDeadFlag;
            // When the building object goes away, its flag is killed if it is still alive.
            if(BuildingFlag != null)
            if (BuildingFlag.IsAlive)
            {
                BuildingFlag.Die(null,false);
            }
        }

        /// <summary>
        /// Matches by Id, so a different instance with the same Id counts as present.
        /// </summary>
        public UiCondition HasUpgrade(ExternalBuildingUpgrade upgrade)
        {
            foreach (var u in Upgrades)
            {
                if (u.Id == upgrade.Id)
                {
                    return new UiCondition() { Result = true };
                }
            }

            return new UiCondition() { Result = false };
        }
        
        /// <summary>
        /// Returns the opposite result of HasUpgrade.
        /// </summary>
        public UiCondition DoesNotHaveHasUpgrade(ExternalBuildingUpgrade upgrade)
        {
            foreach (var u in Upgrades)
            {
                if (u.Id == upgrade.Id)
                {
                    return new UiCondition() { Result = false};
                }
            }

            return new UiCondition() { Result = true };
        }


        /// <summary>
        /// Destroys the building when its own flag dies. It returns early when destruction has
        /// already started.
        /// </summary>
        void CheckDeadFlag(Flag flag, Flag killer)
        {
            if (flag != BuildingFlag) return;
            if (SetToDestroy) return;
            DestroyBuilding();
        }

        protected virtual void OverrideCost()
        {
        }

        /// <summary>
        /// Returns the price of the next step: Levels[0] before building, Levels[currentLevel + 1]
        /// while upgrades remain, and otherwise the current level's costs. With three levels,
        /// currentLevel 1 gives Levels[2].Costs, and currentLevel 2 also gives Levels[2].Costs.
        /// </summary>
        public List<ResourceAmount> GetCosts()
        {
            if (currentLevel == -1)
            {
                return Levels[0].Costs;
            }

            //If there are more upgrade levels left
            if (currentLevel + 1 < Levels.Count)
            {
                //The costs to upgrade are the costs of the next level
                return Levels[currentLevel + 1].Costs;
            }

            //If not keep the last recorded costs
            return Levels[currentLevel].Costs;
        }
        
        /// <summary>
        /// A level above the last index gives an empty list instead of an exception. The level must
        /// not be negative.
        /// </summary>
        public List<ResourceAmount> GetCosts(int level)
        {
            if (level > Levels.Count - 1)
            {
                return new List<ResourceAmount>();
            }
            return Levels[level].Costs;
        }
        /// <summary>
        /// Runs for every built-building broadcast and returns unless the building is this one. It
        /// sets up the spawn area for the slot owner's battle player, or with no argument when the
        /// slot has no owner. It then spawns the flag at the spawn area, links the flag to this
        /// collider and building, and turns on its UI. Each weapon gets the flag as its owner
        /// before the build events fire.
        /// </summary>
        protected virtual void OnBuild(Building placable)
        {
            if (placable != this)
            {
                return;
            }

            if (BuildingSlot.Owner != null)
            {
                SpawnArea.Setup(BuildingSlot.Owner.GetBattlePlayer());
            }
            else
            {
                SpawnArea.Setup();
            }

            BuildingFlag = SpawnArea.SpawnFlag(UnitObject, SpawnArea.transform.position, false, true);

            BuildingFlag.Collider = GetComponent<Collider>();

            BuildingFlag.OwnerBuilding = this;

            BuildingFlag.transform.rotation = BuildingSlot.transform.rotation;

            SoltaVex.UI.BuildingUI ui = BuildingFlag.GetComponentInChildren<SoltaVex.UI.BuildingUI>(true);

            ui.gameObject.SetActive(true);

            ui.InitialiseBuildingUi();

            foreach (var wep in BuildingWeapons)
            {
                wep.OwnerFlag = BuildingFlag;
            }

            foreach (var e in OnBuildEvents)
            {
                if (e != null)
                {
                    e.Invoke();
                }
            }
        }

        /// <summary>
        /// Advances one level when one remains and otherwise does nothing. The order matters: costs
        /// are taken through GetCosts while currentLevel still points below the target, so the
        /// target level's costs are paid. Next the visuals are reset and animated, then capacities
        /// and resources are added, and only then is currentLevel incremented.
        /// </summary>
        public void Upgrade(bool takeCosts)
        {
            //If there are more upgrade levels left
            if (currentLevel + 1 < Levels.Count)
            {
                if (takeCosts)
                {
                    TakeResources();
                }

                // Each piece is shown and dropped to InitialY so that BeginVisualBuilds can raise
                // it to 0.
                foreach (var visuals in Levels[currentLevel + 1].Visuals)
                {
                    visuals.GameObject.SetActive(true);
                    var position = visuals.GameObject.transform.localPosition;
                    position = new Vector3(position.x, visuals.InitialY, position.z);
                    visuals.GameObject.transform.localPosition = position;
                }

                foreach (var g in Levels[currentLevel + 1].ToDisable)
                {
                    // The clone sits under the same parent and carries the sinking animation,
                    // while the original stays hidden.
                    var clone = Instantiate(g);
                    clone.transform.parent = g.transform.parent;
                    g.SetActive(false);
                    LeanTween.moveLocalY(clone, -10, 1).setDestroyOnComplete(true);
                }

                BuildVisuals(Levels[currentLevel + 1].Visuals);

                foreach (var capacity in Levels[currentLevel + 1].AddCapacitiesOnBuild)
                {
                    ResourcesManager.instance.ChangeStorageCapacity(capacity.AcceptedResources, capacity.Amount);
                }

                foreach (var earnResources in Levels[currentLevel + 1].AddResOnBuild)
                {
                    ResourcesManager.instance.AddResource(earnResources.Resource, earnResources.Amount);
                }

                currentLevel++;
                // The first build reaches this point before Build broadcasts to OnBuild, which
                // spawns the flag. LevelUp is therefore called only from level 1 upwards.
                if (currentLevel > 0)
                {
                    BuildingFlag.LevelUp();
                }

                ActionsManager.instance.Buildings.CallUpgradedBuilding(this);
                // Each attached external upgrade is dropped 15 units and then raised back over 3
                // seconds.
                foreach (var upgrade in Upgrades)
                {
                    upgrade.transform.position -= new Vector3(0, 15, 0);
                    LeanTween.moveY(upgrade.gameObject, upgrade.transform.position.y + 15, 3);
                }
            }
        }

        public void Upgrade()
        {
            Upgrade(true);
        }

        /// <summary>
        /// Hides every level's visuals, then shows the pieces of level i that stay visible after
        /// building, meaning those with DisableOnEnd false. i must be a valid index.
        /// </summary>
        public void ShowBuildingVisuals(int i)
        {
            foreach (var l in Levels)
            {
                foreach (var g in l.Visuals)
                {
                    g.GameObject.SetActive(false);
                }
            }

            foreach (var v in Levels[i].Visuals)
            {
                if (!v.DisableOnEnd)
                    v.GameObject.SetActive(true);
            }
        }

        /// <summary>
        /// True while a next level exists. With three levels it is true at currentLevel -1, 0 and
        /// 1, and false at 2.
        /// </summary>
        public bool CanUpgrade()
        {
            //If there are more upgrade levels left
            if (currentLevel + 1 < Levels.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deducts the list from GetCosts. The null-conditional skips the deduction when no
        /// resources manager exists.
        /// </summary>
        public void TakeResources()
        {
            foreach (var cost in GetCosts())
            {
                ResourcesManager.instance?.TakeResource(cost.Resource, cost.Amount);
            }
        }

        /// <summary>
        /// Marks the building, kills garrison occupiers and closes its action panel if it is shown.
        /// It then reverses the capacity of every level reached, pays each level's AddResOnDestroy,
        /// removes the building from the manager and broadcasts the destruction. The object sinks
        /// 10 units over 4 seconds before Kill destroys it, and debris physics runs only when the
        /// settings enable it.
        /// </summary>
        public virtual void DestroyBuilding()
        {
            SetToDestroy = true;
            foreach (var g in Garrisonables)
            {
                if (g.Occupier != null)
                {
                    g.Occupier.Die(null, false);
                }
            }

            if (UI_ActionCanvas.Instance.PanelEnabled)
            {
                if (UI_ActionCanvas.Instance.building == this)
                {
                    UI_ActionCanvas.Instance.HidePanel();
                }
            }

            // Covers levels 0 through Level. At Level -1 the body never runs, so an unbuilt
            // building reverses nothing.
            for (int l = 0; l < Level+1; l++)
            {
                foreach (var capacity in Levels[l].AddCapacitiesOnBuild)
                {
                    ResourcesManager.instance.ChangeStorageCapacity(capacity.AcceptedResources, -capacity.Amount);
                }

                foreach (var earnResources in Levels[l].AddResOnDestroy)
                {
                    ResourcesManager.instance.AddResource(earnResources.Resource, earnResources.Amount);
                }
            }

            UI_ActionCanvas.Instance.HidePanelWhenBuildingIsDestroyed(this);
            gameObject.AddComponent<ClickSuppress>();
            BuildingsManager.instance.RemoveBuildingFromLists(this);
            ActionsManager.instance.Buildings.CallDestroyBuilding(this);

            var explosion = Managers.VisualEffectsManager.VisualEffectsManager.Instance.Lib.DestroyBuildingEffect;
            var vol = Instantiate(explosion);
            vol.transform.position = transform.position;
            LeanTween.moveY(gameObject, transform.position.y + -10, 4).setOnComplete(Kill);

            if (SettingsManager.Instance.DestructionPhysics)
            {
                DestructionPhysics();
            }
        }

        /// <summary>
        /// Applies the destruction entries that match the current level: it hides the listed
        /// objects, shows their replacements and activates the RayFire root. The root is detached
        /// from its parent so that destroying the building's object does not take it along, and it
        /// gets a DelayedDestroy with delay 20.
        /// </summary>
        void DestructionPhysics()
        {
            foreach (var d in Destructions)
            {
                if (d.Level == Level)
                {
                    if (d.ToDeactivate != null)
                    {
                        d.ToDeactivate.SetActive(false);
                    }

                    foreach (var m in d.MultipleDeactivations)
                    {
                        m.SetActive(false);
                    }

                    foreach (var a in d.ToActivate)
                    {
                        a.SetActive(true);
                    }

                    if (d.RayFire != null)
                    {
                        d.RayFire.gameObject.SetActive(true);
                        d.RayFire.transform.parent = null;
                        d.RayFire.Initialize();
                        d.RayFire.gameObject.AddComponent<DelayedDestroy>().delay = 20;
                    }
                }
            }
        }

        void Kill()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Adds back half of each amount from GetCosts, one resource every 500 milliseconds.
        /// </summary>
        public async void GetResourcesAfterDestroy()
        {
            Vector3 position = this.gameObject.transform.position;

            foreach (var cost in GetCosts())
            {
                var refund = cost.Amount / 2;
                ResourcesManager.instance.AddResource(cost.Resource, refund);
                await Task.Delay(500);
            }
        }

        void OnBuildingDestroyed(Building building)
        {
            if (building == this)
            {
                PlaySound(DestructionSound);
            }
        }

        /// <summary>
        /// Eases one piece to local Y 0 over its BuildingTime, plays its sound when custom sounds
        /// are on and not suppressed, and waits that same time. It then marks the piece complete
        /// and starts the next incomplete piece, so the pieces rise in sequence, and calls
        /// CompleteVisual when none remain. For example, pieces with times 2 and 3 finish after 5
        /// seconds.
        /// </summary>
        public IEnumerator BeginVisualBuilds(Visual effect)
        {
            LeanTween.moveLocalY(effect.GameObject, 0, effect.BuildingTime).setEaseOutCubic();
            if (!SuppressSound && HasCustomSounds) PlaySound(effect.Sound);
            yield return new WaitForSeconds(effect.BuildingTime);
            effect.Complete = true;
            Visual nextVisual = _activeVisuals.FirstOrDefault(n => !n.Complete);
            if (nextVisual != null)
            {
                StartCoroutine(BeginVisualBuilds(nextVisual));
            }
            else
            {
                CompleteVisual();
            }
        }

        /// <summary>
        /// Hides the pieces flagged DisableOnEnd and clears SuppressSound so that later sounds
        /// play.
        /// </summary>
        public void CompleteVisual()
        {
            foreach (var visual in _activeVisuals)
            {
                if (visual.DisableOnEnd)
                    visual.GameObject.SetActive(false);
            }

            SuppressSound = false;
            return;
        }

        /// <summary>
        /// Costs are taken only when the slot's owner is the player, so slot and slot.Owner must be
        /// set.
        /// </summary>
        [ContextMenu("Build")]
        public void Build(BuildingSlot slot)
        {
            bool takeCosts = slot.Owner.IsPlayer;
            Build(slot, takeCosts);
        }

        /// <summary>
        /// Locks the slot, takes its owner, advances to the next level and marks the building
        /// built. It then broadcasts the build, which runs OnBuild on this building and
        /// PlayBuildSounds on each civilisation that has subscribed.
        /// </summary>
        public void Build(BuildingSlot slot, bool takeCosts)
        {
            BuildingSlot = slot;
            if (BuildingSlot != null)
            {
                BuildingSlot.Lock(1, false);
            }

            Owner = slot.Owner;
            Upgrade(takeCosts);
            IsBuilt = true;
            ActionsManager.instance.Buildings.CallBuiltBuilding(this);
        }

        /// <summary>
        /// The list is copied, but the Visual objects are shared with the level data, so their
        /// Complete flags change there. The list must not be empty, because its first entry starts
        /// the chain.
        /// </summary>
        public void BuildVisuals(List<Visual> visualsToBuild)
        {
            _activeVisuals = new List<Visual>(visualsToBuild);
            StartCoroutine(BeginVisualBuilds(_activeVisuals[0]));
        }

        /// <summary>
        /// Plays only when a sound manager exists and the clip is set.
        /// </summary>
        void PlaySound(AudioClip clip)
        {
            if (SoundManager.Instance && clip != null)
            {
                SoundManager.Instance.Play(clip, ref _audioSource);
            }
        }


        /// <summary>
        /// Click sound cooldown. A left click with sound clears it, and ResetSoundCooldown restores
        /// it 10 seconds later.
        /// </summary>
        private bool canPlaySound = true;

        /// <summary>
        /// Ignored for AI-owned buildings, buildings being destroyed and during drag selection.
        /// Only left clicks (button 0) broadcast the click, with at most one click sound per 10
        /// seconds.
        /// </summary>
        public void Click(Vector3 point, int mouseButton)
        {
            if (Owner.IsAi) return;
            if (SetToDestroy) return;
            if (global_selection.dragSelect) return;
            if (mouseButton == 0)
            {
                if (canPlaySound)
                {
                    SoundManager.Instance.RandomSoundEffect(ClickSounds);
                    canPlaySound = false;
                    Invoke("ResetSoundCooldown", 10);
                }

                ActionsManager.instance.Buildings.CallBuildingClicked(this);
            }
        }

        void ResetSoundCooldown()
        {
            canPlaySound = true;
        }

        /// <summary>
        /// Editor helper that refills Actions from every ClickActions on this object and its
        /// children.
        /// </summary>
        [ContextMenu("EDTIOR: Reinitialise Actions")]
        public void EDITOR_ReinitialiseActions()
        {
            Actions = this.GetComponentsInChildren<ClickActions>().ToList();
        }

        /// <summary>
        /// Succeeds only on an exact level match, and the failure message carries the level that is
        /// needed.
        /// </summary>
        public UiCondition HasExactLevel(int level)
        {
            if (Level == level)
            {
                return new UiCondition() { Message = $"", Result = true };
            }

            return new UiCondition()
                { Message = $"ConditionNeedsExactLevel {level.ToString()}", Result = false };
        }
        
        /// <summary>
        /// Succeeds when the current level is at or above the given level. An unbuilt building at
        /// -1 passes only for -1 or lower.
        /// </summary>
        public UiCondition HasMinimumLevel(int level)
        {
            if (Level >= level)
            {
                return new UiCondition() { Message = $"", Result = true };
            }

            return new UiCondition()
                { Message = $"ConditionNeedsHigherLevel", Result = false };
        }
    }
}
