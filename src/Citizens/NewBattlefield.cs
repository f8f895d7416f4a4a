/*
 * Runs a battle scene as a singleton. It keeps the lists of flags, missiles and players, spawns
 * flags, gives waiting Twitch viewer names to new units, and moves missiles with a Unity job. Each
 * Update copies missile state into a persistent native array and schedules a parallel job;
 * LateUpdate completes that job and writes the results back. The native arrays are resized
 * whenever the list counts change and disposed in OnDestroy, which also removes the ActionsManager
 * handlers added in Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Levels;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using SoltaVex.Citizens.Troops;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// A Twitch viewer waiting to name the next eligible unit that appears for Player; see
    /// UnitUiInit.
    /// </summary>
    [System.Serializable]
    public class AwaitingTwitchUser
    {
        public BattlePlayer Player;
        public int Id;
        public String Username;
    }
    public class NewBattlefield : MonoBehaviour
    {
        public BattleState State;
        public List<Missile> Missiles = new List<Missile>();
        public List<Flag> Flags = new List<Flag>();
        public List<AwaitingTwitchUser> WaitingTwitchViewers = new List<AwaitingTwitchUser>();
        public List<Flag> NamedFlags = new List<Flag>();
        public GameObject FlagPrefab;
        public OrderFlag ActiveOrderFlagPrefab;
        public delegate void OnBattleStart();
        public delegate void OnUnitDeployed();
        /// <summary>
        /// Set in OnEnable, so the most recently enabled battlefield is the one other classes
        /// reach.
        /// </summary>
        public static NewBattlefield Instance;
        public bool InBattle;
        public bool CanRetreat;
        public Army Attacker;
        public Army Defender;
        public List<BattlePlayer> Players = new List<BattlePlayer>();
        public List<BattlefieldFeature> BattlefieldFeatures= new List<BattlefieldFeature>();
        public OnBattleStart OnBattleStartCallback;
        public OnUnitDeployed OnUnitDeployedCallback;
        public List<Troop> DefenderTroops;
        public List<Troop> AttackerTroops;

        public CombatCameraData cameraData;
        
        
        /// <summary>
        /// Matches Missiles by index; ResizeMissileDataArray keeps its length equal to
        /// Missiles.Count.
        /// </summary>
        private NativeArray<MissileData> missileDataArray;
        private JobHandle missileJobHandle;
        /// <summary>
        /// The count the array was last sized for; a change triggers a resize before the next job.
        /// </summary>
        private int lastMissileCount;

        /// <summary>
        /// Matches Flags by index, one rotate record per flag.
        /// </summary>
        private NativeArray<FlagRotateData> flagRotateDataArray;
        private JobHandle flagRotateJobHandle;
        private int lastFlagCount;



        /// <summary>
        /// DebugStartBattle puts the battle straight into Combat. Both native arrays use
        /// Allocator.Persistent, so they live until OnDestroy disposes them.
        /// </summary>
        private void Start()
        {
            
            NamedFlags = new List<Flag>();
            ActionsManager.instance.Units.onFlagGivenNameCallback += AddNamedFlag;
            ActionsManager.instance.Combat.OnFlagDieCallback += FlagDied;
            ActionsManager.instance.Ui.OnUnitUiStartedCallback += UnitUiInit;
            DebugStartBattle();

            missileDataArray = new NativeArray<MissileData>(Missiles.Count, Allocator.Persistent);
            lastMissileCount = Missiles.Count;
            
            flagRotateDataArray = new NativeArray<FlagRotateData>(Flags.Count, Allocator.Persistent);
            lastFlagCount = Flags.Count;
        }

        private void Update()
        {
            // While paused no new missile job is scheduled; LateUpdate still completes the last
            // handle.
            if (GameStateManager.Instance.Paused)
            {
                return;
            }

            ScheduleMissileJob();
        }

        /// <summary>
        /// Fills one FlagRotateData per flag and schedules BatchFlagRotateJob over them, 64 indices
        /// per batch. A flag keeps its current rotation when it is dead, a building or caravan,
        /// moving to a position or garrison, garrisoned, has no last attacked enemy or AIPath, or
        /// has a custom target other than the one it last attacked.
        /// </summary>
        private void ScheduleFlagRotateJob()
        {
            if (Flags.Count == 0)
            {
                return;
            }
            if (Flags.Count != lastFlagCount)
            {
                ResizeFlagDataArray();
                lastFlagCount = Flags.Count;
            }
            
            for (int i = 0; i < Flags.Count; i++)
            {
                if (Flags[i] == null)
                {
                    continue;
                }
                
                if (!Flags[i].IsAlive || Flags[i].UnitStats.IsBuilding 
                    || Flags[i].UnitStats.IsCaravan ||  Flags[i].CurrentOrder == "MoveToPosition" || Flags[i].CurrentOrder == "GoToGarrison"
                    || Flags[i].LastAttacked == null || Flags[i].AIPath == null    || Flags[i].Garrison!= null
                    || (Flags[i].CustomAttackTarget != null && Flags[i].LastAttacked != Flags[i].CustomAttackTarget))
                {
                    flagRotateDataArray[i] = new FlagRotateData()
                    {
                        Rotate = false,
                        _currentRotation = Flags[i].CachedTransform.rotation
                    };
                    continue;
                }
                
                flagRotateDataArray[i] = new FlagRotateData()
                {
                    Rotate = true,
                    _lastAttackedEnemyPosition = Flags[i].LastAttacked.CachedTransform.position,
                    _position = Flags[i].CachedTransform.position,
                    _forwardDirection = Flags[i].CachedTransform.forward,
                    _currentRotation = Flags[i].CachedTransform.rotation
                };
            }

            var flagRotateJob = new BatchFlagRotateJob()
            {
                Flags = flagRotateDataArray,
                TimeStep = Time.deltaTime,
            };
            
            

            flagRotateJobHandle = flagRotateJob.Schedule(flagRotateDataArray.Length, 64);
            
            
        }
        
        private void ScheduleMissileJob()
        {
            // Missiles marked to die are reset before the copy below, so their records reflect the
            // reset state.
            foreach (var missile in Missiles)
            {
                if (missile.MarkToDie)
                {
                    missile.Reset();
                }
            }
            
            if (Missiles.Count != lastMissileCount)
            {
                ResizeMissileDataArray();
                lastMissileCount = Missiles.Count;
            }
            
            for (int i = 0; i < Missiles.Count; i++)
            {
                // Inactive missiles get a record with hasTarget false, and LateUpdate does not
                // copy their results back.
                if (!Missiles[i].IsActive)
                {
                    missileDataArray[i] = new MissileData { hasTarget = false };
                    continue;
                }
                
                // positionToFireAt fills both targetPosition and positionToFireAt in the job
                // record.
                missileDataArray[i] = new MissileData
                {
                    progress = Missiles[i]._progress,
                    stepScale = Missiles[i]._stepScale,
                    reachTargetPositionOnTargetDeath = Missiles[i].ReachTargetPositionOnTargetDeath,
                    hasTarget = true,
                    fireAtPositionMode = Missiles[i].fireAtPositionMode,
                    modArcHeight = Missiles[i].modArcHeight,
                    startPosition = Missiles[i]._startPosition,
                    targetPosition = Missiles[i].positionToFireAt,
                    positionToFireAt = Missiles[i].positionToFireAt,
                };
            }

            var missileJob = new BatchMissileMovementJob()
            {
                Missiles = missileDataArray,
                TimeStep = Time.deltaTime,
            };


            // Parallel schedule over every index, 64 indices per batch; the handle is completed in
            // LateUpdate.
            missileJobHandle = missileJob.Schedule(missileDataArray.Length, 64);
            
            
        }

        private void LateUpdate()
        {
            // The job must finish before the main thread reads missileDataArray; Unity's safety
            // checks reject reading an array that a running job still writes.
            missileJobHandle.Complete();

            for (int i = 0; i < missileDataArray.Length; i++)
            {
                if (Missiles[i].IsActive)
                {
                    Missiles[i].UpdateFromJob(missileDataArray[i]);
                }
                
            }
        }

        /// <summary>
        /// The deployed callback fires before the null-player check, so it runs even when null is
        /// returned. The prefab is the battlefield default, replaced by the civilisation's prefab,
        /// which is replaced in turn by the unit's own prefab.
        /// </summary>
        public Flag SpawnFlagGeneric(UnitObject unit, Vector3 position, BattlePlayer player, bool takeCosts = false, bool takeFlag = true)
        {
            if (OnUnitDeployedCallback != null)
            {
                OnUnitDeployedCallback();
            }
            
            var prefabToUse = FlagPrefab; 

            if (player == null)
            {
                return null;
            }
            
            if (player.OwnerCivilisation.FlagPrefab != null)
            {
                prefabToUse = player.OwnerCivilisation.FlagPrefab;
            }
            
            if (unit.FlagPrefab)
            {
                prefabToUse = unit.FlagPrefab;
            }
            
            
            
            var flagGo = Instantiate(prefabToUse, position, Quaternion.identity);

            var flag = flagGo.GetComponent<Flag>();
            
            flag.Initialise(unit, player, takeFlag);
            flag.SpawnPoint = gameObject;

            if (takeCosts)
            {
                // Resources are charged only when takeCosts is true, so the default spawn is free.
                flag.UnitStats.TakeResources();
            }

            // Each of the player's new-flag modifiers is copied field by field into a new
            // UnitAbilityModifier, so the flag gets its own instance rather than the player's list
            // entry.
            foreach (var mod in player.AbilityModifiersOnNewFlags)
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
        
        private void ResizeMissileDataArray()
        {
            // The running job is completed first, because Unity's job system rejects disposing an
            // array that a scheduled job still holds.
            missileJobHandle.Complete();

            if (missileDataArray.IsCreated)
                missileDataArray.Dispose();

            missileDataArray = new NativeArray<MissileData>(Missiles.Count, Allocator.Persistent);
        }

        private void ResizeFlagDataArray()
        {
            flagRotateJobHandle.Complete();

            if (flagRotateDataArray.IsCreated)
                flagRotateDataArray.Dispose();

            flagRotateDataArray = new NativeArray<FlagRotateData>(Flags.Count, Allocator.Persistent);
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Ui.OnUnitUiStartedCallback -= UnitUiInit;
            ActionsManager.instance.Units.onFlagGivenNameCallback -= AddNamedFlag;
            ActionsManager.instance.Combat.OnFlagDieCallback -= FlagDied;
            
            if (missileDataArray.IsCreated)
                missileDataArray.Dispose();

            flagRotateJobHandle.Complete();
            if (flagRotateDataArray.IsCreated)
                flagRotateDataArray.Dispose();
        }

        private void UnitUiInit(UnitUI ui)
        {
            if (ui.flag == null)
            {
                return;
            }
            var player = ui.flag.OwnerPlayer;

            // Uses the first waiting viewer for the flag's owner, in list order.
            var waitingForName = WaitingTwitchViewers.FirstOrDefault(n => n.Player == player);

            if (waitingForName == null)
            {
                return;
            }
            
            //Don't give names to buildings.
            if (ui.flag.UnitStats.IsBuilding)
            {
                return;
            }
            
            // The entry is removed only after the building check, so a building leaves the viewer
            // waiting for the next non-building unit, and each viewer names one flag.
            WaitingTwitchViewers.Remove(waitingForName);
            ui.flag.GiveName(waitingForName.Username, waitingForName.Id);
        }
        
        private void FlagDied(Flag dyingflag,Flag killer)
        {
            NamedFlags.Remove(dyingflag);

            // Also drops entries whose flag objects were destroyed, since destroyed Unity objects
            // compare equal to null.
            NamedFlags.RemoveAll(n => n == null);
        }
        
        private void OnEnable()
        {
            Instance = this;
        }

        public void AddNamedFlag(Flag flag)
        {
            NamedFlags.Add(flag);
        }
        
        public void DebugStartBattle()
        {
            StartBattle();
        }

        public void StartBattle()
        {
            State = BattleState.Combat;
            OnBattleStartCallback?.Invoke();
        }

        public BattlePlayer GetPlayerBattlePlayer()
        {
            // Returns the first player whose civilisation is the human player, or null if there is
            // none; GetAiBattlePlayer works the same way with IsAi.
            return Players.FirstOrDefault(n => n.OwnerCivilisation.IsPlayer);
        }

        public BattlePlayer GetAiBattlePlayer()
        {
            return Players.FirstOrDefault(n => n.OwnerCivilisation.IsAi);
        }
    }
}
