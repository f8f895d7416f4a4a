/*
 * Runs a scripted tutorial mission as a chain of stages driven by game events. Start resets the
 * deck, subscribes five ActionsManager handlers (removed again in OnDestroy) and schedules
 * DelayStart, which spawns the player's starting flags and the opening dialogue. The hero entering
 * the Gates trigger starts the first goblin raid. Each raid ends when a dying AI-owned flag leaves
 * its player with zero living flags, and that ending opens new building placements. Building both
 * cutters queues a second raid, a full flag storage on recruit sends an orc raid, and the first
 * farm queues the last attack. The public bool fields hold the shared stage state, and SpawnFlag
 * is the common helper that creates every flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.CardSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Troops;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SoltaVex.Citizens
{
    // Definition of missions: Tutorial
    public class TutorialScript : MonoBehaviour
    {
        // Starting battle players
        public BattlePlayer Player;
        /// <summary>
        /// Owner of every enemy flag spawned here; deaths of its flags drive stage completion in
        /// OnFlagDieCallback.
        /// </summary>
        public BattlePlayer Ai;

        // Starting troops
        public Transform GalahadStart;
        public Transform TroopOneStart;
        public Transform TroopTwoStart;
        /// <summary>
        /// DoFirstGoblinRaid and DoSecondGoblinRaid index entries 0 to 4 directly, so the list
        /// needs at least five transforms or those raids throw ArgumentOutOfRangeException; the
        /// other raids pick random entries.
        /// </summary>
        public List<Transform> GoblinSpawns = new List<Transform>();

        // Game objects
        public bool GateVisited;
        /// <summary>
        /// Placement objects are switched on with SetActive(true) as stages finish, and several
        /// also serve as camera targets.
        /// </summary>
        public GameObject WoodPlacement;
        public GameObject StonePlacement;
        public GameObject BarracksPlacement;
        public GameObject FarmPlacement;
        public GameObject FarmTwoPlacement;
        public GameObject TowerPlacement;
        public GameObject TowerTwoPlacement;

        /// <summary>
        /// Stage flags form a one-way progression: nothing in this class sets them back to false,
        /// and each paired Finished flag stops its completion block from running twice.
        /// </summary>
        public bool HasWoodcutter;
        public bool HasStonecutter;
        public bool FirstGoblinRaid;
        public bool SecondGoblinRaid;
        /// <summary>
        /// Set when the 20-second invoke is scheduled, apart from SecondGoblinRaid, which turns
        /// true only once DoSecondGoblinRaid has spawned its enemies.
        /// </summary>
        public bool SecondGoblinRaidQueued;
        public bool GoblinRaidFinished;
        public bool SecondGoblinRaidFinished;
        public bool OrcRaid;
        public bool OrcRaidFinished;
        public bool HasFarm;
        
        public bool LastRaid;
        public bool LastRaidFinished;
        
        /// <summary>
        /// Zeroes the wood balance and schedules DelayStart by method name through Invoke, so
        /// renaming that method without updating the string stops it being called; the five
        /// handlers subscribed here are removed in OnDestroy.
        /// </summary>
        private void Start()
        {
            // Starting resources
            ResourcesManager.instance.SetResource("Wood_res_name", 0);

            // Delayed start
            Invoke("DelayStart", 4f);
            
            // Callbacks
            ActionsManager.instance.Game.OnEventTriggerEnteredCallback += OnEventTriggerEnteredCallback;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback += OnBuiltBuildingCallback;
            ActionsManager.instance.Cards.OnCardUseCallback += OnCardUseCallback;
            ActionsManager.instance.Combat.OnFlagDieCallback += OnFlagDieCallback;
            ActionsManager.instance.Units.OnUnitRecruitedCallback += OnUnitRecruitedCallback;

            // Clear cards
            CardsManager.instance.ClearActiveCards();
            // A fresh Deck replaces the active one after ClearActiveCards, so the mission deck
            // starts with only the hero and the two cutter cards added below.
            CardsManager.instance.ActiveDeck = new Deck();

            // Add hero
            UnitObject hero = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Tank_Hero");
            // FirstOrDefault returns null when no unit has this ID, and that null is what gets
            // stored as the hero.
            CardsManager.instance.ActiveDeck.Hero = hero;

            // Add cards
            CardsManager.instance.ActiveDeck.AddCard("LumberjackT1_card");
            // The cutter cards are the only starting cards; OnCardUseCallback moves the camera to
            // their placements when they are played.
            CardsManager.instance.ActiveDeck.AddCard("StonecutterT1_card");
            
            // Disable auto card add
            CardsManager.instance.AutoTechCards = false;
            CardsManager.instance.AutoStartingCards = false;
        }

        /// <summary>
        /// Runs after every recruit; while flag storage is full and OrcRaid is still false, it
        /// grants the farm card, issues three dialogue lines and schedules DoOrcRaid three seconds
        /// later by name.
        /// </summary>
        private void OnUnitRecruitedCallback(Flag flag)
        {
            // Add farm card when flag storage is full
            if (ResourcesManager.instance.IsStorageFull(ResourceStorage.Flags, "Flag_res_name") && !OrcRaid)
            {
                CardsManager.instance.ActiveDeck.AddCard("FarmT1_card");
                DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_orc", true, true, 0f, "dia_galahad_orc");
                DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_orc", false, true, 0f, "dia_captain_orc");
                DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_orc_01", true, true, 0f, "dia_galahad_orc_01");
                Invoke("DoOrcRaid", 3f);
            }
        }

        /// <summary>
        /// Every flag death passes through here, and each of the four blocks checks that its stage
        /// has started and not finished, then waits for a dying AI-owned flag whose player reports
        /// zero living flags. Example: the first raid spawns five scout flags; deaths that leave AI
        /// flags alive fall through, the block runs once the count reads 0, and GoblinRaidFinished
        /// then blocks any repeat.
        /// </summary>
        private void OnFlagDieCallback(Flag dyingflag, Flag killer)
        {
            // First goblin raid
            if (FirstGoblinRaid && !GoblinRaidFinished)
            {
                if (dyingflag.OwnerPlayer.OwnerCivilisation.IsAi && dyingflag.OwnerPlayer.LivingFlags == 0)
                {
                    GoblinRaidFinished = true;
                    ShowWoodAndStone();
                    // Reverses DoFirstGoblinRaid: the DEFEND modifier it gave building-owned
                    // player flags is looked up by Id and removed.
                    foreach (var flag in Player.OwnedFlags)
                    {
                        if (flag.OwnerBuilding != null)
                        {
                            var mod = flag.StatModifiers.FirstOrDefault(n => n.Id == "DEFEND");
                            flag.RemoveMod(mod);
                        }
                    }
                }
            }
            
            // Second goblin raid
            if (SecondGoblinRaid && !SecondGoblinRaidFinished)
            {
                if (dyingflag.OwnerPlayer.OwnerCivilisation.IsAi && dyingflag.OwnerPlayer.LivingFlags == 0)
                {
                    SecondGoblinRaidFinished = true;
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_barracks_01", true, true, 0f, "dia_galahad_barracks_01");
                    DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "die_captain_barracks_01",
                        false, true, 0f, "die_captain_barracks_01");
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_barracks_02", true, true, 0f, "dia_galahad_barracks_02");
                    // Enabling the barracks and both tower placements opens the next building
                    // step, and the camera moves to the barracks spot.
                    BarracksPlacement.SetActive(true);
                    TowerPlacement.SetActive(true);
                    TowerTwoPlacement.SetActive(true);
                    CameraController.instance.Goto(BarracksPlacement.transform.position);
                }
            }
            
            // Orc raid
            if (OrcRaid && !OrcRaidFinished)
            {
                if (dyingflag.OwnerPlayer.OwnerCivilisation.IsAi && dyingflag.OwnerPlayer.LivingFlags == 0)
                {
                    OrcRaidFinished = true;
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_farm_01", true, true, 0f, "dia_galahad_farm_01");
                    DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_farm_01", false, true, 0f, "dia_captain_farm_01");
                    // The farm placements open here; the first FarmT1 built afterwards schedules
                    // the last attack in OnBuiltBuildingCallback.
                    FarmPlacement.SetActive(true);
                    FarmTwoPlacement.SetActive(true);
                    CameraController.instance.Goto(FarmPlacement.transform.position);
                }
            }

            // Last raid
            if (LastRaid && !LastRaidFinished)
            {
                if (dyingflag.OwnerPlayer.OwnerCivilisation.IsAi && dyingflag.OwnerPlayer.LivingFlags == 0)
                {
                    // The final stage only logs; nothing further is scheduled after the last raid.
                    LastRaidFinished = true;
                    Debug.Log("Last raid finished");
                }
            }
        }

        /// <summary>
        /// Only the two cutter cards move the camera; every other card ID is ignored here.
        /// </summary>
        private void OnCardUseCallback(Card card)
        {
            if (card.ID == "LumberjackT1_card")
            {
                CameraController.instance.Goto(WoodPlacement.transform.position);
            }
            else if (card.ID == "StonecutterT1_card")
            {
                CameraController.instance.Goto(StonePlacement.transform.position);
            }
        }

        /// <summary>
        /// Removes exactly the five handlers Start added; if ActionsManager outlives this object,
        /// its events would otherwise keep delegates to this component and keep calling its
        /// handlers after destruction.
        /// </summary>
        private void OnDestroy()
        {
            ActionsManager.instance.Game.OnEventTriggerEnteredCallback -= OnEventTriggerEnteredCallback;
            ActionsManager.instance.Buildings.OnBuiltBuildingCallback -= OnBuiltBuildingCallback;
            ActionsManager.instance.Cards.OnCardUseCallback -= OnCardUseCallback;
            ActionsManager.instance.Combat.OnFlagDieCallback -= OnFlagDieCallback;
            ActionsManager.instance.Units.OnUnitRecruitedCallback -= OnUnitRecruitedCallback;
        }

        /// <summary>
        /// Called for each completed building. The cutter flags can be set in either order: with
        /// LumberjackT1 built first only HasWoodcutter is true, and when StonecutterT1 follows both
        /// are true, so the second raid is queued for 20 seconds; later buildings skip that step
        /// because SecondGoblinRaidQueued is set.
        /// </summary>
        private void OnBuiltBuildingCallback(Buildings.Building building)
        {
            {
                if (building.ID == "StonecutterT1")
                {
                    HasStonecutter = true;
                }

                if (building.ID == "LumberjackT1")
                {
                    HasWoodcutter = true;
                }

                // The first building that completes both cutters queues the second raid, once.
                if (HasWoodcutter && HasStonecutter && !SecondGoblinRaidQueued)
                {
                    SecondGoblinRaidQueued = true;
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_stakes_01", true, true, 0f, "dia_galahad_stakes_01");
                    DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_stakes_01",
                        false, true, 0f, "dia_captain_stakes_01");
                    Invoke("DoSecondGoblinRaid", 20f);
                }
                // HasFarm makes only the first FarmT1 count; it switches the weather to a
                // thunderstorm and schedules DoLastAttack 30 seconds later by name.
                if (building.ID == "FarmT1" && !HasFarm)
                {
                    HasFarm = true;
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_farm_02", true, true, 0f, "dia_galahad_farm_02");
                    DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "die_captain_farm_02", false, true, 0f, "die_captain_farm_02");
                    DialogManager.instance.ShowDialogue("Tank_Hero", "", "die_galahad_farm_03", true, true, 0f, "die_galahad_farm_03");
                    WeatherController.Instance.SetWeather("weather_name_thunderStorm");
                    Invoke("DoLastAttack", 30f);
                }
            }
        }

        /// <summary>
        /// Adds the three military building cards and spawns seven AI flags: five scout flags of 10
        /// units on spawn points 0 to 4, and two archer flags of 5 units on random points.
        /// </summary>
        private void DoSecondGoblinRaid()
        {
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_secondraid_01", true, true, 0f, "dia_galahad_secondraid_01");
            CardsManager.instance.ActiveDeck.AddCard("SwordsmenBarracksT1_card");
            CardsManager.instance.ActiveDeck.AddCard("ArcheryRangeT1_card");
            CardsManager.instance.ActiveDeck.AddCard("ArrowTowerT1_card");

            for (var spawnCount = 0; spawnCount < 5; spawnCount++)
            {
                UnitObject goblin = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Goblin_Scout_enemy");
                Flag enemyFlag = SpawnFlag(goblin, GoblinSpawns[spawnCount].position, Ai, false, false);
                enemyFlag.SetupUnits(goblin, 10);
            }
            
            for (var spawnCount = 0; spawnCount < 2; spawnCount++)
            {
                UnitObject archer = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Goblin_Archer_enemy");
                Flag enemyFlag = SpawnFlag(archer, GoblinSpawns.GetRandomElement().transform.position, Ai, false, false);
                enemyFlag.SetupUnits(archer, 5);
            }
            
            // Set after the spawns, so the completion check in OnFlagDieCallback starts with all
            // seven flags alive.
            SecondGoblinRaid = true;
        }

        /// <summary>
        /// Starts the first raid after the gates dialogue. Building-owned player flags get a
        /// permanent 100 percent DamageProtection modifier with Id DEFEND, which OnFlagDieCallback
        /// later removes by that Id, and then five scout flags of 8 units spawn on spawn points 0
        /// to 4.
        /// </summary>
        private void DoFirstGoblinRaid()
        {
            // Strengthen
            foreach (var flag in Player.OwnedFlags)
            {
                if (flag.OwnerBuilding != null)
                {
                    flag.AddMod(new UnitAbilityModifier
                    {
                        AppliesToUnitWithKeyword = "ANY",
                        DamageDealerKeyword = "ANY",
                        Description = "",
                        ModType = ModifierType.DamageProtection,
                        Duration = 1,
                        Id = "DEFEND",
                        IsPermanent = true,
                        Percentage = 100,
                    });
                }
            }
            
            for (var spawnCount = 0; spawnCount < 5; spawnCount++)
            {
                UnitObject goblin = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Goblin_Scout_enemy");
                Flag enemyFlag = SpawnFlag(goblin, GoblinSpawns[spawnCount].position, Ai, false, false);
                enemyFlag.SetupUnits(goblin, 8);
            }
            // Set after the spawns, so the completion test in OnFlagDieCallback begins with all
            // five scout flags alive.
            FirstGoblinRaid = true;

        }

        /// <summary>
        /// OrcRaid is set before anything spawns, which stops OnUnitRecruitedCallback from queuing
        /// another orc raid; three orc flags of 3 units each then spawn at random points.
        /// </summary>
        private void DoOrcRaid()
        {
            OrcRaid = true;
            for (int spawnCount = 0; spawnCount < 3; spawnCount++)
            {
                UnitObject orc = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Orc_Warrior_enemy");
                Flag enemyFlag = SpawnFlag(orc, GoblinSpawns.GetRandomElement().transform.position, Ai, false, false);
                enemyFlag.SetupUnits(orc, 3);
            }
        }

        /// <summary>
        /// Final wave of six AI flags: three orc flags of 3 units, two goblin warrior flags of 4
        /// units and one troll flag of 3 units, all of which LastRaidFinished in OnFlagDieCallback
        /// waits on.
        /// </summary>
        private void DoLastAttack()
        {
            LastRaid = true;
            
            for (int spawnCount = 0; spawnCount < 3; spawnCount++)
            {
                UnitObject orc = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Orc_Warrior_enemy");
                Flag enemyFlag = SpawnFlag(orc, GoblinSpawns.GetRandomElement().transform.position, Ai, false, false);
                enemyFlag.SetupUnits(orc, 3);
            }
            
            for (int spawnCount = 0; spawnCount < 2; spawnCount++)
            {
                UnitObject goblin = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Goblin_Warrior_enemy");
                Flag enemyFlag = SpawnFlag(goblin, GoblinSpawns.GetRandomElement().transform.position, Ai, false, false);
                enemyFlag.SetupUnits(goblin, 4);
            }
            
            UnitObject rock = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Rock_Troll_enemy");
            Flag troll = SpawnFlag(rock, GoblinSpawns.GetRandomElement().transform.position, Ai, false, false);
            troll.SetupUnits(rock, 3);
            // The troll flag takes this damage as soon as it is set up, with no dealing flag and
            // the StandardEnemy damage type from DataManager.
            troll.TakeDamage(17000f, null, DataManager.Instance.GetDamageType("StandardEnemy"));

            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "die_captain_lastattack_01", false, true, 0f, "die_captain_lastattack_01");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "die_galahad_lastattack_01", true, true, 0f, "die_galahad_lastattack_01");

            // Building-owned player flags lose their DEFEND protection for this last fight, in the
            // same way as at the end of the first raid.
            foreach (var flag in Player.OwnedFlags)
            {
                if (flag.OwnerBuilding != null)
                {
                    var mod = flag.StatModifiers.FirstOrDefault(n => n.Id == "DEFEND");
                    flag.RemoveMod(mod);
                }
            }
        }

        /// <summary>
        /// Reward for ending the first raid: 2500 wood added to the balance that Start set to 0,
        /// both cutter placements shown, then eight alternating captain and hero lines.
        /// </summary>
        private void ShowWoodAndStone()
        {
            ResourcesManager.instance.AddResource("Wood_res_name", 2500);
            StonePlacement.SetActive(true);
            WoodPlacement.SetActive(true);
            
            // Show more dialogue:
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_goboraid_over_01", false, true, 0f, "dia_captain_goboraid_over_01");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_goboraid_over_01", true, true, 0f, "dia_galahad_goboraid_over_01");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_goboraid_over_02", false, true, 0f, "dia_captain_goboraid_over_02");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_goboraid_over_02", true, true, 0f, "dia_galahad_goboraid_over_02");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_goboraid_over_03", false, true, 0f, "dia_captain_goboraid_over_03");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_goboraid_over_03", true, true, 0f, "dia_galahad_goboraid_over_03");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_goboraid_over_04", false, true, 0f, "dia_captain_goboraid_over_04");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_goboraid_over_04", true, true, 0f, "dia_galahad_goboraid_over_04");
        }

        /// <summary>
        /// Only the hero flag entering the Gates trigger counts, and GateVisited limits it to once;
        /// it clears the weather, issues two lines and starts the first raid directly.
        /// </summary>
        private void OnEventTriggerEnteredCallback(Flag flag, string id)
        {
            // First big dialogue
            if (id == "Gates" && flag.Id == "Tank_Hero" && !GateVisited)
            {
                WeatherController.Instance.SetWeather("weather_name_clear");
                GateVisited = true;
                Debug.Log("Hero at the gates!");
                DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_gobraid_01", false, true, 0f, "dia_captain_gobraid_01");
                DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_gobraid_02", true, true, 0f, "dia_galahad_gobraid_02");
                DoFirstGoblinRaid();
            }
        }

        /// <summary>
        /// Runs four seconds after Start. It hides the barracks placement until the second raid
        /// ends, then spawns the hero flag with 10 units and the swordsmen and archer flags with 3
        /// units each at their start transforms.
        /// </summary>
        private void DelayStart()
        {
            BarracksPlacement.SetActive(false);
            // Starting units
            UnitObject hero = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Tank_Hero");
            Flag playerHeroFlag = SpawnFlag(hero, GalahadStart.position, Player, false, false);
            playerHeroFlag.SetupUnits(hero, 10);

            UnitObject troopOne = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Swordsmen");
            Flag troopOneFlag = SpawnFlag(troopOne, TroopOneStart.position, Player, false, false);
            troopOneFlag.SetupUnits(troopOne, 3);
            
            UnitObject troopTwo = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == "Archers");
            Flag troopTwoFlag = SpawnFlag(troopTwo, TroopTwoStart.position, Player, false, false);
            troopTwoFlag.SetupUnits(troopTwo, 3);

            // Player flags without an OwnerBuilding get a permanent 65 percent DamageProtection
            // modifier with Id DEFEND.
            foreach (var flag in Player.OwnedFlags)
            {
                if (flag.OwnerBuilding == null)
                {
                    flag.AddMod(new UnitAbilityModifier
                    {
                        AppliesToUnitWithKeyword = "ANY",
                        DamageDealerKeyword = "ANY",
                        Description = "",
                        ModType = ModifierType.DamageProtection,
                        Duration = 1,
                        Id = "DEFEND",
                        IsPermanent = true,
                        Percentage = 65,
                    });
                }
            }
                
            // The opening dialogue waits a further 0.1 seconds and is again invoked by method
            // name.
            Invoke("StartInitialDialogue", 0.1f);
        }

        /// <summary>
        /// Seven alternating hero and captain lines, issued in call order.
        /// </summary>
        private void StartInitialDialogue()
        {
            // Start of game dialogue
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_01", true, true, 0f, "dia_galahad_01");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_01", false, true, 0f, "dia_captain_01");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_02", true, true, 0f, "dia_galahad_02");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_02", false, true, 0f, "dia_captain_02");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_03", true, true, 0f, "dia_galahad_03");
            DialogManager.instance.ShowDialogue("Swordsmen", "dia_captain_name", "dia_captain_03", false, true, 0f, "dia_captain_03");
            DialogManager.instance.ShowDialogue("Tank_Hero", "", "dia_galahad_04", true, true, 0f, "dia_galahad_04");
        }

        /// <summary>
        /// Shared spawn path for every flag in this mission. The battlefield's deploy callback
        /// fires first, even when player tests false and the method returns null. The prefab is
        /// chosen by override: the battlefield default, replaced by the civilisation's prefab if
        /// one is set, and replaced again by the unit's own prefab if one is set.
        /// </summary>
        public Flag SpawnFlag(UnitObject unit, Vector3 position, BattlePlayer player, bool takeCosts = false, bool takeFlag = true)
        {
            if (NewBattlefield.Instance.OnUnitDeployedCallback != null)
            {
                NewBattlefield.Instance.OnUnitDeployedCallback();
            }
            GameObject toInstantiate = NewBattlefield.Instance.FlagPrefab;
            if (!player)
            {
                return null;
            }
            if (player.OwnerCivilisation.FlagPrefab != null)
            {
                toInstantiate = player.OwnerCivilisation.FlagPrefab;
            }
            if (unit.FlagPrefab)
            {
                toInstantiate = unit.FlagPrefab;
            }
            // The chosen prefab must carry a Flag component; this tutorial object is recorded as
            // the flag's SpawnPoint.
            Flag flag = Object.Instantiate(toInstantiate, position, Quaternion.identity).GetComponent<Flag>();
            flag.Initialise(unit, player, takeFlag);
            flag.SpawnPoint = gameObject;
            // Every call in this class passes takeCosts false, so no resources are taken for
            // scripted spawns.
            if (takeCosts)
            {
                flag.UnitStats.TakeResources();
            }
            // Each modifier the player applies to new flags is copied into a fresh
            // UnitAbilityModifier, so the flag gets its own instance; only the eight assigned
            // fields carry over, and fields such as Description are not copied.
            foreach (UnitAbilityModifier unitAbilityModifier in player.AbilityModifiersOnNewFlags)
            {
                UnitAbilityModifier modCopy = new UnitAbilityModifier();
                modCopy.Duration = unitAbilityModifier.Duration;
                modCopy.Id = unitAbilityModifier.Id;
                modCopy.Percentage = unitAbilityModifier.Percentage;
                modCopy.SpecialInformation = unitAbilityModifier.SpecialInformation;
                modCopy.IsPermanent = unitAbilityModifier.IsPermanent;
                modCopy.ModType = unitAbilityModifier.ModType;
                modCopy.DamageDealerKeyword = unitAbilityModifier.DamageDealerKeyword;
                modCopy.AppliesToUnitWithKeyword = unitAbilityModifier.AppliesToUnitWithKeyword;
                flag.AddMod(modCopy);
            }
            return flag;
        }
    }
}
