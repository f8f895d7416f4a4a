/*
 * Defines a level as a ScriptableObject asset, together with the serializable settings classes it
 * references. A Level holds its identity, the available buildings and their requirements, a
 * prerequisite level, and starting resources. It also holds per-difficulty turn and resource
 * settings, scripted crises, camera limits and a light override. Unlock and finish checks ask
 * SaveGameManager by level ID and difficulty. CameraData and CombatCameraData write their bounds
 * and zoom into the CameraController found above the main camera, and LevelDifficulty copies the
 * resources it is built from.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.SaveSystem;
using UnityEngine;

namespace SoltaVex.Citizens.Levels
{
    [CreateAssetMenu(fileName = "Level_", menuName = "SoltaVex/New Level", order = 1)]
    public class Level : ScriptableObject
    {
        [Header("Basic Info")]
        public String LevelID;
        public string LevelName;
        public bool FreeBuildMode;
        public bool CustomLevel;

        public string LevelSubHeading = "";


        [Header("Level SetUp")]
        [SerializeField]
        public string level;

        [SerializeField]
        public List<AvailableBuilding> availableBuildings;

        [Serializable]
        public class AvailableBuilding
        {
            public Building Building;
            public RequirementsInLevel Requirements;
        }

        [SerializeField]
        public string requiredFinishedLevel;
        [SerializeField]
        public Level nextLevel;

        [Header("Difficulty Levels")]
        [SerializeField]
        public List<PlayerResource> startingResources;

        [SerializeField]
        private LevelDifficulty easyLevel;
        [SerializeField]
        private LevelDifficulty hardLevel;
        [SerializeField]
        private LevelDifficulty hardCoreLevel;

        [SerializeField]
        public List<ScriptedCrisis> possibleCrisis;

        [Header("Settings")]
        [SerializeField]
        public CameraData cameraData;

        [SerializeField]
        public LightSettings LightSettings;


        public bool AnimateOnLoad = true;

        [ContextMenu("CopyVariables")]
        public void CopyVariables()
        {

        }

        /// <summary>
        /// Maps a Difficulty to its serialized settings. Any value other than the three enum
        /// members falls back to the easy settings.
        /// </summary>
        public LevelDifficulty GetLevelDifficulty(Difficulty difficulty)
        {
            switch (difficulty)
            {
                case Difficulty.EASY:
                    return easyLevel;
                case Difficulty.HARD:
                    return hardLevel;
                case Difficulty.HARDCORE:
                    return hardCoreLevel;
                default:
                    return easyLevel;
            }
        }

        /// <summary>
        /// A level with an empty requiredFinishedLevel is always unlocked. Otherwise the
        /// prerequisite counts if the save records it as finished or skipped at the same
        /// difficulty. A null requiredFinishedLevel fails the empty check and goes on to the save
        /// lookups.
        /// </summary>
        public bool IsUnlocked(Level.Difficulty difficulty)
        {
            if (requiredFinishedLevel == string.Empty) return true;
            if (SaveGameManager.instance.HasLevelFinished(requiredFinishedLevel, difficulty)) return true;
            if (SaveGameManager.instance.HasLevelSkipped(requiredFinishedLevel, difficulty)) return true;
            return false;
        }

        /// <summary>
        /// Checks only this level's own LevelID at the given difficulty, and a skipped level does
        /// not count as finished.
        /// </summary>
        public bool IsFinished(Level.Difficulty difficulty)
        {
            if (SaveGameManager.instance.HasLevelFinished(LevelID, difficulty)) return true;
            return false;
        }


        [Serializable]
        public enum Difficulty
        {
            EASY, HARD, HARDCORE
        }
    }

    [Serializable]
    public class LightSettings
    {
        public bool Override;
        public Vector3 LightRotation;
        public Color Color = new Color32(255, 244, 214, 255);
    }

    [Serializable]
    public class ScriptedCrisis
    {
        public GameObject Prefab;
        public bool OverrideRequirements = false;
        public Buildings.Requirements Requirements;
        public bool OverrideRandomSetting = false;
        public bool IsRandom = false;
        public bool OverrideStartTurn = false;
        public int TurnToStart;
    }

    [Serializable]
    public class CameraData
    {
        /// <summary>
        /// SetCamera copies these bounds straight into the controller's X and Z pan limits.
        /// </summary>
        public float MinZCamMovement = -40f;
        public float MaxZCamMovement = 40f;

        public float MinXCamMovement = -40f;
        public float MaxXCamMovement = 40f;

        /// <summary>
        /// The defaults put MinZoom (35) above MaxZoom (5), and SetCamera passes both to the
        /// CameraController unchanged.
        /// </summary>
        [Header("ZOOM")]
        public float MinZoom = 35f;
        public float MaxZoom = 5f;
        public float StartZoom = 20f;

        public Vector3 JumpPosition;

        public void SetCamera()
        {
            CameraController CameraController = Camera.main.gameObject.GetComponentInParent<CameraController>();

            CameraController.MinX = MinXCamMovement;
            CameraController.MaxX = MaxXCamMovement;
            CameraController.MinZ = MinZCamMovement;
            CameraController.MaxZ = MaxZCamMovement;

            CameraController.MinZoom = MinZoom;
            CameraController.MaxZoom = MaxZoom;

            // The zoom offset rises and pulls back by equal amounts: StartZoom 20 gives (0, 20,
            // −20).
            CameraController.newZoom = new Vector3(0, StartZoom, -StartZoom);
        }

        /// <summary>
        /// Sets both the transform and the controller's newPosition target, so the two agree on the
        /// new place.
        /// </summary>
        public void SetCameraPosition(Vector3 position, Quaternion rotation, Vector3 zoom)
        {
            CameraController CameraController = Camera.main.gameObject.GetComponentInParent<CameraController>();

            CameraController.transform.position = position;
            CameraController.newPosition = position;
            CameraController.newRotation = rotation;
            CameraController.newZoom = zoom;
        }
    }

    [Serializable]
    public class CombatCameraData
    {
        [Header("POSITIONS")]
        public GameObject CenterPosition;
        public GameObject AtackerCameraPosition;
        public GameObject DefenderCameraPosition;

        [Header("MOVEMENT")]
        public float ZCamMovement = 40f;

        public float XCamMovement = 40f;

        [Header("ZOOM")]
        public float StartZoom = 22f;
        public float MaxZoom = 10f;
        public float MinZoom = 35f;

        /// <summary>
        /// The controller is disabled while its transform and targets are rewritten, then enabled
        /// again at the end.
        /// </summary>
        public void SetCamera()
        {
            CameraController CameraController = Camera.main.gameObject.GetComponentInParent<CameraController>();
            CameraController.enabled = false;

            CameraController.transform.position = CenterPosition.transform.position;
            CameraController.newPosition = CameraController.transform.position;

            // Aims from the battlefield centre toward the enemy side's camera point, then stores
            // the resulting rotation in newRotation.
            CameraController.transform.LookAt(GetEnemyCameraPosition());
            CameraController.newRotation = CameraController.transform.rotation;


            // Pan limits are centred on CenterPosition. A centre x of 10 with XCamMovement 40
            // gives MinX −30 and MaxX 50.
            CameraController.MinX = CenterPosition.transform.position.x - XCamMovement;
            CameraController.MaxX = CenterPosition.transform.position.x + XCamMovement;
            CameraController.MinZ = CenterPosition.transform.position.z - ZCamMovement;
            CameraController.MaxZ = CenterPosition.transform.position.z + ZCamMovement;


            CameraController.MinZoom = MinZoom;
            CameraController.MaxZoom = MaxZoom;

            CameraController.newZoom = new Vector3(0, StartZoom, -StartZoom);
            CameraController.enabled = true;
        }

        /// <summary>
        /// Returns the attacker's point when the attacking civilisation is the player, otherwise
        /// the defender's. GetEnemyCameraPosition always returns the other point of the pair.
        /// </summary>
        public Vector3 GetPlayerCameraPosition()
        {
            if (NewBattlefield.Instance.Attacker.Civilisation.IsPlayer)
            {
                return AtackerCameraPosition.transform.position;
            }
            else
            {
                return DefenderCameraPosition.transform.position;
            }
        }

        public Vector3 GetEnemyCameraPosition()
        {
            if (!NewBattlefield.Instance.Attacker.Civilisation.IsPlayer)
            {
                return AtackerCameraPosition.transform.position;
            }
            else
            {
                return DefenderCameraPosition.transform.position;
            }
        }
    }

    [Serializable]
    public class LevelDifficulty
    {
        public int TurnAmount;
        [SerializeField]
        public List<PlayerResource> StartingResources = new List<PlayerResource>();

        /// <summary>
        /// Copies each resource into a new PlayerResource, so changing these amounts does not
        /// change the source list. A null list throws in the foreach.
        /// </summary>
        public LevelDifficulty(int turnAmount, List<PlayerResource> startingResources)
        {
            this.TurnAmount = turnAmount;
            StartingResources.Clear();
            foreach (PlayerResource resource in startingResources)
            {
                StartingResources.Add(new PlayerResource(resource.Resource, resource.Amount));
            }
        }
    }


}
