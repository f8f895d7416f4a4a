/*
 * Runs one squad on the battlefield: a single pooled health value shared by a banner carrier and
 * soldier objects placed on formation anchors, moved by a pathfinding follower that chases a
 * separate follow transform. Initialise or SetupUnits has to run right after instantiation, as
 * SpawnUpgrade does, because Start and Update read UnitStats. Start subscribes to game events and
 * starts repeating timers for cooldowns, state, movement orders, props and ranges, and OnDestroy
 * removes those subscriptions. Update decides whether to charge or attack. TakeDamage turns lost
 * health into dead soldiers and calls Die at zero. Rotation is computed in a job that LateUpdate
 * applies.
 */
using System;
using UnityEngine;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Battlefield.Units;
using System.Collections.Generic;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using System.Linq;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.VisualEffectsManager;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.UI;
using Unity.Jobs;
using Unity.Collections;
using WusModApi;


namespace SoltaVex.Citizens{

    /// <summary>
    /// Each squad is listed in NewBattlefield.Flags from Start until OnDestroy, and in its owner's
    /// OwnedFlags from Initialise until Die or DeSpawnUnit removes it.
    /// </summary>
    public class Flag : MonoBehaviour, Clickable, CachedComponents, IUnit{

        /// <summary>
        /// When set, StopMove logs each stop to the console.
        /// </summary>
        public bool DebugUnit;

        /// <summary>
        /// Stores the viewer name and id, then raises the units event so listeners see the new
        /// values; until this runs the name is empty and the id is -1.
        /// </summary>
        public void GiveName(string twitchName, int twitchId){

            TwitchUsername = twitchName;
            TwitchId = twitchId;

            ActionsManager.instance.Units.CallOnFlagGivenName(this);

        }

        public List<FlagVisuals> FlagVisuals = new List<FlagVisuals>();
        /// <summary>
        /// Position that ForcePathMovement samples once per second to detect a squad that has
        /// stalled; Start seeds it.
        /// </summary>
        public Vector3 lastCachedPosition;

        public string TwitchUsername = "";
        public int TwitchId = -1;

        /// <summary>
        /// Props hung on single soldiers by AddProp. CheckTimedProps counts each one down once per
        /// second and returns it to its pool, and Die returns all of them at once.
        /// </summary>
        public List<TimedProp> TimedProps = new List<TimedProp>();

        /// <summary>
        /// Angle in degrees: a new Target lying further than this from the current facing makes the
        /// Target setter mirror the formation through RotateFormation.
        /// </summary>
        public float RecalculationAngle = 45f;

        /// <summary>
        /// Created in Initialise. SetStats feeds it level data, and AddMod and RemoveMod call
        /// UpdateStats after changing StatModifiers, so the speed, range and cooldown read from it
        /// track those changes.
        /// </summary>
        public BaseFlagStats BaseStats;

        public bool CanReplenish;

        	/// <summary>
        	/// Summoned companions. Die first drops entries whose Flag is gone, then destroys with
        	/// selfDestroy those whose summon data says they die with their owner.
        	/// </summary>
        	public List<SummonedPet> Summons = new List<SummonedPet>();

        public List<EnemyDistanceData> EnemyDistance = new List<EnemyDistanceData>();

        public Transform CachedTransform { get; set; }

        private GameObject _cachedGameobject;
        /// <summary>
        /// Fetched in Awake; Initialise sets it to null for buildings after removing their sphere
        /// collider.
        /// </summary>
        public Collider Collider;
        public GameObject CachedGameObject{

            get{
                return _cachedGameobject;
            }

            set {
                _cachedGameobject = value;
            }

        }

        /// <summary>
        /// Health is one pooled value for the whole squad, so the squad counts as alive while any
        /// of that pool remains, whatever the soldier objects show.
        /// </summary>
        public bool IsAlive => Health > 0;

        public bool IsInGarrison => Garrison != null;

        public string Id => UnitStats.ID;

        /// <summary>
        /// The position argument is not used. The result is the avoidance radius, which grows and
        /// shrinks with each soldier added or removed, or 0 when there is no follower or avoidance
        /// is off.
        /// </summary>
        public float GetRadius(Vector3 position){
            if(AIPath != null && AIPath.enableLocalAvoidance){
                return AIPath.radius;
            }
            return 0;
        }


        public UnitUI UnitUi;

        public UnitObjectCopy UnitStats;

        public GameObject _ObjectTarget;
        public GameObject ObjectTarget {
            get{
                return _ObjectTarget;
            }
            set{
                _ObjectTarget = value;
            }

        }

        /// <summary>
        /// Written every 0.1 s by CheckState and read by the charge check in Update.
        /// </summary>
        public UnitState State;

        /// <summary>
        /// Counts as reached when there is no follower, so non-building squads without one have
        /// MoveToPosition cleared by Update at once.
        /// </summary>
        public bool ReachedDestinationDynamic{

            get{
                if(AIPath == null)
                {
                    return true;
                }
                return AIPath.reachedDestination;
            }

        }
        
        /// <summary>
        /// Checks run in priority order: dead; then fighting (any soldier mid-attack, or the attack
        /// cooldown still running); then charging, moving and idle. Moving and idle need every
        /// soldier to agree, so in a squad where some soldiers walk and others stand, State keeps
        /// its previous value.
        /// </summary>
        public void CheckState(){

            if(!IsAlive){
                State = UnitState.Dead;
                return;
            }

            if(SubUnits.Any(n => n.IsAttacking) || Time.time < NextAttackTime){
                State = UnitState.Fighting;
                return;
            }
            if(SubUnits.All(n => n._isMoving))
            {
                if(StatModifiers.Any(n => n.Id == "Charge"))
                {
                    State = UnitState.Charging;
                    return;
                }
            }

            if(SubUnits.All(n => n._isMoving)){
                State = UnitState.Moving;
                return;
            }

            if(SubUnits.All(n => n._isMoving == false)){
                State = UnitState.Idle;
                return;
            }

        }


        /// <summary>
        /// Per-frame driver that does nothing while paused. After the death check and the turn
        /// toward the last target, work is spread across frames: avoidance unlocks and melee swing
        /// animations every fifth frame, charge and attack decisions every second frame. A stun
        /// returns early, and so do buildings, so the later steps (clearing finished moves,
        /// restoring speed, idling soldiers) do not run for them that frame.
        /// </summary>
        private void Update()
        {
            if(GameStateManager.Instance.Paused){
                return;             
            }
            
            // initialised is false until Initialise finishes and again once Die starts, so Die
            // can't run on a half-built squad.
            if(Health <= 0 && initialised){
                Die();
            }



            // Keeps the squad facing the flag it last attacked; Rotate filters out moves,
            // garrisons and the other cases in which it must not turn.
            if(IsAlive && LastAttacked){
                Rotate(LastAttacked.CachedTransform.position);
            }


            // AttackEnemy locks the avoidance agent so the squad holds its ground while fighting.
            // Every fifth frame this releases the lock when nothing is in melee range, when the
            // order is a move or garrison order, or when an explicit attack target has left melee
            // range.
            if(Time.frameCount % 5 == 0 && AIPath != null && AIPath.enableLocalAvoidance && AIPath.rvoSettings.locked){
                if(GetEnemiesNearby().Count == 0){
                    AIPath.rvoSettings.locked = false;
                }
                if(CurrentOrder == "MoveToPosition" || CurrentOrder == "GoToGarrison"){
                    AIPath.rvoSettings.locked = false;
                }
                if(CurrentOrder == "AttackEnemy" && CustomAttackTarget && !GetEnemiesNearby().Contains(CustomAttackTarget)){
                    AIPath.rvoSettings.locked = false;
                }
            }

            if(AIPath != null){
                // Garrisoned squads report speed 0 even if the follower still has velocity, which
                // keeps missile squads in a garrison able to fire, since AttackEnemy refuses to
                // shoot above VelocityToDamage.
                CurrentSpeed = Garrison == null ? AIPath.velocity.magnitude : 0;
                if(AIPath.canMove && CurrentSpeed > 0){
                    _lastNavmeshAgentSpeed = AIPath.maxSpeed;
                }
            }
            
            // Melee swing animations only. Every fifth frame, when a melee squad that is not
            // animation-driven is nearly stopped, each living soldier not already attacking plays
            // an attack animation at the first living enemy in melee range. Damage comes
            // separately from AttackEnemy.
            if(Time.frameCount % 5 == 0  && UnitStats.CombatType == CombatType.Melee && _velocity < VelocityToDamage && !UnitStats.AnimationDrivenAttack){
                var enemy = GetEnemiesNearby().FirstOrDefault(n => n != null && n.IsAlive);
                if(enemy != null){
                    for (int i = 0; i < SubUnits.Count; i++)
                    {
                        if(SubUnits[i].Dead || !(UnitStats.CombatType == CombatType.Melee) || SubUnits[i].IsAttacking)
                        {
                            continue;
                        }

                        SubUnits[i].AttackAnim(enemy);
                        
                    }
                }
            }

            // While stunned, every soldier goes idle and the follower's top speed is held at 0.
            // The early return also skips the speed restore further down, which puts
            // BaseStats.Speed back on the first frame after the stun has expired.
            var stunnedEffect = StatusEffects.FirstOrDefault(n => n.Id == "Stunned");
            if(stunnedEffect != null){
                foreach (var item in SubUnits)
                {
                    item.WalkToIdle();
                }
                if(AIPath && AIPath.maxSpeed != 0){
                    AIPath.maxSpeed = 0;
                }
                return;
            }

            // Buildings stop here, so none of the charge, attack or order-clearing steps below run
            // for them from Update.
            if(UnitStats.IsBuilding)
            return;

            if(Time.frameCount % 2 == 0)
            {
                var forceAttack = ShouldForceAttack();

                // A charge starts only for units with the charge keyword, when no Charge status is
                // running, the squad is Moving, nextCharge has passed, and the target is closer
                // than ChargeDistance but further than twice the attack range. With ChargeDistance
                // 20 and AttackRange 2, a target 10 units away triggers a charge and one 3 units
                // away does not.
                if(UnitStats.KeyWords.Contains("KWord_Charge"))
                {
                    if(ObjectTarget != null)
                    {
                        var distanceToTarget = Vector3.Distance(ObjectTarget.transform.position, CachedTransform.position);

                        if(StatusEffects.FirstOrDefault(n => n.Id == "Charge") == null 
                        && State == UnitState.Moving 
                        && Time.time > nextCharge 
                        && distanceToTarget < CurrentLevelData.ChargeDistance 
                        && distanceToTarget > CurrentLevelData.AttackRange * 2)
                        {
                            if(ObjectTarget.TryGetComponent(out Flag target))
                            {
                                // By operator precedence this reads (building and anti-building
                                // keyword) or not a building, so squads without the anti-building
                                // keyword charge only at non-building targets.
                                if(target.UnitStats.IsBuilding && UnitStats.KeyWords.Contains("KWord_AntiBuilding") || !target.UnitStats.IsBuilding)
                                AddCharge();
                            }
                        }

                    }
                }


                // An attack needs the cooldown to have passed and the squad to be below 10% of its
                // top speed, unless ShouldForceAttack allows striking while it moves.
                if(UnityEngine.Time.time > NextAttackTime && (_velocity < VelocityToDamage || forceAttack)){

                    if(forceAttack){

                        // A forced attack with no order or with an attack order sets the
                        // destination to the current position, so the squad stops where it stands.
                        if(CurrentOrder == string.Empty || CurrentOrder == "AttackEnemy"){
                            Target = CachedTransform.position;
                        }

                    }

                    // Destroyed flags compare equal to null in Unity, so their leftover entries
                    // are dropped before the attack.
                    UnitsInMeleeRange.RemoveAll(n => n == null);
                    DoAttack();

                }
            }

            


            // A finished MoveToPosition order is cleared, so ShouldForceAttack and the order
            // marker treat the squad as having no order again.
            if(AIPath && AIPath.canMove && ReachedDestinationDynamic && CurrentOrder == "MoveToPosition"){
                CurrentOrder = string.Empty;
            }
            if(Garrison == null && !UnitStats.IsBuilding && CurrentOrder == "MoveToPosition" && ReachedDestinationDynamic){
                CurrentOrder = string.Empty;
            }
            
            // The follower's top speed is reset to BaseStats.Speed every frame. This undoes the
            // stun's 0 and picks up any change the stats have gone through, for example from
            // modifiers added by AddCharge.
            _lastNavmeshAgentSpeed = BaseStats.Speed;
            if(AIPath && AIPath.maxSpeed != _lastNavmeshAgentSpeed){
                AIPath.maxSpeed = _lastNavmeshAgentSpeed;
            }

            // Outside combat, or once dead, WalkToIdle is called on every soldier each frame.
            if(!IsAlive || NewBattlefield.Instance.State != BattleState.Combat){
                foreach (var item in SubUnits)
                {
                    item.WalkToIdle();
                }
            }     

        }


        /// <summary>
        /// Starts a charge. It shows a label that follows the flag above the unit UI, replaces any
        /// Charge status with a fresh 5 s one, and plays a charge sound if the unit has any. It
        /// adds two 4 s modifiers: a movement bonus of ChargeSpeedBonus percent and a 100% damage
        /// amplification. It tightens avoidance and sets nextCharge to now plus ChargeCooldown.
        /// </summary>
        private void AddCharge(){

            var chargeEffect = VisualEffectsManager.Instance.Lib.ChargePrefab.Spawn(UnitUi.SelfTransform.position + new Vector3(0, 6, 0), LocalizationManager.instance.GetText("txt_charging"));
            chargeEffect.enableFollowing = true;
            chargeEffect.followedTarget = transform;
            // Removing first keeps at most one Charge status, so a new charge restarts the 5 s
            // timer and does not stack it.
            StatusEffects.RemoveAll(n => n.Id == "Charge");
            StatusEffects.Add(new StatusEffect(){Duration = 5f, Id = "Charge", Permanent = false});
            if(UnitStats.Original.UnitChargeSounds.Count > 0){
                SoundManager.Instance.RandomSoundEffect(UnitStats.Original.UnitChargeSounds, AudioSource);
            }

            chargeModCached = new UnitAbilityModifier(){
                Duration = 4,
                Id = "ChargeBonus",
                AppliesToUnitWithKeyword = "ANY",
                ModType = ModifierType.Movement,
                Percentage = CurrentLevelData.ChargeSpeedBonus,
                IsPermanent = false,
            };
            
            chargeDamageModCached = new UnitAbilityModifier(){
                Duration = 4,
                Id = "ChargeDamageBonus",
                AppliesToUnitWithKeyword = "ANY",
                ModType = ModifierType.DamageAmplification,
                DamageDealerKeyword = "ANY",
                Percentage = 100,
                IsPermanent = false
            };

            if(AIPath != null && AIPath.enableLocalAvoidance){
                AIPath.rvoSettings.agentTimeHorizon = 0.5f;
                AIPath.SearchPath();
            }

            nextCharge = CurrentLevelData.ChargeCooldown + Time.time;
            AddMod(chargeModCached);
            AddMod(chargeDamageModCached);
        }

        /// <summary>
        /// Hold the instances added by the latest AddCharge, so RemoveCharge can hand the same
        /// objects to RemoveMod.
        /// </summary>
        private UnitAbilityModifier chargeModCached;
        private UnitAbilityModifier chargeDamageModCached;

        /// <summary>
        /// Time.time after which another charge may start.
        /// </summary>
        public float nextCharge;

        /// <summary>
        /// Called on every AttackEnemy, so a charge ends with the first blow; otherwise its
        /// modifiers expire through CooldownStatusEffects after 4 s. Before any charge the cached
        /// modifiers are null, and RemoveMod finds nothing to remove.
        /// </summary>
        public void RemoveCharge(){

            if(AIPath.enableLocalAvoidance)
            {
                AIPath.rvoSettings.agentTimeHorizon = 0.5f;
            }

            StatusEffects.RemoveAll(n => n.Id == "Charge");
            RemoveMod(chargeModCached);
            RemoveMod(chargeDamageModCached);

        }

        /// <summary>
        /// Resolves ObjectTarget to a Flag and returns it only when another battle player owns it,
        /// so friendly targets and objects without a Flag read as null. Each read calls
        /// GetComponent.
        /// </summary>
        public Flag Enemy{
            get{
                if(ObjectTarget == null)
                {
                    return null;
                }

                var targetFlag = ObjectTarget.GetComponent<Flag>();
                if (targetFlag)
                {
                    if(IsEnemy(targetFlag)){
                        return targetFlag;
                    }
                }

                return null;
            }
        }
   

        /// <summary>
        /// Empty object created in Awake. Initialise makes it the AIDestinationSetter target, so
        /// moving it in the Target setter is how a new destination reaches the follower. OnDestroy
        /// destroys it.
        /// </summary>
        public Transform FollowTransform;

        [SerializeField]
        private Vector3 _target;


        /// <summary>
        /// One-shot request: the next Target value that differs from the current one also sets the
        /// follower's destination and starts a path search at once, and that change clears the
        /// flag.
        /// </summary>
        public bool ForceRecalculation;
        /// <summary>
        /// Assigning the current value does nothing. For a new value, a turn wider than
        /// RecalculationAngle from the current facing mirrors the formation: with the default 45
        /// degrees, a target straight behind (180 degrees) mirrors it and one 30 degrees off does
        /// not.
        /// </summary>
        public Vector3 Target {
            get {
                return _target;
            }
            set {

                if(value != _target)
                {
                    _target = value;

                    var newTarget = (value - CachedTransform.position).normalized;

                    if(Vector3.Angle(CachedTransform.forward, newTarget) > RecalculationAngle){
                        RotateFormation();
                    }

                    if(ForceRecalculation && AIPath != null){
                        AIPath.destination = _target;
                        AIPath.SearchPath();
                    }

                    ForceRecalculation = false;
                    
                    FollowTransform.position = _target;
                }
            } 
        }

        /// <summary>
        /// Mirrors every anchor across the flag's local x axis, so left and right swap. It then
        /// recomputes each soldier's offset, banner carrier included, from the flag's current
        /// rotation and the anchor's new local position.
        /// </summary>
        private void RotateFormation()
        {
            foreach(Transform anchor in ChosenFormation.Anchors)
            {
                var newPos = anchor.localPosition;
                anchor.transform.localPosition = new Vector3(-newPos.x, newPos.y, newPos.z);
            }
            foreach(var defender in SubUnits)
            {
                defender.formationOffset = CachedTransform.rotation * defender.AnchorTransform.localPosition;
            }
        }

        /// <summary>
        /// Counts every entry not marked dead, banner carrier included, which is why the caps in
        /// AddSubUnit and UnitHealAddSubunit compare against SoldierNumber + 1.
        /// </summary>
        public int LivingSoldiers => SubUnits.Count(n => n.Dead == false);

        /// <summary>
        /// Indexes Levels directly, so CurrentLevel has to stay inside the list; LevelUp moves it
        /// one step, and AddExp stops at MaxLevel.
        /// </summary>
        public UnitLevel CurrentLevelData => UnitStats.Levels[CurrentLevel];



        /// <summary>
        /// Appends without looking for an existing effect with the same id, so repeated calls stack
        /// entries; the values list is copied. A stun also hangs an Impact prop 2 units above each
        /// soldier for the same duration.
        /// </summary>
        public void AddStatusEffect(float duration, string status, bool isPermanent, List<float> values){
            
            if(status == "Stunned"){
                AddProp("Impact", duration, 2);
            }
        
            StatusEffects.Add(new StatusEffect(){
                Duration = duration,
                Id = status,
                Permanent = isPermanent,
                Values = new List<float>(values),
            });

        }

        /// <summary>
        /// True for squads whose owning civilisation is marked as the player.
        /// </summary>
        public bool PlayerUnit => OwnerPlayer.OwnerCivilisation.IsPlayer;

        /// <summary>
        /// Used both as the speed ratio below which a squad counts as stopped for attacking and as
        /// the 0.1 s period of the repeating timers from Start. Those timers also subtract it from
        /// cooldowns and durations on each tick, so both are kept in seconds.
        /// </summary>
        public const float VelocityToDamage = 0.1f;

        /// <summary>
        /// Current speed as a fraction of the follower's top speed: 1.5 units/s at a top speed of 3
        /// gives 0.5. Without a follower it is 0, so such squads always count as stopped.
        /// </summary>
        public float _velocity {

            get{

                if(AIPath == null)
                    {
                        return 0;
                    }


                return AIPath.velocity.magnitude / AIPath.maxSpeed;

            }

        }

        /// <summary>
        /// Full health for the configured soldier count at the current level, for example 6
        /// soldiers of 20 health give 120; the banner carrier adds nothing.
        /// </summary>
        public float AllMaxHealth => UnitStats.SoldierNumber * CurrentLevelData.Health;

        /// <summary>
        /// Viewport x and y run from 0 to 1 across the main camera's view, and z is the distance in
        /// front of it. Only the flag's pivot point is tested, so it counts as visible when inside
        /// both ranges and not behind the camera.
        /// </summary>
        public bool IsVisible(){
            Vector3 screenPoint = UnityEngine.Camera.main.WorldToViewportPoint(CachedTransform.position);

            bool onScreen = screenPoint.x >= 0 && screenPoint.x <= 1 &&       //within x bounds
                            screenPoint.y >= 0 && screenPoint.y <= 1 &&       // within y bounds
                            screenPoint.z >= 0;
                            
            if (onScreen == false)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Reads UnitStats, so it relies on Initialise having run. Non-building squads take a unit
        /// UI from the pool and place it at the flag. Each event handler added here is removed in
        /// OnDestroy. The repeating timers start with staggered delays, and the stall check and the
        /// flying check wait 5 s before their first run.
        /// </summary>
        private void Start()
        {
            // The audio object is instantiated on its own and given this flag as its Parent, not
            // placed in the flag's hierarchy.
            var flagAudio = Instantiate(UnitsManager.instance.BaseFlagAudio);
            flagAudio.GetComponent<FlagAudioFollower>().Parent = this;


            if(UnitStats.IsBuilding == false){
                    var unitUi = ObjectFactory.Instance.GetFactory("UnitUi").GetFreeObject(false).gameObject.GetComponent<UnitUI>();
                    unitUi.gameObject.SetActive(true);
                    unitUi.flag = this;
                    unitUi.Setup();
                    unitUi.SelfTransform.position = CachedTransform.position;
                    UnitUi = unitUi;
            }
            
            NewBattlefield.Instance.Flags.Add(this);
            lastCachedPosition = transform.position;


            CachedTransform = GetComponent<Transform>();
            CachedGameObject = gameObject;
            Renderer = GetComponent<Renderer>();
            
            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback += AddExternalAbility;
            ActionsManager.instance.Cards.OnRemoveAbilityFromUnitCallback += RemoveExternalAbility;
            ActionsManager.instance.Time.OnSecondTickCallback += CountTimeSinceAttacked;
            ActionsManager.instance.Time.OnGamePausedCallback += PauseLogic;
            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback += AddAbilityFromCard;
            ActionsManager.instance.Ui.OnClickUnitStopCallback += StopMove;
            ActionsManager.instance.Units.onUnitBurrowCallback += CheckEnemyBurrowed;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += UpdateBuildingRange;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback += UpdateBuildingRange;
            
            // The first three timers tick every 0.1 s. Props tick once per second, matching
            // CheckTimedProps subtracting 1 on each call.
            InvokeRepeating("CheckState", VelocityToDamage, VelocityToDamage);
            InvokeRepeating("CooldownAbilities", VelocityToDamage, VelocityToDamage);
            InvokeRepeating("CooldownStatusEffects", VelocityToDamage, VelocityToDamage);
            InvokeRepeating("CheckTimedProps", VelocityToDamage, 1f);

            // The order marker refreshes every 0.03 s, movement decisions run every 0.05 s, stall
            // recovery once a second after 5 s, and range updates once a second after 1 s.
            InvokeRepeating("RegularUpdateOrderFlag", 0.03f, 0.03f);
            InvokeRepeating("UpdateFlagMovementOrders", VelocityToDamage, 0.05f);
            InvokeRepeating("ForcePathMovement", 5, 1f);
            InvokeRepeating("ForceFlyingPosition", 5, 0.05f);
            InvokeRepeating("UpdateRanges", 1, 1f);

        }

        /// <summary>
        /// Called when a building is built or destroyed; it only marks CombatData to refresh
        /// building ranges, and the building argument is not used.
        /// </summary>
        private void UpdateBuildingRange(SoltaVex.Citizens.Buildings.Building building){
            CombatData.UpdateBuilding = true;
        }

        /// <summary>
        /// Once a second while not paused, this recomputes enemy ranges and passes the squad to its
        /// owner's AI with no enemy set.
        /// </summary>
        public void UpdateRanges(){
            if(GameStateManager.Instance.Paused)
                return;

            CombatData.UpdateEnemyRanges();
            OwnerPlayer.Ai.IssueOrder(new Orders(){Flag = this, Enemy = null});
        }

        public void ForceFlyingPosition(){

        }

        /// <summary>
        /// Set when the stall check has switched movement off; the next tick switches it back on
        /// and takes a fresh sample.
        /// </summary>
        private bool resetPath;

        /// <summary>
        /// Stall recovery for ungarrisoned squads whose owner is not the player, run once per
        /// second. When nothing is in aggro range, speed is under 3, and the squad moved less than
        /// 0.6 units since the last sample (squared distance under 0.36), movement is turned off
        /// for one tick and back on a second later.
        /// </summary>
        private void ForcePathMovement(){

            if(GameStateManager.Instance.Paused || Garrison != null || OwnerPlayer.OwnerCivilisation.IsPlayer)
                return;

            if(resetPath)
            {
                resetPath = false;
                if(AIPath){
                    AIPath.canMove = true;
                }
                lastCachedPosition = CachedTransform.position;
                return;
            }

            if(AggroRange.FlagsInRange.Count == 0 && CurrentSpeed < 3)
            {
                if((lastCachedPosition - CachedTransform.position).sqrMagnitude < 0.6f*0.6f)
                {
                    resetPath = true;
                    if(AIPath){
                        AIPath.canMove = false;
                    }
                }
            }

            lastCachedPosition = CachedTransform.position;
             
        }

        /// <summary>
        /// Runs every 0.05 s for living squads with a follower that are neither buildings nor
        /// caravans. With an object target and no garrison order, it picks the destination: hold
        /// still when garrisoned with an enemy or when the enemy is already in melee range; in
        /// guard mode with no order, chase only a melee enemy that last hit this squad; otherwise
        /// go to the enemy, the spawn point nearest a building enemy, or the target object. A
        /// garrison order heads for the order marker.
        /// </summary>
        private void UpdateFlagMovementOrders(){

            if(!IsAlive){
                return;
            }

            if(UnitStats.IsBuilding || UnitStats.IsCaravan || AIPath == null)
                return;

            var allowAttack = false;

            // An enemy already in melee range means the squad holds position and fights instead of
            // closing in further.
            if(Enemy != null && UnitsInMeleeRange.Contains(Enemy))
            {
                allowAttack = true;
            }


            if(CanMove() && CurrentOrder != "GoToGarrison" && ObjectTarget != null)
            {
                
                if(Garrison != null && Enemy != null)
                {
                    Target = CachedTransform.position;
                }
                else if(Enemy != null && allowAttack == false)
                {

                    if(GuardMode == true && CurrentOrder == "")
                    {
                        if(LastAttackedBy == Enemy && Enemy.UnitStats.CombatType == CombatType.Melee)
                        {
                            Target = Enemy.CachedTransform.position;
                        }
                    }
                    else
                    {
                        if(Enemy.UnitStats.IsBuilding)
                        {
                            
                            // Building enemies are approached through the spawn point closest to
                            // the building flag; with no spawn points the destination stays as it
                            // was.
                            var part = Enemy.OwnerBuilding.SpawnArea.SpawnPoints.OrderBy(n => Vector3.Distance(n.transform.position, Enemy.CachedTransform.position)).FirstOrDefault();
                            if(part){
                                Target = part.transform.position;
                            }

                        }
                        else{

                            Target = Enemy.CachedTransform.position;

                        }
                    }

                }
                else if(Enemy && allowAttack)
                {
                    Target = CachedTransform.position;
                }
                else
                {
                        Target = ObjectTarget.transform.position;
                }
            }
            else if(CanMove() && CurrentOrder == "GoToGarrison"){
                Target = ActiveOrderFlag.transform.position;
            }

            // Above 2% of top speed with movement allowed, soldiers that are neither walking nor
            // attacking start walking; otherwise WalkToIdle is called on every soldier.
            if(_velocity > 0.02f  && AIPath.canMove){
                foreach (var item in SubUnits)
                {
                    if(item._isMoving == false && item.IsAttacking == false)
                    {
                       item.Move();
                    }
                }
            }
            else{
                foreach (var item in SubUnits)
                {
                   item.WalkToIdle();
                }
            }

        }

        /// <summary>
        /// Card events carry the unit definition. Only squads built from that exact definition
        /// object (UnitStats.Original) take the ability here, while AddExternalAbility on the same
        /// event matches by ID. AddAbility skips ids that are already present, so a squad matched
        /// by both gets the ability once.
        /// </summary>
        public void AddAbilityFromCard(ScriptableAbility ability, UnitObject unit){
            if(unit == UnitStats.Original){
                AddAbility(ability, false);
            }
        }


        /// <summary>
        /// Issues a move order to the spawn point: it clears the object target, uses the melee
        /// stopping distance, refreshes the order marker and raises the order event. Squads without
        /// a spawn point are left alone.
        /// </summary>
        public void ReturnToBarracks(){

            if(SpawnPoint == null){
                return;
            }

            CurrentOrder = "MoveToPosition";
            SetBaseStoppingDistance();
            Target = SpawnPoint.transform.position;
            ObjectTarget = null;
            UpdateOrderFlag();
            ActionsManager.instance.Units.CallOnUnitOrderGivenCallback(this);
        }


        /// <summary>
        /// Each prop loses 1 per call (once a second) and is returned to the pool named by its
        /// PropId once under 1. Entries are pruned after the loop, so the list is not changed while
        /// it is being walked. A 2.5 s prop goes to 1.5, then 0.5, and is returned on the second
        /// call. Entries with a null prop are skipped and not counted down.
        /// </summary>
        public void CheckTimedProps()
        {
            foreach (var item in TimedProps)
            {
                if(item == null || item.Prop == null ){
                    continue;
                }

                item.TimeRemaining -= 1;
                if(item.TimeRemaining < 1){
                    if(item.Subunit != null)
                    {
                        item.Subunit.ExternalProps.Remove(item.PropId);
                    }

                    ObjectFactory.Instance.GetFactory(item.PropId).ReturnObject(item.Prop);
                }

            }

            TimedProps.RemoveAll(n => n.TimeRemaining < 1);

        }

        /// <summary>
        /// Attaches one pooled prop to each living soldier other than the banner carrier, parented
        /// at the given height. It records the id in the soldier's ExternalProps, which
        /// CheckTimedProps later removes, and registers the prop for timed return.
        /// </summary>
        public void AddProp(string factoryId, float time, float offset = 0){

            for (int i = 0; i < SubUnits.Count; i++)
            {
                
                if(SubUnits[i].Dead || SubUnits[i].BannerCarrier )
                {   
                    continue;
                }

                SubUnits[i].ExternalProps.Add(factoryId);


                var factory = ObjectFactory.Instance.GetFactory(factoryId);
                var prop = factory.GetFreeObject(false);
                var timedProp = new TimedProp(){
                    Prop = prop,
                    TimeRemaining = time,
                    PropId = factoryId,
                    Subunit = SubUnits[i],
                };
                prop.transform.parent = SubUnits[i].CachedTransform;
                prop.transform.localPosition = new Vector3(0, offset, 0);
                TimedProps.Add(timedProp);

            }



        }


        /// <summary>
        /// Holds the speed most recently written to the follower in Update.
        /// </summary>
        private float _lastNavmeshAgentSpeed;

        /// <summary>
        /// Pausing stops the follower; unpausing lets only ungarrisoned squads move again, so
        /// garrisoned ones stay put.
        /// </summary>
        public void PauseLogic(bool paused){

            if(AIPath == null)
                return;

            if(paused)
            {
                AIPath.canMove = false;
            }
            else
            {
                if(Garrison == null)
                    AIPath.canMove = true;
            }
        }


        /// <summary>
        /// Adds one soldier while the living count, banner carrier included, is below SoldierNumber
        /// + 1, and takes each SoldierCost entry from the player's resources.
        /// </summary>
        public void UnitHealAddSubunit(){

            if(LivingSoldiers < UnitStats.SoldierNumber + 1)
            {
                AddSubUnit();
                foreach (var item in UnitStats.SoldierCost)
                {
                    ResourcesManager.instance.TakeResource(item.Resource, item.Amount);
                }
            }

        }

        /// <summary>
        /// One increment per second tick while not paused. TakeDamage resets it to 0 and Initialise
        /// starts it at 10, so it tracks roughly the seconds since the last hit; the tick number
        /// passed in is not used.
        /// </summary>
        private void CountTimeSinceAttacked(int second){

            if(GameStateManager.Instance.Paused){
                return;
            }

            TimeSinceAttacked++;
        }

        /// <summary>
        /// Matches by definition ID, so every squad whose stats carry that ID receives the ability.
        /// </summary>
        public void AddExternalAbility(ScriptableAbility skill, UnitObject unit){
            if(unit.ID == UnitStats.ID)
            {
                AddAbility(skill, false);
            }
        }

        /// <summary>
        /// Same ID match as AddExternalAbility, for removal.
        /// </summary>
        public void RemoveExternalAbility(ScriptableAbility skill, UnitObject unit){
            if(unit.ID == UnitStats.ID)
            {
                RemoveAbility(skill);
            }
        }

        /// <summary>
        /// Every 0.1 s, non-permanent modifiers and status effects lose 0.1 of their Duration.
        /// Expired modifiers go through RemoveMod over a ToList copy, because RemoveMod edits
        /// StatModifiers and refreshes stats; expired status effects are simply pruned. A
        /// non-permanent effect created with Duration 0 is dropped on the next tick.
        /// </summary>
        public void CooldownStatusEffects(){

            if(GameStateManager.Instance.Paused){
                return;
            }

            

            foreach (var item in StatModifiers)
            {
                if(item.IsPermanent == false && item.Duration > 0){
                    item.Duration -= VelocityToDamage;
                }
            }
            foreach (var item in StatModifiers.ToList())
            {
                if(item.IsPermanent == false && item.Duration <= 0){
                    RemoveMod(item);
                }
            }

            foreach (var item in StatusEffects)
            {
                if(item.Permanent == false && item.Duration > 0){
                    item.Duration -= VelocityToDamage;
                }
            }
            StatusEffects.RemoveAll(n => n.Permanent == false && n.Duration <= 0);


        }

        /// <summary>
        /// Every 0.1 s, cooldowns fall toward 0 and are clamped at 0. Activated active-type
        /// abilities also burn Duration. Once it drops below 0, the cast ends, soldiers drop the
        /// activation prop, the end event fires, and the ability resets to inactive with a full
        /// CastDuration. Abilities it granted on activation are gathered and removed after the
        /// loop, since RemoveAbility edits Abilities.
        /// </summary>
        public void CooldownAbilities(){

            if(GameStateManager.Instance.Paused){
                return;
            }


            for (int i = 0; i < Abilities.Count; i++)
            {
                if(Abilities[i].Cooldown > 0){
                    Abilities[i].Cooldown -= VelocityToDamage;
                }

                if(Abilities[i].Cooldown < 0){
                    Abilities[i].Cooldown = 0;
                }
            }

            List<ScriptableAbility> remove = new List<ScriptableAbility>();
            for (int i = 0; i < Abilities.Count; i++)
            {
                if(Abilities[i].IsActiveType && Abilities[i].Activated){
                    Abilities[i].Duration -= VelocityToDamage;

                    if(Abilities[i].Duration < 0){
                        Abilities[i].Ability.EndCast(this);
                        foreach (var subUnit in SubUnits)
                        {
                            subUnit.DisableActivateProp(Abilities[i].Ability);
                        }
                        ActionsManager.instance.Units.CallFlagAbilityEnded(this, Abilities[i].Ability);
                        Abilities[i].Activated = false;
                        Abilities[i].Duration = Abilities[i].Ability.CastDuration;
                        foreach(ScriptableAbility ability in Abilities[i].Ability.AddOnActivation){
                            remove.Add(ability);
                            
                        }
                    }
                }
            }


            foreach (var item in remove)
            {
                RemoveAbility(item);
            }

        }

        public void AddAbilityDebug(ScriptableAbility ability){
            AddAbility(ability, false);
        }

        /// <summary>
        /// Called on the dealer for each hit it lands, from the victim's TakeDamage. It starts
        /// every activated ability marked to cast on attack, aimed at the victim, without resetting
        /// its cooldown.
        /// </summary>
        public void CastAttackAbilities(Flag target)
        {
            foreach(var ability in Abilities){
                if(ability.Ability.CastOnAttack && ability.Activated)
                {
                    StartAbility(ability, target.CachedTransform.position, target, false);
                }
            }
        }

        /// <summary>
        /// Called on the dealer when the victim's pooled health reaches 0, just before the victim
        /// dies.
        /// </summary>
        public void CastOnKillAbilities(Flag target)
        {
            foreach(var ability in Abilities){
                if(ability.Ability.CastOnFlagKill && ability.Activated)
                {
                    StartAbility(ability, target.CachedTransform.position, target, false);
                }
            }
        }

        /// <summary>
        /// Called on the dealer once for each soldier a hit kills, before that soldier is removed.
        /// </summary>
        public void CastOnSubunitKillAbilities(Flag target)
        {
            foreach(var ability in Abilities){
                if(ability.Ability.CastOnSubunitKill && ability.Activated)
                {
                    StartAbility(ability, target.CachedTransform.position, target, false);
                }
            }
        }

        /// <summary>
        /// Rolls Random.value against CastChance first: with CastChance 0.25, about three rolls in
        /// four fail, and a failure resets the cooldown only if the ability asks for it. On success
        /// it casts (unless cast is false), grants the AddOnActivation abilities, spawns the visual
        /// effect on self or on the target or position, and plays global and local audio. It then
        /// marks the ability active, registers tick abilities, sets the cooldown if requested,
        /// enables soldier props and raises the started event.
        /// </summary>
        public void StartAbility(GameAbility ability, Vector3 position, Flag target = null, bool setCooldown = true, bool cast = true){

            if(UnityEngine.Random.value > ability.Ability.CastChance){
                if(ability.Ability.ResetCooldownOnFailCast){
                    SetAbilityCooldown(ability);
                }
                return;
            }

            if(cast){
                ability.Ability.CastAbility(this, position, target);
            }


            foreach(ScriptableAbility additionalAbility in ability.Ability.AddOnActivation){
                AddAbility(additionalAbility, false);
            }

            if(ability.Ability.VisualEffect != null && ability.Ability.VisualEffect.Particle != null){
                
                Vector3 spawnPosition;

                switch(ability.Ability.VisualEffect.Target){
                    case EffectTarget.OnSelf:
                        spawnPosition = CachedTransform.position;
                    break;

                    case EffectTarget.OnPosition:
                        spawnPosition = position;

                        if(target != null){
                            spawnPosition = target.CachedTransform.position;
                        }
                    break;

                    default:
                        spawnPosition = CachedTransform.position;
                    break;
                }

                Instantiate(ability.Ability.VisualEffect.Particle, spawnPosition, Quaternion.identity);
            }

            if(ability.Ability.GlobalCastAudio != null){
                SoundManager.Instance.Play(ability.Ability.GlobalCastAudio);
            }

            if(ability.Ability.LocalCastAudio != null){
                SoundManager.Instance.Play(ability.Ability.LocalCastAudio, ref AudioSource, true);
            }

            ability.Activated = true;
            if(ability.Ability.IsTickAbility){
                TickAbilityManager.Instance.AddTickAbility(ability.Ability, this);
                
            }

            if(setCooldown){
                SetAbilityCooldown(ability);
            }

            foreach (var subUnit in SubUnits)
            {
                subUnit.EnableActivateProp(ability.Ability);
            }

            ActionsManager.instance.Units.CallFlagAbilityStarted(this, ability.Ability);
        }

        /// <summary>
        /// Restarts both timers from the ability definition; CooldownAbilities counts them down.
        /// </summary>
        private void SetAbilityCooldown(GameAbility gameAbility)
        {
            gameAbility.Cooldown = gameAbility.Ability.CooldownSeconds;
            gameAbility.Duration = gameAbility.Ability.CastDuration;
        }

        public void FlagEnterLocation(Location location)
        {
            CurrentLocation = location;
        }

        /// <summary>
        /// Clears the location only when it is the one recorded, so entering A, entering B, then
        /// leaving A keeps B.
        /// </summary>
        public void FlagLeaveLocation(Location location)
        {
            if(CurrentLocation == location)
            {
                CurrentLocation = null;
            }
        }
       
        [ContextMenu("Debug Add Unit")]
        public void DebugAddUnit(){
            AddSubUnit();
        }

        [ContextMenu("Debug Remove Unit")]
        public void DebugRemoveUnit(){
            RemoveSubUnit();
        }

        /// <summary>
        /// Sets the destination to the current position, takes stats from UnitsManager for the
        /// definition, and calls AddSubUnit number times; AddSubUnit's own limits still apply.
        /// </summary>
        public void SetupUnits(UnitObject unit, int number){
            
            Target = CachedTransform.position;
            UnitStats = UnitsManager.instance.GetCopy(unit);

            for(int i = 0; i < number; i++){
                AddSubUnit();
            }

        }

        private Vector3 previousPosition;

        /// <summary>
        /// Melee squads stop MeleeStoppingDistance (1 by default) short of their destination.
        /// </summary>
        public void SetBaseStoppingDistance()
        {
            if(AIPath != null)
            {
                AIPath.stopDistance = MeleeStoppingDistance;
            }
        }
        /// <summary>
        /// Ranged squads stop at their current effective attack range from the destination.
        /// </summary>
        public void SetRangeStoppingDistance()
        {
            if(AIPath != null && CurrentLevelData != null)
            {
                AIPath.stopDistance = BaseStats.AttackRange;
            }
        }

        /// <summary>
        /// Initialises with the definition already in UnitStats, owned by the player's battle
        /// player.
        /// </summary>
        public void InitialisePlayerBuilding(){
            Initialise(UnitStats.Original, NewBattlefield.Instance.GetPlayerBattlePlayer());
        }

        /// <summary>
        /// Hovering a missile squad shows its range ring.
        /// </summary>
        private void OnMouseOver() {
            if(RangeInfo != null && UnitStats.CombatType == CombatType.Missile)
            {
                ShowRangeInfo();
            }
        }

        /// <summary>
        /// The ring is scaled to 2.1 times the attack range, a little over its diameter. For
        /// buildings with weapons, the longest-reaching weapon that is active and shown in the UI
        /// sets the size instead. That size is divided by the building flag's x scale and truncated
        /// to a whole number: MaximumDistance 25 with scale 2 gives 25.
        /// </summary>
        public void ShowRangeInfo()
        {
            if(RangeInfo != null)
            {
                RangeInfo.SetActive(true);
                var size = BaseStats.AttackRange * 2.1f;
                if(OwnerBuilding != null && OwnerBuilding.BuildingWeapons.Count > 0){
                    var weapon = OwnerBuilding.BuildingWeapons.Where(n => n.gameObject.activeInHierarchy && n.ShowInUi).OrderByDescending(n => n.MaximumDistance).FirstOrDefault();
                    if(weapon != null){
                        size = ((int)(weapon.MaximumDistance * 2f/ OwnerBuilding.BuildingFlag.CachedTransform.localScale.x));
                    }
                }
                RangeInfo.transform.localScale = new Vector3(size, 0.080333f, size);
            }
        }

        public void HideRangeInfo()
        {
            if(RangeInfo != null)
            {
                RangeInfo.SetActive(false);
            }
        }


        private void OnMouseEnter() {
            CursorOnMouseENTER();
            ShowMiniUnitFrame();
        }

        /// <summary>
        /// A selected squad keeps its range ring and cursor when the mouse leaves; only the mini
        /// frame is hidden.
        /// </summary>
        private void OnMouseExit() {
            HideMiniUnitFrame();
            if(IsSelected){
                return;
            }
            HideRangeInfo();
            CursorOnMouseEXIT();
        }

        /// <summary>
        /// Runs before Initialise. It creates the combat data, the empty follow object used as the
        /// pathfinding destination, and the one-element persistent array the rotation job writes
        /// into; OnDestroy disposes that array.
        /// </summary>
        private void Awake()
        {

            Collider = GetComponent<Collider>();
            CombatData = new FlagCombatData(this);
            var gameObj = new GameObject();
           FollowTransform = gameObj.GetComponent<Transform>();
            _rotationResult = new Unity.Collections.NativeArray<Quaternion>(1, Unity.Collections.Allocator.Persistent);
        }

        /// <summary>
        /// Holds the enemy lists that DoAttack reads; UpdateRanges refreshes it every second.
        /// </summary>
        public FlagCombatData CombatData;


        /// <summary>
        /// Handle of the last scheduled rotation job. LateUpdate or OnDestroy completes it before
        /// the result array is read or freed.
        /// </summary>
        private JobHandle _rotateJob;
        private NativeArray<Quaternion> _rotationResult;

        /// <summary>
        /// Builds the squad from a unit definition. Buildings first lose their collider and
        /// pathfinding components. The chosen formation supplies anchors and the banner anchor, and
        /// pathfinding is configured from the definition. Then come stats, owner, flag resource,
        /// range ring, banner carrier, the first soldier and the delayed abilities. SetStats runs
        /// while SubUnits is still empty, so it sets Health to 0 and AddSubUnit then adds the first
        /// soldier's health. With takeFlag false, the unit neither adds to nor takes from the flag
        /// resource.
        /// </summary>
        public void Initialise(UnitObject unit, BattlePlayer owner, bool takeFlag = true){

            if(unit is BuildingObject){
                gameObject.RemoveComponent<SphereCollider>();
                Collider = null;
                gameObject.RemoveComponent<Pathfinding.FollowerEntity>();
                gameObject.RemoveComponent<Pathfinding.AIDestinationSetter>();
                gameObject.AddComponent<ClickSuppress>();
            }
            AIPath = GetComponent<Pathfinding.FollowerEntity>();
            // Each definition's FormationName has to match an entry in Formations, because the
            // anchors below are read straight from the chosen formation.
            ChosenFormation = Formations.FirstOrDefault(n => n.Name == unit.FormationName.ToString());

            // A copy, so handing out and returning anchors leaves the formation's own list
            // unchanged.
            _freeSpawnPositions = new List<Transform>(ChosenFormation.Anchors);
            BannerAnchor = ChosenFormation.BannerAnchor;


            _usedSpawnPositions = new List<Transform>();

            if(AIPath){
                GetComponent<Pathfinding.AIDestinationSetter>().target = FollowTransform;
            }
          
            if(unit.BurrowSettings.Enabled)
            {
                var burrow = gameObject.AddComponent<BurrowComponent>();
                burrow.UndergroundParticle = unit.BurrowSettings.Particle;
                burrow.Parent = this;
                BurrowComponent = burrow;
            }

            if(AIPath)
            {
                var settings = unit.PathfindingSettings;
                AIPath.radius = settings.Radius;
                AIPath.height = settings.Height;
                AIPath.stopDistance = settings.StopDistance;
                AIPath.groundMask = settings.GroundMask;
                AIPath.rotationSpeed = 6000;
                AIPath.maxRotationSpeed = 6000;

                // MovementSettings is rebuilt from the current values, with the on-spot rotation
                // speed raised to 6000, and assigned back as a whole.
                var oldMovementSettings = AIPath.movementSettings;
                var newMovementSettings = new Pathfinding.ECS.MovementSettings();

                newMovementSettings.stopDistance = oldMovementSettings.stopDistance;
                newMovementSettings.positionSmoothing = oldMovementSettings.positionSmoothing;
                newMovementSettings.rotationSmoothing = oldMovementSettings.rotationSmoothing;
                newMovementSettings.isStopped = oldMovementSettings.isStopped;
                newMovementSettings.debugFlags = oldMovementSettings.debugFlags;
                newMovementSettings.follower = oldMovementSettings.follower;
                newMovementSettings.groundMask = oldMovementSettings.groundMask;

                newMovementSettings.follower.maxOnSpotRotationSpeed = 6000;
                
                AIPath.movementSettings = newMovementSettings;


                // Burrowers may path over both the main ground graph and the burrow graph. Flyers
                // use only the flying graph, with gravity off, and the follower is disabled and
                // re-enabled right after. Everything else uses the main ground graph.
                if(unit.CanBurrow){
                    AIPath.pathfindingSettings.graphMask = Pathfinding.GraphMask.FromGraphName("Main Ground") | Pathfinding.GraphMask.FromGraphName("Burrow Graph");
                }
                else if(unit.Flying){

                    AIPath.pathfindingSettings.graphMask = Pathfinding.GraphMask.FromGraphName("Flying");
                    AIPath.enableGravity = false;
                    AIPath.enabled = false;
                    AIPath.enabled = true;

                    
                }
                else{
                    AIPath.pathfindingSettings.graphMask = Pathfinding.GraphMask.FromGraphName("Main Ground");
                }

                AIPath.enableLocalAvoidance = unit.PathfindingSettings.LocalAvoidance.Enabled;

                // Avoidance tuning is copied from the definition only when avoidance is on.
                if(AIPath.enableLocalAvoidance){
                    
                    AIPath.rvoSettings.agentTimeHorizon = settings.LocalAvoidance.AgentTimeHorizon;
                    AIPath.rvoSettings.obstacleTimeHorizon = settings.LocalAvoidance.ObstacleTimeHorizon;
                    AIPath.rvoSettings.maxNeighbours = settings.LocalAvoidance.MaxNeighbours; 
                    AIPath.rvoSettings.layer = settings.LocalAvoidance.Layer; 
                    AIPath.rvoSettings.collidesWith = settings.LocalAvoidance.CollidesWith; 
                }
            }

            BaseStats = new BaseFlagStats(this);

            CachedGameObject = gameObject;
            CachedTransform = GetComponent<Transform>();

            Target = CachedTransform.position;

            OwnerPlayer = owner;
            OwnerPlayer.OwnedFlags.Add(this);

            UnitStats = UnitsManager.instance.GetCopy(unit);

            TimeSinceAttacked = 10;

            // The radius starts at 0 and AddSubUnit adds one soldier's radius per soldier, so 5
            // soldiers of radius 0.4 give an avoidance radius of 2.
            AIPath.radius = 0;


            if(takeFlag == false){
                _freeUnit = true;
            }

            if((owner.OwnerCivilisation.IsPlayer) && UnitStats.IsHero){
                UnitsManager.instance.HeroFlag = this;
            }

            // Player squads other than caravans, heroes and buildings add 1 to the flag resource
            // when created; Die takes it back under the same conditions unless the unit is free.
            if(owner.OwnerCivilisation.IsPlayer && !UnitStats.IsCaravan && !UnitStats.IsHero && !(UnitStats.Original is BuildingObject) && takeFlag)
            {
                var flag = ResourcesManager.instance.GetGameResource("Flag_res_name");
                ResourcesManager.instance.AddResource(flag, 1, "", false);
            }

            SetRangeInfo();

            CachedTransform.parent = OwnerPlayer.transform;

            SetStats();
            AddBannerCarrier(unit);
            AddSubUnit();
            // Level abilities are added one second after spawning, by AddAbilitiesAfterSpawn.
            StartCoroutine("AddAbilitiesAfterSpawn", 1f);

            if (_unitInfoBar)
            {
                _unitInfoBar.SetUnit(unit);
            }


            if(NewBattlefield.Instance.cameraData.CenterPosition != null){
                transform.LookAt(NewBattlefield.Instance.cameraData.CenterPosition.transform, Vector3.up);
            }

            // Snapshot of full health at spawn; Heal falls back to it when healing would go past
            // AllMaxHealth.
            StartHealth = AllMaxHealth;

            ActionsManager.instance.Units.CallOnFlagInitialised(this);
            
            // From here on Update may call Die.
            initialised = true;
            tag = owner.OwnerCivilisation.GetTag();

            // Player squads other than caravans walk to a point near the spawn; the integer Range
            // gives -3 to 2 on x and z, and y is set to 0.
            if(owner.OwnerCivilisation.IsPlayer && !UnitStats.IsCaravan){

                var randomX = CachedTransform.position.x + UnityEngine.Random.Range(-3,3);
                var randomZ = CachedTransform.position.z + UnityEngine.Random.Range(-3,3);
                Target = new Vector3(randomX, 0, randomZ);
            }

            // Squads created during a pause missed the pause event, so they freeze their follower
            // here.
            if(GameStateManager.Instance.Paused){
                PauseLogic(true);
            }

        }

        /// <summary>
        /// Sets the ring to exactly twice the attack range; ShowRangeInfo uses 2.1 times instead.
        /// </summary>
        public void SetRangeInfo()
        {
            if(RangeInfo != null && UnitStats.CombatType == CombatType.Missile)
            {
                var size = BaseStats.AttackRange * 2;
                RangeInfo.transform.localScale = new Vector3(size, 0.080333f, size);
            }
        }

        /// <summary>
        /// With this set and no order, the squad chases only melee enemies that attacked it, and a
        /// kill sends it back to SavedTarget.
        /// </summary>
        public bool GuardMode;

        /// <summary>
        /// Explicit target. DoAttack prefers it while it lives, PriorityEnemy scores it 1000, and
        /// TakeDamage sets it when an idle squad is hit in melee.
        /// </summary>
        public Flag CustomAttackTarget;

        /// <summary>
        /// Position to return to after a kill made under guard mode or move-and-attack; TakeDamage
        /// stores the spot where a counterattack began.
        /// </summary>
        [HideInInspector]
        public Vector3 SavedTarget;

        /// <summary>
        /// Where a squad under AggroAttack returns after its kill.
        /// </summary>
        [HideInInspector]
        public Vector3 PreAggroPosition;

        /// <summary>
        /// Set when Initialise runs with takeFlag false; a free unit is not taken from the flag
        /// resource on death, and its upgrades stay free.
        /// </summary>
        [SerializeField]
        private bool _freeUnit;

        private bool initialised;

        /// <summary>
        /// Turns movement back on after the delay and after any pause has ended. Squads whose owner
        /// has an Ai get 2 s avoidance horizons, others 0.5 s.
        /// </summary>
        public System.Collections.IEnumerator ResetCanMove(float time)
        {
            yield return new WaitForSeconds(time);
            yield return new WaitUntil(() => !GameStateManager.Instance.Paused);
            if(AIPath != null){
                AIPath.canMove = true;

                if(OwnerPlayer.Ai){
                    AIPath.rvoSettings.agentTimeHorizon = 2f;
                    AIPath.rvoSettings.obstacleTimeHorizon = 2f;
                }
                else{
                    AIPath.rvoSettings.agentTimeHorizon = 0.5f;
                    AIPath.rvoSettings.obstacleTimeHorizon = 0.5f;
                }
            }
        }

        /// <summary>
        /// Waits before adding the current level's abilities, marked for removal on level-up.
        /// </summary>
        private System.Collections.IEnumerator AddAbilitiesAfterSpawn(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            foreach(var item in CurrentLevelData.Abilities)
            {
                AddAbility(item, true);
            }
        }

        /// <summary>
        /// Pushes level data into BaseStats, then rebuilds the pooled numbers from living soldiers
        /// other than the banner carrier. Each adds one soldier's health and damage, and the death
        /// threshold ends up one soldier below the full pool. With percentileHp, the old health
        /// fraction is kept: 15 of 30 (50%) becomes 30 after a rebuild to 60.
        /// </summary>
        public void SetStats(bool percentileHp = false)
        {
            BaseStats.SetBaseAttackCooldown(CurrentLevelData.AttackCooldown);
            BaseStats.SetBaseAttackRange(CurrentLevelData.AttackRange);
            BaseStats.SetBaseSpeed(CurrentLevelData.MovementSpeed);
            BaseStats.SetBaseAnimAttackSpeed(UnitStats.AnimAttackSpeed);
            BaseStats.UpdateStats();

            if(AIPath != null){
                AIPath.maxSpeed = BaseStats.Speed;
            }
            
            // Read before the totals are zeroed, while HealthToNextUnit still holds the old full
            // pool.
            var currentHpPercentile = Health / HealthToNextUnit * 100;
            Health = 0;
            TotalUnitDamage = 0;
            HealthToNextUnit = 0;

            CurrentSubUnitDeathThreshold = 0;
            foreach (var subunit in SubUnits)
            {
                if(!subunit.Dead && !subunit.BannerCarrier){
                    Health += CurrentLevelData.Health;
                    TotalUnitDamage += CurrentLevelData.Damage;
                    HealthToNextUnit += CurrentLevelData.Health;
                    CurrentSubUnitDeathThreshold = HealthToNextUnit - CurrentLevelData.Health;
                }

            }

            // Percentile HP for self cast   
            if(percentileHp)
            {
                Health = Health / 100 * currentHpPercentile;
            }

        }

        /// <summary>
        /// Available layouts; Initialise picks one by the definition's formation name.
        /// </summary>
        public List<UnitFormation> Formations = new List<UnitFormation>();

        /// <summary>
        /// Anchors not in use. AddSubUnit takes the first, and RemoveSubUnit and KillSubUnit hand
        /// anchors back.
        /// </summary>
        [SerializeField]
        private List<Transform> _freeSpawnPositions = new List<Transform>();
        public List<SubUnit> SubUnits = new List<SubUnit>();

        /// <summary>
        /// Time.time from which the next attack may begin. AttackEnemy moves it ahead by the attack
        /// cooldown, and CheckState reports Fighting until then.
        /// </summary>
        public float NextAttackTime = 1;
        public float NextRvoReset = 1;



        public int CurrentLevel;
        public bool IsSelected;

        /// <summary>
        /// Flag this squad last attacked; Update keeps turning toward it.
        /// </summary>
        public Flag LastAttacked;
        /// <summary>
        /// Target stored for animation-driven attacks, whose damage is not applied in AttackEnemy.
        /// </summary>
        public Flag EnemyToHit;
        /// <summary>
        /// Not null while the squad sits in a garrison; movement, rotation, pausing, marker
        /// placement and forced attacks all check it.
        /// </summary>
        public Garrisonable Garrison;

        [HideInInspector]
        public Location CurrentLocation;

        /// <summary>
        /// Order name, compared as a string throughout; empty means no order. Values used here
        /// include MoveToPosition, GoToGarrison, AttackEnemy, MoveAndAttack, AggroAttack and
        /// ReturnToPreAggroPosition.
        /// </summary>
        public string CurrentOrder;

        public BattlePlayer OwnerPlayer;

        public Flag Companion;


        [HideInInspector]
        public Vector3 SavedSpecialPosition = Vector3.zero;

        /// <summary>
        /// Ignores an ability whose id is already present. The definition is looked up through
        /// AbilityManager, and an unknown one is logged and skipped. CastOnAdd abilities start 0.1
        /// s later through DelayedAction, with the cooldown set. clearOnLevelUp marks the ability
        /// for removal in LevelUp, and retainOnUnitUpgrade marks it to carry over in CreateUpgrade.
        /// </summary>
        public void AddAbility(ScriptableAbility ability, bool clearOnLevelUp, bool retainOnUnitUpgrade = false){
            var exists = Abilities.FirstOrDefault(n => n.Ability.AbilityObject.Id == ability.Id);
            if(exists != null){
                return;
            }
            var abilityWrapped = AbilityManager.Instance.GetAbility(ability);
            
            if(abilityWrapped == null){
                Debug.LogError("Ability " + ability.Id + " not found!");
            }

            if(abilityWrapped != null){
                var newAbility = new GameAbility(abilityWrapped, clearOnLevelUp, retainOnUnitUpgrade);
                Abilities.Add(newAbility);
                if(abilityWrapped.CastOnAdd){
                    StartCoroutine(DelayedAction(newAbility));
                }
                foreach (var subUnit in SubUnits)
                {
                    subUnit.EnableAbilityProp(abilityWrapped);
                }
                ActionsManager.instance.Units.CallOnAddedAbilityToFlagCallback(this, abilityWrapped);
            }

        }
        public List<GameAbility> Abilities = new List<GameAbility>(); 
        public List<StatusEffect> StatusEffects = new List<StatusEffect>();

        /// <summary>
        /// Waits one 0.1 s step, then casts at the flag's own position.
        /// </summary>
        private System.Collections.IEnumerator DelayedAction(GameAbility ab)
        {
            yield return new WaitForSeconds(VelocityToDamage);
            StartAbility(ab, CachedTransform.position); 
        }


        public float MeleeStoppingDistance = 1f;

        /// <summary>
        /// Schedules a job that turns the flag toward a point; LateUpdate completes it and applies
        /// the result. It returns early for dead squads, buildings, caravans, move and garrison
        /// orders, squads that have never attacked, garrisoned squads, and when an explicit target
        /// exists but the last attacked flag is a different one.
        /// </summary>
        public void Rotate(Vector3 rotateTowards)
        {

            if(!IsAlive)
                return;

            if(UnitStats.IsBuilding || UnitStats.IsCaravan)
            {
                return;
            }

            if(CurrentOrder == "MoveToPosition" || CurrentOrder == "GoToGarrison"){
                return;
            }



            if(LastAttacked == null || AIPath == null)
                return;


            if(Garrison != null){
                return;
            }


            if(CustomAttackTarget && LastAttacked != CustomAttackTarget)
            {
                return;
            }



            FlagRotateJob rotateJob = new FlagRotateJob(rotateTowards, CachedTransform.position, CachedTransform.forward, UnityEngine.Time.deltaTime, _rotationResult);
            _rotateJob = rotateJob.Schedule();
            _jobScheduled = true;
        }

        /// <summary>
        /// Soldier props and the removal event are handled before the entry is dropped by id, so
        /// removing an ability that is not present still runs those steps.
        /// </summary>
        public void RemoveAbility(ScriptableAbility ability)
        {
            var abilityWrapped = AbilityManager.Instance.GetAbility(ability);
            foreach (var subUnit in SubUnits)
            {
                subUnit.DisableCastProp(abilityWrapped);
            }
            ActionsManager.instance.Units.CallOnRemovedAbilityFromFlag(this, abilityWrapped);
            Abilities.RemoveAll(n => n.Ability.AbilityObject.Id == ability.Id);
        }


        /// <summary>
        /// Spawns the banner carrier at the banner anchor as a child of the flag. Without a
        /// per-unit prefab, the civilisation's carrier is used, and its instance material is
        /// destroyed and replaced with the civilisation's banner material. Pooled health and the
        /// radius are left unchanged.
        /// </summary>
        private void AddBannerCarrier(UnitObject unit)
        {
            var prefab = unit.SubUnitBannerPrefab;
            bool fallback = false;
            if(prefab == null)
            {
                fallback = true;
                prefab = OwnerPlayer.OwnerCivilisation.ArmyBanner.BannerCarrier; 
            }
            var firstBannerCarrier = Instantiate(prefab, BannerAnchor.transform.position, CachedTransform.rotation);
            firstBannerCarrier.transform.parent = CachedTransform;
            var component = firstBannerCarrier.GetComponent<SubUnit>();
            if(fallback)
            {
                var renderer = component.BannerMaterialObject.GetComponent<Renderer>();
                Destroy(renderer.material);
                renderer.material = OwnerPlayer.OwnerCivilisation.ArmyBanner.BannerMaterial;
            }
            component.Anchor = BannerAnchor.gameObject;
            component.AnchorTransform = BannerAnchor.transform;
            component.ParentFlag = this;
            SubUnits.Add(component);
        }


        /// <summary>
        /// Adds to pooled health. While below full squad health, reaching HealthToNextUnit either
        /// revives a soldier (which adds only 5 more health) or, without revival, is clamped 0.1
        /// below it: HealthToNextUnit 30, Health 25 and a heal of 10 end at 29.9. Any result above
        /// AllMaxHealth resets to StartHealth.
        /// </summary>
        public void Heal(float amount, bool resurrectUnits){

            Health += amount;
            ActionsManager.instance.Units.CallOnFlagAddHp(this, amount);

            if(Health > 0 && Health < AllMaxHealth)
            {
                if(Health >= HealthToNextUnit && resurrectUnits == true)
                {
                    AddSubUnit(false);
                } 
                else if(Health >= HealthToNextUnit && resurrectUnits == false)
                {
                    Health = HealthToNextUnit - VelocityToDamage;
                }
            }
            if(Health > AllMaxHealth)
            {
                Health = StartHealth;
            }
  
        }

        [HideInInspector]
        public Transform BannerAnchor;

        /// <summary>
        /// Places a soldier on the first free anchor. It stops when no anchor is free or when the
        /// living count, banner carrier included, already equals SoldierNumber + 1. A random prefab
        /// from SubUnitsPrefabs is used when the list has entries. fullHp adds a whole soldier's
        /// health, otherwise 5. The pool, damage, death threshold and avoidance radius all grow by
        /// one soldier.
        /// </summary>
        public void AddSubUnit(bool fullHp = true, bool canGivePoints = true){

            var nextAvaliablePosition = _freeSpawnPositions.FirstOrDefault();

            if(nextAvaliablePosition == null)
            {
                return;
            }

            if(LivingSoldiers == UnitStats.SoldierNumber + 1){
                return;
            }
            var prefab = UnitStats.SubUnitPrefab;
            if(UnitStats.SubUnitsPrefabs.Count > 0){
                prefab = UnitStats.SubUnitsPrefabs[UnityEngine.Random.Range(0, UnitStats.SubUnitsPrefabs.Count)];
            }
            var subunit = Instantiate(prefab, nextAvaliablePosition.transform.position, CachedTransform.rotation);
            var component = subunit.GetComponent<SubUnit>();
            component.Anchor = nextAvaliablePosition.gameObject;
            component.AnchorTransform = nextAvaliablePosition.transform;
            component.ParentFlag = this;
            component.CanGivePoints = canGivePoints;
            component.previousFlagRotation = CachedTransform.rotation;
            // World-space offset from the flag's current rotation; RotateFormation recomputes it
            // when the anchors are mirrored.
            component.formationOffset = CachedTransform.rotation * nextAvaliablePosition.transform.localPosition;

            if(fullHp)
            {
                Health += CurrentLevelData.Health;
            }
            else
            {
                Health += 5;
            }

            HealthToNextUnit += CurrentLevelData.Health;
            TotalUnitDamage += CurrentLevelData.Damage;
            CurrentSubUnitDeathThreshold = HealthToNextUnit - CurrentLevelData.Health;
            _freeSpawnPositions.Remove(nextAvaliablePosition);
            _usedSpawnPositions.Add(nextAvaliablePosition);
            
            SubUnits.Add(component);
            
            if(AIPath != null)
            {
                AIPath.radius += UnitStats.Original.PathfindingSettings.Radius;
            }

            if(NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }

        }

        [SerializeField]
        private List<Transform> _usedSpawnPositions = new List<Transform>() ;

        /// <summary>
        /// Takes away the last listed soldier other than the banner carrier, without a death:
        /// pooled numbers, anchor and radius are rolled back and the object is destroyed. With only
        /// the banner carrier left it does nothing.
        /// </summary>
        public void RemoveSubUnit(){

            var lastSubUnit = SubUnits.Where(n => !n.BannerCarrier).LastOrDefault();

            if(lastSubUnit == null){
                return;
            }

            Health -= CurrentLevelData.Health;
            HealthToNextUnit -= CurrentLevelData.Health;
            TotalUnitDamage -= CurrentLevelData.Damage;

            CurrentSubUnitDeathThreshold = HealthToNextUnit - CurrentLevelData.Health;


            _freeSpawnPositions.Add(lastSubUnit.Anchor.transform);
            _usedSpawnPositions.Remove(lastSubUnit.Anchor.transform);

            SubUnits.Remove(lastSubUnit);

            Destroy(lastSubUnit.gameObject);
            
            if(AIPath != null)
            {
                AIPath.radius -= UnitStats.Original.PathfindingSettings.Radius;
            }

            if(NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }

        }

        /// <summary>
        /// Pooled squad health; soldiers die as it crosses thresholds one soldier's health apart.
        /// </summary>
        public float Health;
        public float StartHealth;

        /// <summary>
        /// Full pool for the soldiers alive now: one soldier's health per living non-banner
        /// soldier.
        /// </summary>
        public float HealthToNextUnit;
        /// <summary>
        /// Damage of one melee hit: per-soldier damage summed over living soldiers.
        /// </summary>
        public float TotalUnitDamage;
        /// <summary>
        /// Health at or below which the next soldier dies, one soldier's health below
        /// HealthToNextUnit; with 3 soldiers of 10 it is 20.
        /// </summary>
        public float CurrentSubUnitDeathThreshold;
        public UnitFormation ChosenFormation;

        /// <summary>
        /// With alive true, entries not marked dead are kept, banner carrier included; null when
        /// none match.
        /// </summary>
        public SubUnit GetRandomSubUnit(bool alive){

            var subunits = SubUnits.Where(n => n.Dead != alive).ToList();

            if(subunits.Count > 0){
                return subunits[UnityEngine.Random.Range(0, subunits.Count)];
            }

            return null;

        }

        /// <summary>
        /// Range helpers around the flag; Die calls Kill on both.
        /// </summary>
        public AggroRange AggroRange;
        public MeleeRange MeleeRange;
        /// <summary>
        /// Enemies within melee reach. GetEnemiesNearby returns this same list, and Update strips
        /// destroyed entries from it before attacking.
        /// </summary>
        public List<Flag> UnitsInMeleeRange = new List<Flag>();

        public AudioSource AudioSource;

        public GameObject FlagDecor;


        
        public BurrowComponent BurrowComponent;

        [SerializeField] private UnitInfoBar _unitInfoBar;
        public GameObject SelectionRing;
        public GameObject RangeInfo;
        

        public Pathfinding.FollowerEntity AIPath;
        public Renderer Renderer;

        public Flag LastAttackedBy;

        public float CurrentSpeed;


        public float Experience;


        /// <summary>
        /// Tears the squad down: returns the unit UI and timed props, kills bound summons,
        /// deselects, logs player losses (not for selfDestroy), unwinds the dealer's order, takes
        /// back the flag resource, kills both range helpers and raises the death event. It then
        /// kills or destroys each soldier, may drop a reward, and destroys the decor and the
        /// object. selfDestroy removes soldiers with no death animations.
        /// </summary>
        public void Die(Flag dealer = null, bool selfDestroy = false){

            // Until the object is gone at the end of the frame, Update must not let it die again.
            initialised = false;
            if(!UnitStats.IsBuilding){
                UnitUi.CancelSetup();
                ObjectFactory.Instance.GetFactory("UnitUi").ReturnObject(UnitUi.gameObject);
            }


            // Every prop goes back to its pool here, whatever time it has left.
            foreach (var item in TimedProps)
            {
                if(item == null || item.Prop == null ){
                    continue;
                }

                item.TimeRemaining -= 1;
                if(item.Subunit != null)
                {
                    item.Subunit.ExternalProps.Remove(item.PropId);
                }

                ObjectFactory.Instance.GetFactory(item.PropId).ReturnObject(item.Prop);

            }

            TimedProps.RemoveAll(n => n == null || n.Prop == null);
            TimedProps.RemoveAll(n => n.TimeRemaining < 1);


            // Entries whose summoned flag is already gone are dropped before the loop reads
            // summoned.Flag.
            Summons.RemoveAll(n => n.Flag == null);
            foreach(var summoned in Summons)
            {

                if(summoned.SummonItemData.KillOnOwnerDeath)
                {
                    summoned.Flag.Die(null, true);
                }
            }

            OwnerPlayer.deselect(this, true);


            if(OwnerPlayer.OwnerCivilisation.IsPlayer && !selfDestroy && GameLog.instance)
            {
                if(UnitStats.IsHero)
                {
                    GameLog.instance.AddLog("HeroKilled", GameLog.LogColor.red);
                }
                else if(UnitStats.IsCaravan == false && !UnitStats.IsBuilding){
                    GameLog.instance.AddLog("FlagKilled", GameLog.LogColor.red);
                }
                else{

                    if(UnitStats.IsBuilding)
                    {
                        if(UnitStats.Original.ID == "Unit_WallT1" || UnitStats.Original.ID == "Unit_GateT1")
                        {
                            GameLog.instance.AddLog("DefensiveStructureLost", GameLog.LogColor.red);
                        }
                        else
                        {
                            GameLog.instance.AddLog("BuildingLost", GameLog.LogColor.red);
                        }
                    }

                }
            }

            
            

            // The killer's order is unwound: an AttackEnemy order is cleared, move-and-attack and
            // guard squads head back to SavedTarget, and aggro squads return to PreAggroPosition
            // under ReturnToPreAggroPosition.
            if(dealer != null){
                if(dealer.CurrentOrder == "AttackEnemy"){
                    dealer.CurrentOrder = "";
                }
                if(dealer.CurrentOrder == "MoveAndAttack" || dealer.GuardMode == true)
                {
                    dealer.Target = dealer.SavedTarget;
                }
                if(dealer.CurrentOrder == "AggroAttack")
                {
                    dealer.Target = dealer.PreAggroPosition;
                    dealer.CurrentOrder = "ReturnToPreAggroPosition";
                }
            }


            // Mirror of the resource added in Initialise, under the same conditions plus not being
            // a free unit.
            if(OwnerPlayer.OwnerCivilisation.IsPlayer && !UnitStats.IsCaravan && !UnitStats.IsHero && !(UnitStats.Original is BuildingObject) && _freeUnit == false)
            {
                var flag = ResourcesManager.instance.GetGameResource("Flag_res_name");
                ResourcesManager.instance.TakeResource(flag, 1);
            }

            MeleeRange.Kill();
            AggroRange.Kill();

            ActionsManager.instance.Combat.CallOnFlagDie(this, dealer);

            // Soldiers are copied first because KillSubUnit removes each one from SubUnits.
            List<SubUnit> deadListCopy = new List<SubUnit>();
            foreach(SubUnit subUnit in SubUnits)
            {
                deadListCopy.Add(subUnit);
            }

            foreach(SubUnit subUnit in deadListCopy)
            {
                if(selfDestroy == true)
                {
                    Destroy(subUnit.gameObject);
                } 
                else
                {
                    KillSubUnit(subUnit);
                }
            }


            if(GetComponent<Collider>())
                Destroy(GetComponent<Collider>());

            // One roll is shared by all rewards: each with Probability at or above the roll is
            // eligible, and one is picked at random. With a roll of 0.3, a 0.5 reward qualifies
            // and a 0.2 reward does not.
            if(UnitStats.Original.PossibleRewards.Count > 0)
            {
                var randomNumber = UnityEngine.Random.value;
                List<CaravanReward> rewards = new List<CaravanReward>();

                foreach(var item in UnitStats.Original.PossibleRewards)
                {
                    if(randomNumber <= item.Probability)
                    {
                        rewards.Add(item);
                    }
                }
                
                if(rewards.Count > 0)
                {
                    var prefab = VisualEffectsManager.Instance.Lib.GoldBag;

                    if(UnitStats.Original.PickupItemVisual != null)
                    {
                        prefab = UnitStats.Original.PickupItemVisual;
                    }

                    int mask = LayerMask.GetMask("GroundTerrain");
                    RaycastHit hit;
                    // Casts from 3 units above down onto GroundTerrain and places the item 1 unit
                    // above the hit, or at the flag's position if nothing is hit.
                    if(Physics.Raycast(transform.position + new Vector3(0, 3f, 0), Vector3.down, out hit, Mathf.Infinity, mask))
                    {
                        var reward = Instantiate(prefab, hit.point + new Vector3(0, 1f, 0), Quaternion.identity).GetComponent<FlagPickupItem>();
                        reward.Reward = rewards.GetRandomElement().Reward;
                    }
                    else
                    {
                        var reward = Instantiate(prefab, transform.position, Quaternion.identity).GetComponent<FlagPickupItem>();
                        reward.Reward = rewards.GetRandomElement().Reward;
                    }

                }

            }


            // With selfDestroy the destroyed soldiers are still listed, so the list is cleared
            // here.
            SubUnits.Clear();

            Destroy(FlagDecor);
            OwnerPlayer.OwnedFlags.Remove(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Final damage of this squad's last hit after modifiers, written by the victim's
        /// TakeDamage.
        /// </summary>
        public float LastDamageDealt;

        private bool _canClick;
        private bool _canDeSpawn;

        public UnitObject obj;

        [ContextMenu("hi")]
        public void DebugUpgrade(){
            CreateUpgrade(obj);
        }

        public string GetBaseStats(){
            return UnitStats.Original.GetStats(CurrentLevel);
        }

        /// <summary>
        /// Replaces this squad with one of another definition at the same spot. The new flag
        /// already has a banner carrier and one soldier from Initialise, so LivingSoldiers - 2 more
        /// are added: banner plus 5 soldiers gives 6, and adding 4 gives 5 soldiers again. Retained
        /// abilities, modifiers tagged BLACKSMITH, garrison, level, experience, selection, orders
        /// and melee contacts carry over.
        /// </summary>
        public void CreateUpgrade(UnitObject unitObject){

            var newFlag = SpawnUpgrade(unitObject);
            newFlag.SpawnUnit(LivingSoldiers - 2);
            var abilitiesCopy = Abilities.Where(n => n.RetainOnUnitUpgrade);
            foreach(var ability in abilitiesCopy)
            {
                newFlag.AddAbility(ability.Ability.AbilityObject, false);
            }

            foreach(var mod in StatModifiers)
            {
                if(mod.SpecialInformation == "BLACKSMITH"){
                    newFlag.AddMod(mod);
                }
            }


            // Transfer garrison
            if(Garrison != null)
            {
                // Kept before RemoveFromGarrison, which presumably clears Garrison, so the new
                // flag can be entered into the same garrison.
                var oldGarrison = Garrison;
                Garrison.RemoveFromGarrison();
                ActionsManager.instance.Units.CallGarrisonableEntranceFlagEnter(oldGarrison, newFlag);
            }
            ActionsManager.instance.Units.CallOnUnitRecruitedCallback(newFlag);
            
            // Replicate Levels
            if(CurrentLevel > 0)
            {
                // Levels are replayed through LevelUp so that stats and level abilities match;
                // experience is copied afterward.
                for(int i = 0; i < CurrentLevel; i++)
                {
                    newFlag.LevelUp();
                    newFlag.Experience = Experience;
                }
            }

            NewBattlefield.Instance.GetPlayerBattlePlayer().deselect(this, true);
            NewBattlefield.Instance.GetPlayerBattlePlayer().addSelected(newFlag);

            // Spawn upgrade animations
            foreach(var item in newFlag.SubUnits.Where(n => n.Dead == false && n.BannerCarrier == false))
            {
                Instantiate(VisualEffectsManager.Instance.Lib.SubunitUpgrade, item.CachedTransform.position, Quaternion.identity);
            }

            newFlag.CurrentOrder = CurrentOrder;
            newFlag.ObjectTarget = ObjectTarget;
            newFlag.CustomAttackTarget = CustomAttackTarget;
            newFlag.Target = Target;

            foreach(var item in UnitsInMeleeRange)
            {
                newFlag.UnitsInMeleeRange.Add(item);
            }


            // selfDestroy removes soldiers without death animations and skips the loss log. The
            // flag resource is still taken back unless this squad was free, while the new flag
            // added one in Initialise unless it is free.
            Die(null, true);


            UI_SelectedUnitsPanel.Instance.SelectUnit(newFlag);
        }

        /// <summary>
        /// Prefab choice: the definition's own flag prefab, then the civilisation's, then the
        /// battlefield default. The new flag inherits free-unit status and the spawn point, and
        /// pays its costs through TakeResources.
        /// </summary>
        private Flag SpawnUpgrade(UnitObject unit){

            if(NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }

            var prefab = NewBattlefield.Instance.FlagPrefab;
            if(OwnerPlayer.OwnerCivilisation.FlagPrefab != null)
            {
                prefab = OwnerPlayer.OwnerCivilisation.FlagPrefab;
            }
            if(unit.FlagPrefab){
                prefab = unit.FlagPrefab;
            }
            var flag =  Instantiate(prefab, transform.position , Quaternion.identity).GetComponent<Flag>();
            flag.Initialise(unit, OwnerPlayer, !_freeUnit);
            flag.UnitStats.TakeResources();
            flag.SpawnPoint = SpawnPoint;
            return flag;
        }

        /// <summary>
        /// A left click on a living player squad clears any building selection and selects this
        /// squad; other clicks are ignored.
        /// </summary>
        public void Click(Vector3 position, int mouseButton)
        {
            if(!IsAlive)
                return;

            if(mouseButton == 0 && OwnerPlayer.OwnerCivilisation.IsPlayer){
                RaycastManager.Instance.DeselectBuilding();
                OwnerPlayer.SelectFlag(this);
            }
        }

        public GameObject SpawnPoint;

        /// <summary>
        /// Plays a voice line from the definition or a generic spawn sound, then adds clickAmount
        /// soldiers; AddSubUnit's limits quietly stop any extras, and a count of zero or less only
        /// plays the sound.
        /// </summary>
        public void SpawnUnit(int clickAmount)
        {

            if(UnitStats.Original.UnitSpawnSounds.Count > 0){
                SoundManager.Instance.PlayVoiceLine(UnitStats.Original.UnitSpawnSounds.GetRandomElement(), false);
            }
            else{
                SoundManager.Instance.RandomSoundEffect(SoundLibrary.Instance.UnitSpawnSounds);
            }

           
            for(var i = 0; i < clickAmount; i++)
            {
                _canClick = false;
                    AddSubUnit();
            }
        }

        /// <summary>
        /// Removes soldiers one at a time and destroys the flag once only the banner carrier is
        /// left.
        /// </summary>
        private void DeSpawnUnit(int clickAmount)
        {

            for(var i = 0; i < clickAmount; i++)
            {
                RemoveSubUnit();
                if(SubUnits.Count == 1)
                {
                    OwnerPlayer.OwnedFlags.Remove(this);
                    Destroy(gameObject);
                }
            }


            if(NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }
        }


        public void Select(){
            OwnerPlayer.SelectActiveFlag(this);
        }

        /// <summary>
        /// Marker for the current order. UpdateOrderFlag creates it on demand, Deselect hides it,
        /// and OnDestroy destroys it.
        /// </summary>
        public OrderFlag ActiveOrderFlag;

        /// <summary>
        /// The first call creates the marker at Target. Later calls reactivate it and place it at
        /// Target, or, for garrisoned squads, at the object target or the garrison entrance. It
        /// skips work once health is negative.
        /// </summary>
        public void UpdateOrderFlag(){

            if(Health < 0)
            return;

            if(ActiveOrderFlag == null)
            {
                var orderFlag = Instantiate(NewBattlefield.Instance.ActiveOrderFlagPrefab);
                ActiveOrderFlag = orderFlag.GetComponent<OrderFlag>();
                ActiveOrderFlag.transform.position = Target;
            }
            else
            {
                if(!ActiveOrderFlag.gameObject.activeInHierarchy)
                {
                    ActiveOrderFlag.gameObject.SetActive(true);
                }

                if(Garrison != null)
                {
                    ActiveOrderFlag.transform.position = ObjectTarget != null ? ObjectTarget.transform.position : Garrison.Entrance.position;
                }
                else
                {
                    ActiveOrderFlag.transform.position = Target;
                }
                
            }
            ActiveOrderFlag.SelectFlag(CurrentOrder);
        }

        /// <summary>
        /// Every 0.03 s for player squads that have a marker: hides it when there is no order,
        /// otherwise places it on the garrison, the explicit target or Target, in that order of
        /// priority.
        /// </summary>
        public void RegularUpdateOrderFlag()
        {
            if(GameStateManager.Instance.Paused)
                return;

            if(ActiveOrderFlag != null && OwnerPlayer.OwnerCivilisation.IsPlayer)
            {
                
                if(CurrentOrder == string.Empty)
                {
                    ActiveOrderFlag.HideAll();
                        return;
                }

                if(Garrison != null)
                {
                    ActiveOrderFlag.transform.position = ObjectTarget != null ? ObjectTarget.transform.position : Garrison.Entrance.position;
                }
                else if (CustomAttackTarget != null)
                {
                    ActiveOrderFlag.transform.position = CustomAttackTarget.CachedTransform.position;
                }
                else
                {
                    ActiveOrderFlag.transform.position = Target;
                }


                ActiveOrderFlag.SelectFlag(CurrentOrder);
            }
        }

        /// <summary>
        /// Turns soldier outlines on or off; soldiers without one are skipped.
        /// </summary>
        public void ShowUnitSelection(bool selection){

            foreach(SubUnit soldier in SubUnits)
            {
                if(soldier.Outline != null){
                    soldier.Outline.enabled = selection;
                }
            }

        }

        /// <summary>
        /// Ping-pong tween of the decor between scale 1.5 and 1, 2 s each way. Each end starts the
        /// other until CancelDecorTween stops it.
        /// </summary>
        private void ScaleGraphicsUp()
        {
            if(FlagDecor != null)
            {
                LeanTween.scale(FlagDecor, new Vector3(1.5f, 1.5f, 1.5f), 2f).setOnComplete(ScaleGraphicsDown);
            }
        }
        private void ScaleGraphicsDown()
        {
            if(FlagDecor != null)
            {
                LeanTween.scale(FlagDecor, new Vector3(1f, 1f, 1f), 2f).setOnComplete(ScaleGraphicsUp);
            }
        }
        private void CancelDecorTween(){
            if(FlagDecor != null)
            {
                LeanTween.cancel(FlagDecor);
            }
        }
    
        /// <summary>
        /// Hides outlines, stops the pulse and eases the decor back to scale 1 over 2 s, then hides
        /// the order marker.
        /// </summary>
        public void Deselect(){

            ShowUnitSelection(false);
            CancelDecorTween();
            if(FlagDecor != null){
                LeanTween.scale(FlagDecor, new Vector3(1f, 1f, 1f), 2f).setOnComplete(CancelDecorTween);
            }
            IsSelected = false;
            
            if(ActiveOrderFlag != null)
            {
                ActiveOrderFlag.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Returns the live melee list itself, not a copy.
        /// </summary>
        private List<Flag> GetEnemiesNearby(){
            return UnitsInMeleeRange;
        }

        /// <summary>
        /// Decides whether Update may attack although the squad is moving. A moving player squad
        /// under a move order forces an attack only near its destination (within attack range),
        /// outside guard mode, and with more than 6 enemies in melee. Otherwise it forces one for
        /// any melee enemy under no order, an aggro or a move-and-attack order, for the explicit
        /// target in melee under an attack order, or whenever the squad is garrisoned.
        /// </summary>
        private bool ShouldForceAttack(){

            if(AIPath != null && CurrentOrder == "MoveToPosition" && OwnerPlayer.OwnerCivilisation.IsPlayer && _velocity > VelocityToDamage){

                if(Vector3.Distance(CachedTransform.position,_target) < CurrentLevelData.AttackRange && GuardMode == false && GetEnemiesNearby().Count > 6){
                    return true;
                }

                return false;
            }

            if(CustomAttackTarget == null){
                if(CurrentOrder == string.Empty || CurrentOrder == "AggroAttack" || CurrentOrder == "MoveAndAttack")
                {
                    if(GetEnemiesNearby().Count > 0)
                    {
                        return true;
                    }
                }
            }
            
            if(CustomAttackTarget != null && GetEnemiesNearby().Contains(CustomAttackTarget) == true && CurrentOrder == "AttackEnemy")
            {
                    return true;
            }

            if(CurrentOrder == "MoveAndAttack")
            {
                if(GetEnemiesNearby().Count > 0)
                {
                    return true;
                }
            }

            if(CurrentOrder == string.Empty){
                if(GetEnemiesNearby().Count > 0)
                {
                    return true;
                }
            }


            if(Garrison != null){
                return true;
            }


            return false;
        }

        /// <summary>
        /// Prefers the combat data's custom target while CustomAttackTarget is alive, except that
        /// missile squads can't pick a burrowed target. Otherwise it falls back to the closest
        /// enemy; with neither, nothing happens.
        /// </summary>
        private void DoAttack(){
            
            var customAttackTargetValid = CustomAttackTarget != null && CustomAttackTarget.IsAlive;

            if(UnitStats.CombatType == CombatType.Missile && CustomAttackTarget != null && CustomAttackTarget.UnitStats.CanBurrow && CustomAttackTarget.BurrowComponent != null && CustomAttackTarget.BurrowComponent.UnderGround){
                customAttackTargetValid = false;
            }


            Flag target = null;
            if(CombatData.CombatRangeEnemies.CustomTargetEnemy != null && customAttackTargetValid)
            {
                target = CombatData.CombatRangeEnemies.CustomTargetEnemy;
            }
            if(target == null || !target.IsAlive){
                target = CombatData.CombatRangeEnemies.ClosestEnemy;
            }
            
            if(target != null)
            {
                AttackEnemy(target);
                return;
            }

            


        }


        /// <summary>
        /// Scores each living enemy in melee range by closeness: value = sqrt(40000 - squared
        /// distance), plus 30 for a garrisoned enemy when this is a missile squad. An enemy 120
        /// units away scores sqrt(25600) = 160 and one 160 away scores 120. Enemies 200 or more
        /// units away score 0 and are never picked. The explicit target always wins with 1000.
        /// Siege engines skip non-buildings and missile squads skip burrowed enemies.
        /// </summary>
        private Flag PriorityEnemy(){

            var enemies = GetEnemiesNearby();

            if(enemies == null || enemies.Count == 0){
                return null;
            }

            Priority priority = new Priority();
            priority.Value = 0;
            priority.Flag = null;
            foreach(Flag flag in enemies){
                
                if(flag == null)
                    continue;

                if(flag.IsAlive == false){
                    continue;
                }

                if(UnitStats.AntiBuildingSiegeEngine && !flag.UnitStats.IsBuilding){
                    continue;
                }
                if(UnitStats.CombatType == CombatType.Missile && flag.BurrowComponent != null && flag.BurrowComponent.UnderGround == true){
                    continue;
                }
                
                var flagHealthModifier = 0;

                if(flag.IsInGarrison && UnitStats.CombatType == CombatType.Missile){
                    flagHealthModifier = 30;
                }


                float squaredMagnitude = (CachedTransform.position - flag.CachedTransform.position).sqrMagnitude;

                var value = 0;

                if(squaredMagnitude < MaxDistanceSquared){
                    value = Convert.ToInt32(Math.Sqrt(MaxDistanceSquared - squaredMagnitude)) + flagHealthModifier;
                }

                if(value > priority.Value){
                    priority = new Priority(){Flag = flag, Value = value};
                }
                if(flag == CustomAttackTarget){
                    priority = new Priority(){Flag = flag, Value = 1000};
                }

            }

            return priority.Flag;

        }

        /// <summary>
        /// Complete blocks until the job has written the array. The flag is then cleared so the
        /// result is applied once; while paused, a pending job waits.
        /// </summary>
        private void LateUpdate(){
            if(GameStateManager.Instance.Paused)
                return;
            if(!_jobScheduled){
                return;
            }

      
            _rotateJob.Complete();
            CachedTransform.rotation = _rotationResult[0];
            _jobScheduled = false;
        }

        /// <summary>
        /// Record of one missile salvo, numbered from CurrentVolleyCount and aimed at Target;
        /// Missile and Ended are not set in this class.
        /// </summary>
        [Serializable]
        public class Volley{
            public int VolleyId;
            public Missile Missile;
            public bool Ended;
            public Flag Target;
        }

        [HideInInspector]
        public List<Volley> Volleys = new List<Volley>();

        private bool _jobScheduled = false;


        /// <summary>
        /// Missile squads that are not buildings cannot shoot while moving faster than 0.1 units/s.
        /// Otherwise the avoidance agent is locked in place. Non-animated melee deals
        /// TotalUnitDamage at once, typed by owner. Missile squads open a new volley, and
        /// animation-driven squads store EnemyToHit. The charge ends, the cooldown is applied if
        /// asked, and soldiers of missile or animated squads play attack animations.
        /// </summary>
        public void AttackEnemy(Flag enemyFlag, bool doCooldown = true){

            if(UnitStats.IsBuilding == false && UnitStats.Missile != null && CurrentSpeed > VelocityToDamage){
                return;
            }
            if(AIPath){
                AIPath.rvoSettings.locked = true;
            }

            


            if(UnitStats.AnimationDrivenAttack){
                EnemyToHit = enemyFlag;
            }
            else{
                if(UnitStats.Missile == null){
                   
                    var damageType = DataManager.Instance.GetDamageType("StandardPlayer");
                    if(OwnerPlayer.OwnerCivilisation.IsAi){
                        damageType = DataManager.Instance.GetDamageType("StandardEnemy");
                    }
                
                    enemyFlag.TakeDamage(TotalUnitDamage, this, damageType);
                }
                else{
                    // Each volley gets the next number, and CurrentVolley points at it for the
                    // soldiers' missiles.
                    CurrentVolleyCount++;
                    CurrentVolley = new Volley(){VolleyId = CurrentVolleyCount, Target = enemyFlag};
                    Volleys.Add(CurrentVolley);
                }
            }

            RemoveCharge();

            if(doCooldown){
                NextAttackTime = BaseStats.AttackCooldown + UnityEngine.Time.time;
            }

            LastAttacked = enemyFlag;
            // Started last: a soldier without an animator releases its missile at once, aimed at
            // LastAttacked and counted in CurrentVolley.
            foreach (var item in SubUnits)
            {
                if(UnitStats.Missile || UnitStats.AnimationDrivenAttack)
                    item.AttackAnim();
            }
        }


        [HideInInspector]
        public Volley CurrentVolley;
        [HideInInspector]
        public int CurrentVolleyCount;

        [HideInInspector]
        public SoltaVex.Citizens.Buildings.Building OwnerBuilding;
        

        /// <summary>
        /// Ownership alone decides hostility: any flag owned by another battle player counts as an
        /// enemy, and objects without a Flag never do.
        /// </summary>
        public bool IsEnemy(UnityEngine.GameObject obj){

            var otherFlag = obj.GetComponent<Flag>();
            if(otherFlag != null )
            {
                if(otherFlag.OwnerPlayer != OwnerPlayer){
                    return true;
                }
            }

            return false;

        }

        public bool IsEnemy(Flag enemyObj){

            if(enemyObj != null && enemyObj.OwnerPlayer != OwnerPlayer)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Without an argument it reports whether this squad's owner is not the player.
        /// </summary>
        public bool IsEnemy(){
            if(OwnerPlayer.OwnerCivilisation.IsPlayer){
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares against the effective attack range from BaseStats, inclusive.
        /// </summary>
        public bool IsInCombatRange(UnityEngine.GameObject combatObj){
            if(UnityEngine.Vector3.Distance(combatObj.transform.position, CachedTransform.position) <= BaseStats.AttackRange){
                return true;
            }
            return false;
        }



        /// <summary>
        /// Dead, immobilised or stunned squads can't move.
        /// </summary>
        public bool CanMove()
        {
            if(IsAlive == false)
            {
                return false;
            }
            if(AIPath.canMove == false)
            {
                return false;
            }
            if(StatusEffects.FirstOrDefault(n => n.Id == "Stunned") != null)
            {
                return false;
            }
            return true;
        }



        public float TimeSinceAttacked;

        /// <summary>
        /// Experience comes from the killed soldier's flag's PointsPerUnit. There is at most one
        /// level per call, and leftovers are kept: RequiredExp 100, 90 held and 20 gained give a
        /// level with 10 left. Capped at MaxLevel, and off for buildings.
        /// </summary>
        public void AddExp(SubUnit subUnit){

            if(CurrentLevel == UnitStats.MaxLevel)
            {
                return;
            }
            if(UnitStats.IsBuilding)
            {
                return;
            }

            Experience += subUnit.ParentFlag.UnitStats.PointsPerUnit;
            ActionsManager.instance.Units.CallOnUnitExpGainedCallback(this, subUnit.ParentFlag.UnitStats.PointsPerUnit);
            var nextLevel = UnitStats.Levels[CurrentLevel + 1];
            if(Experience >= nextLevel.RequiredExp)
            {
                Experience -= nextLevel.RequiredExp;
                LevelUp();
            }
        }


        /// <summary>
        /// Advances CurrentLevel first, so CurrentLevelData in the loop already reads the new
        /// level. Pooled numbers are rebuilt from living soldiers other than the banner carrier at
        /// the new values, which restores the squad to full health. Abilities marked
        /// clear-on-level-up are dropped and the new level's added. Only speed is pushed to
        /// BaseStats here.
        /// </summary>
        public void LevelUp(){
            
            var nextLevel = UnitStats.Levels[CurrentLevel + 1];
            CurrentLevel = CurrentLevel + 1;
            var newHp = 0f;
            var newDamage = 0f;
            var newDeathThreshold = 0f;
            var newHealthToNextUnit = 0f;

            foreach (var subunit in SubUnits.Where(n => n.Dead == false))
            {
                if(!subunit.BannerCarrier){
                    newHp += nextLevel.Health;
                    newHealthToNextUnit += nextLevel.Health;
                    newDamage += CurrentLevelData.Damage;
                    newDeathThreshold = newHealthToNextUnit - nextLevel.Health;
                }

            }

            Abilities.RemoveAll(n => n.ClearOnLevelUp == true);
            foreach(var item in CurrentLevelData.Abilities)
            {
                AddAbility(item, true);
            }

            
            Health = newHp;
            HealthToNextUnit = newHealthToNextUnit;
            CurrentSubUnitDeathThreshold = newDeathThreshold;
            TotalUnitDamage = newDamage;
            BaseStats.SetBaseSpeed(nextLevel.MovementSpeed);
            ActionsManager.instance.Units.CallOnUnitLevelUpCallback(this);

            Instantiate(VisualEffectsManager.Instance.Lib.LevelUpEffect, CachedTransform.position, Quaternion.identity);

        }
        /// <summary>
        /// Kills one soldier. A death sound plays when the squad's audio is idle or fewer than 3
        /// remain. Pooled damage and HealthToNextUnit drop by one soldier; TakeDamage has already
        /// moved the threshold. The anchor is freed and hidden, the death animation plays only
        /// while the flag is active, the radius shrinks, and the soldier's collider and animation
        /// component are destroyed.
        /// </summary>
        private void KillSubUnit(SubUnit subUnit)
        {
            if(subUnit == null || subUnit.Dead)
            {
                return;
            }
            

            if((AudioSource != null && AudioSource.isPlaying == false) || LivingSoldiers < 3)
            {
                SoundManager.Instance.RandomSoundEffect(UnitStats.DeathSounds, AudioSource);
            }        

            TotalUnitDamage -= CurrentLevelData.Damage;
            HealthToNextUnit -= CurrentLevelData.Health;

            if(subUnit.Anchor != null)
            {
                _freeSpawnPositions.Add(subUnit.Anchor.transform);
                _usedSpawnPositions.Remove(subUnit.Anchor.transform);
                subUnit.Anchor.SetActive(false);
                subUnit.Anchor = null;
            }

            if(isActiveAndEnabled)
            {
                subUnit.transform.parent = null;
                subUnit.DieAnim();
                subUnit.Dead = true;
            }

            SubUnits.Remove(subUnit);

            if(AIPath != null){
                AIPath.radius -= UnitStats.Original.PathfindingSettings.Radius;
            }

            try
            {
                // With nobody left alive, the audio source is detached and given a 10 s
                // DelayedDestroy so it can finish outside the flag.
                if(LivingSoldiers == 0 && AudioSource != null)
                {
                    AudioSource.transform.SetParent(null);
                    AudioSource.gameObject.AddComponent<DelayedDestroy>().delay = 10f;
                }
            }
            catch(Exception e)
            {
                Debug.Log(e);
            }

            var collider = subUnit.GetComponent<Collider>();
            if (collider)
            {
                Destroy(collider);
            }

            if(subUnit.SoldierAnimation)
            {
                Destroy(subUnit.SoldierAnimation);
            }

        }


        /// <summary>
        /// Applies one hit. An idle squad hit in melee turns on the dealer, and counterattack and
        /// parry effects are rolled. Dealer modifiers and then damage-type defences adjust the
        /// amount, which is floored at 0, and a zero hit ends here. The remaining health is then
        /// compared with soldier thresholds to decide how many soldiers die, and the squad dies
        /// when health reaches 0.
        /// </summary>
        public void TakeDamage(float amount, Flag dealer, DamageType damageType)
        {
            
            if(Health <= 0)
            return;

            // Only squads with no order that are not caravans react, and only to melee
            // non-building dealers. They take the dealer as explicit target when none is set or
            // the last attacked flag is gone or dead, save their position and move at the dealer.
            if(UnitStats.IsCaravan == false && CurrentOrder == string.Empty && dealer != null){
                if(dealer.UnitStats.CombatType == CombatType.Melee && !dealer.UnitStats.IsBuilding){
                    if(CustomAttackTarget == null || LastAttacked == null || (LastAttacked != null && !LastAttacked.IsAlive)){
                        CustomAttackTarget = dealer;
                        SavedTarget = CachedTransform.position;
                        SetBaseStoppingDistance();
                        Target = dealer.CachedTransform.position;
                    }
                }
            }

            TimeSinceAttacked = 0;

            if(dealer != null && dealer.UnitStats.Original.CombatType == CombatType.Melee)
            {
                var counterAttack = StatusEffects.FirstOrDefault(n => n.Id == "CounterAttack");
                if(counterAttack != null)
                {
                    // CounterAttack values are [damage, chance in percent]; the integer roll runs
                    // 0 to 100, so a chance of 25 succeeds on 0 to 24.
                    if(UnityEngine.Random.Range(0, 101) < counterAttack.Values[1])
                    {
                        DamageType type; 
                        if(OwnerPlayer.OwnerCivilisation.IsAi){
                            type = DataManager.Instance.GetDamageType("StandardEnemy");
                        }
                        else{
                            type = DataManager.Instance.GetDamageType("StandardPlayer");
                        }
                        dealer.TakeDamage(counterAttack.Values[0], this, type);
                    }
                }
            }

            var parry = StatusEffects.FirstOrDefault(n => n.Id == "Parry");
            if(parry != null)
            {
                // Parry's Values[0] is the chance in percent. It zeroes the hit only for melee
                // dealers, and the roll is made for every hit.
                if(UnityEngine.Random.Range(0, 101) < parry.Values[0])
                {
                    if(dealer != null && dealer.UnitStats.CombatType == CombatType.Melee)
                    {
                        UI_FloatingBarsManager.instance.CreateBar(VisualEffectsManager.Instance.Lib.Icons.Parry, "Parry!", CachedTransform.position, Color.white);
                        amount = 0;
                    }
                }
            }

            if(dealer != null){
                LastAttackedBy = dealer;
                // The dealer's attack abilities still fire and LastDamageDealt is still written
                // when the hit ends up at 0.
                amount = CalculateReducedDealerDamage(amount, dealer, damageType);
                dealer.LastDamageDealt = amount;
                dealer.CastAttackAbilities(this);
            }

            amount = CalculateReducedPassiveDamage(amount, damageType);

            if(amount < 0){
                amount = 0;
            }

            if(amount == 0){
                return;
            }


            Health -= amount;
            ActionsManager.instance.Combat.CallUnitTakeDamage(this, dealer, amount, damageType);
            List<SubUnit> deadSoldiers = new List<SubUnit>();
            int deads = 0;

            // One pass per listed soldier: each time health is at or below the threshold, one more
            // soldier dies and the threshold drops by one soldier's health. With soldiers of 10,
            // threshold 20 and Health going from 30 to 15, the first pass counts one death and
            // moves the threshold to 10, and 15 is above 10, so one soldier dies.
            foreach(SubUnit subUnit in SubUnits)
            {
                if(Health <= CurrentSubUnitDeathThreshold || Health <= 0)
                {
                    deads++;
                    CurrentSubUnitDeathThreshold -= CurrentLevelData.Health;
                }
            }

            // Reversing picks victims from the end of the list, the soldiers added last. TakeWhile
            // reads deads lazily, so it stops once enough non-banner soldiers are chosen, and the
            // list is reversed back afterwards.
            SubUnits.Reverse();
            if(deads > 0)
            {
                foreach(SubUnit subunit in SubUnits.TakeWhile(item => deads != 0).Where(item => !item.BannerCarrier))
                {
                    deadSoldiers.Add(subunit);
                    deads--;
                }
            }

            SubUnits.Reverse();

            foreach(SubUnit subUnit in deadSoldiers) 
            {
                if(dealer != null)
                {
                    dealer.CastOnSubunitKillAbilities(this);
                }
                KillSubUnit(subUnit);
                ActionsManager.instance.Combat.CallonSubUnitDie(subUnit, dealer);
                if(dealer != null)
                {
                    dealer.AddExp(subUnit);
                }
            }

            // KillSubUnit has already removed these, so this leaves the list as it is.
            SubUnits = SubUnits.Except(deadSoldiers).ToList();

            if(Health <= 0)
            {
                if(dealer != null)
                {
                    dealer.CastOnKillAbilities(this);
                }
                Die(dealer);

            }   
            else
            {
                // Take Damage sound
                foreach (var soldier in SubUnits)
                {
                    if(AudioSource.isPlaying == false){
                        SoundManager.Instance.RandomSoundEffect(UnitStats.TakeDamageSounds, AudioSource);
                    }
                }  
            }       

        }

        /// <summary>
        /// Timed and permanent stat modifiers. CooldownStatusEffects expires the timed ones, and
        /// every change goes through AddMod or RemoveMod so BaseStats is recomputed.
        /// </summary>
        public List<UnitAbilityModifier> StatModifiers = new List<UnitAbilityModifier>();

        /// <summary>
        /// An entry already in the list is not added again, and BaseStats recomputes only when the
        /// list changed.
        /// </summary>
        public void AddMod(UnitAbilityModifier mod){
            if(!StatModifiers.Contains(mod)){
                StatModifiers.Add(mod);
                BaseStats.UpdateStats();
            }
        }

        public void RemoveMod(UnitAbilityModifier mod){
            if(StatModifiers.Remove(mod)){
                BaseStats.UpdateStats();
            }
        }

        /// <summary>
        /// All percentages apply to the original amount and are summed, then rounded up. The
        /// dealer's attack modifiers and amplification modifiers add to it, while this squad's
        /// defence and protection modifiers subtract, each matched by keywords or ANY. For example,
        /// the charge amplification of 100 adds the whole base, so 10 becomes 20. The inner loops
        /// break after the first matching keyword, so each modifier counts once.
        /// </summary>
        private float CalculateReducedDealerDamage(float amount, Flag dealer, DamageType damageType){

            double amountCopy = amount;


            foreach(var damageModifier in dealer.CurrentLevelData.AttackModifiers)
            {
                if(UnitStats.KeyWords.Contains(damageModifier.Keyword))
                {
                    var percentageCalculation = amount * (damageModifier.Percentage / 100);
                    amountCopy += percentageCalculation;
                }
            }

            foreach(var damageModifier in CurrentLevelData.DefenceModifiers)
            {
                if(dealer.UnitStats.KeyWords.Contains(damageModifier.Keyword))
                {
                    var percentageCalculation = (amount * (damageModifier.Percentage / 100)) * -1;
                    amountCopy += percentageCalculation;
                }
            }

            foreach(var mod in StatModifiers)
            {
                if(mod.ModType == ModifierType.DamageProtection)
                {
                    foreach(var keyword in UnitStats.KeyWords){
                        if(mod.AppliesToUnitWithKeyword == keyword || mod.AppliesToUnitWithKeyword == "ANY"){
                            if(dealer.UnitStats.KeyWords.Contains(mod.DamageDealerKeyword) || mod.DamageDealerKeyword == "ANY"){
                                var percentageCalculation = (amount * (mod.Percentage / 100)) * -1;
                                amountCopy += percentageCalculation;
                                break;
                            }
                        }
                    }
                }
            }

            foreach(var mod in dealer.StatModifiers)
            {
                if(mod.ModType == ModifierType.DamageAmplification)
                {
                    foreach(var keyword in dealer.UnitStats.KeyWords){
                        if(mod.DamageDealerKeyword == keyword || mod.DamageDealerKeyword == "ANY"){
                            if(UnitStats.KeyWords.Contains(mod.AppliesToUnitWithKeyword) || mod.AppliesToUnitWithKeyword == "ANY"){
                                var percentageCalculation = amount * (mod.Percentage / 100);
                                amountCopy += percentageCalculation;
                                break;
                            }
                        }
                    }
                }
            }

            amountCopy = Math.Ceiling(amountCopy);

            return (float)amountCopy;

        }

        /// <summary>
        /// Defence modifiers keyed by the damage type's id reduce the amount by their percentage of
        /// the original, then the result is rounded up.
        /// </summary>
        private float CalculateReducedPassiveDamage(float amount, DamageType damageType){

            double amountCopy = amount;
            foreach(var damageModifier in CurrentLevelData.DefenceModifiers)
            {
                if(damageModifier.Keyword == damageType.Id)
                {
                    var percentageCalculation = (amount * (damageModifier.Percentage / 100)) * -1;
                    amountCopy += percentageCalculation;
                }
            }

            amountCopy = Math.Ceiling(amountCopy);

            return (float)amountCopy;
        }

        /// <summary>
        /// Reacts only to the stop event for this squad: clears the object target, stops in place
        /// and drops the order.
        /// </summary>
        private void StopMove(Flag flag){
            
            if(flag != this){
                return;
            }
            
            ObjectTarget = null;
            Target = CachedTransform.position;
            if(DebugUnit){
                Debug.Log("stop move");
            }
            CurrentOrder = string.Empty;
            
        }

        public void Stop(){
            StopMove(this);
        }

        /// <summary>
        /// Undoes everything Start registered and completes any pending rotation job before
        /// disposing the persistent result array, because the job writes into it. The follow object
        /// is destroyed inside a try block.
        /// </summary>
        private void OnDestroy(){

            NewBattlefield.Instance.Flags.Remove(this);

            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback -= AddExternalAbility;
            ActionsManager.instance.Cards.OnRemoveAbilityFromUnitCallback -= RemoveExternalAbility;
            ActionsManager.instance.Time.OnSecondTickCallback -= CountTimeSinceAttacked;
            ActionsManager.instance.Time.OnGamePausedCallback -= PauseLogic;
            ActionsManager.instance.Cards.OnAddAbilityToUnitCallback -= AddAbilityFromCard;
            ActionsManager.instance.Ui.OnClickUnitStopCallback -= StopMove;
            ActionsManager.instance.Units.onUnitBurrowCallback -= CheckEnemyBurrowed;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= UpdateBuildingRange;
            ActionsManager.instance.Buildings.OnDestroyBuildingCallback -= UpdateBuildingRange;

            if(ActiveOrderFlag != null)
            {
                Destroy(ActiveOrderFlag);
            }
            if(cursorAbove){
                CursorManager.instance.ResetCursor();
            }
            if(_jobScheduled) 
            {
                _rotateJob.Complete();
                _jobScheduled = false;
            }
            _rotationResult.Dispose();

            try{
                Destroy(FollowTransform.gameObject);
            }
            catch(Exception){

            }
        }




        /// <summary>
        /// When the current enemy burrows, squads that can't burrow drop the target and stop where
        /// they are.
        /// </summary>
        private void CheckEnemyBurrowed(Flag flag){

            if(Enemy != null && flag == Enemy && !UnitStats.CanBurrow){
                ObjectTarget = null;
                Target = CachedTransform.position;
            }

        }

        /// <summary>
        /// Caravans show their info box. For enemy squads, while the player has active flags, the
        /// cursor shows a ranged or melee attack icon according to the squad in the unit panel, and
        /// cursorAbove records that.
        /// </summary>
        private void CursorOnMouseENTER(){

            if(UnitStats.IsCaravan){
                UI_ActionInfoBox.instance.ShowInfo("Unit_Caravan", "Unit_Caravan_Desc", "", "", "", null, "");
            }
            if(!OwnerPlayer.OwnerCivilisation.IsAi)
            {
                return;
            }


            if(CursorManager.instance == null)
            {
                return;
            }

            if(NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Count == 0)
            {
                return;
            }

            if(UI_UnitPanel.instance == null)
            {
                return;
            }

            var flag = UI_UnitPanel.instance.flag;
            if(flag.UnitStats.CombatType == CombatType.Missile)
            {
                CursorManager.instance.SetRangedAtackCursor();
            }
            else if(flag.UnitStats.CombatType == CombatType.Melee){
                CursorManager.instance.SetMeeleAtackCursor();
            }

            cursorAbove = true;
        }

        public void ShowMiniUnitFrame(){

            if(UI_MiniUnitPanel.instance == null)
            {
                return;
            }

            UI_MiniUnitPanel.instance.ShowPanel_Unit(this);
        }

        public void HideMiniUnitFrame(){
            if(UI_MiniUnitPanel.instance == null)
            {
                return;
            }

            UI_MiniUnitPanel.instance.HidePanel();
        }

        /// <summary>
        /// Hides the caravan info box and, for enemy squads, restores the default cursor.
        /// </summary>
        private void CursorOnMouseEXIT(){
            if(UnitStats.IsCaravan){
                UI_ActionInfoBox.instance.HidePanel();
            }
            if(!OwnerPlayer.OwnerCivilisation.IsAi)
            {
                return;
            }

            if(CursorManager.instance == null)
            {
                return;
            }

            CursorManager.instance.ResetCursor();
            cursorAbove = false;
        }

        /// <summary>
        /// Set while the attack cursor is shown, so OnDestroy can reset it if the flag disappears
        /// under the mouse.
        /// </summary>
        private bool cursorAbove;

        /// <summary>
        /// 200 units squared; enemies at or beyond this distance get a PriorityEnemy score of 0.
        /// </summary>
        private const float MaxDistanceSquared = 40000f;

        /// <summary>
        /// Gathers level-based defence and attack modifiers plus keywords. AllKeywords lists
        /// ability keywords, then unit keywords, and keeps duplicates.
        /// </summary>
        public FlagInfo GetFlagInfo()
        {
            var info = new FlagInfo();

            info.DefModifiers = UnitStats.GetDefMods(UnitObjectCopy.DefenceModGetter.All, CurrentLevel);
            info.AttackModifiers = UnitStats.GetAttackMods(UnitObjectCopy.DefenceModGetter.All, CurrentLevel);

            info.AllKeywords = new List<string>();
            info.AbilityKeywords = new List<string>();
            info.UnitKeywords = new List<string>();

            foreach(var ability in Abilities)
            {
                foreach(var keyword in ability.Ability.KeyWords)
                {
                    info.AbilityKeywords.Add(keyword);
                    info.AllKeywords.Add(keyword);
                }
            }
            
            foreach(var keyword in UnitStats.KeyWords)
            {
                info.UnitKeywords.Add(keyword);
                info.AllKeywords.Add(keyword);
            }

            return info;
        }
    }

}
