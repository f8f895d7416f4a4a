/*
 * On scene start, applies the chosen mod mission to the current scene. If no mod is chosen, it
 * starts the default enemy waves. In the "ModMap" scene it pauses the game, builds the map through
 * BundleLoader.CustomStart, and unpauses at the end. From the mission folder it then reads
 * EndlessWaves.json (for endless nightmare mode), Waves.json and CustomCameraSetup.json, turning
 * each into state on EnemyWaveManager or the camera. For a mod mission, the SetStart call for
 * waves in this file happens inside LoadWaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Databox;

using SoltaVex.Citizens.Troops;

using TMPro;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class CustomCameraSetup
    {
        /// <summary>
        /// Each value is copied to the CameraController field of the same meaning in
        /// LoadCustomCameraSetup.
        /// </summary>
        public int MaxCamZoom = -10;
        public int MinCamZoom = 35;

        public int MinZCamMovement = 400;
        public int MaxZCamMovement = 600;

        public int MinXCamMovement = 300;
        public int MaxXCamMovement = 600;
    }

    public class ModLoader : MonoBehaviour
    {
        /// <summary>
        /// Set to the active scene name. Only "ModMap" triggers the map build and the pause around
        /// it.
        /// </summary>
        public string MapName;

        public BundleLoader BundleLoader;

        List<string> installedMods = new List<string>();

        private void Awake()
        {
        }

        void Start()
        {
            installedMods = new List<string>();
            CheckMods();
        }

        /// <summary>
        /// Branches on the chosen mod and mission, builds the map if needed, then loads the
        /// optional wave and camera files in a fixed order.
        /// </summary>
        void CheckMods()
        {
            MapName = SceneManager.GetActiveScene().name;
   
            // With no chosen mod, or one with an empty path, nothing is loaded and the default
            // waves start.
            if (ModManager.instance.ChosenMod == null || ModManager.instance.ChosenMod.Path == string.Empty)
            {
                EnemyWaveManager.Instance.SetStart();
                return;
            }

            if (this.MapName == "ModMap")
            {
                // Paused for the whole load and unpaused at the end of this method.
                GameStateManager.Instance.Pause();

                this.BundleLoader.CustomStart(ModManager.instance.ChosenMission.MapFolder);
            }

            // A mission without a map folder falls back to the default wave start.
            if (ModManager.instance.ChosenMission.MapFolder == null)
            {
                EnemyWaveManager.Instance.SetStart();
                return;
            }

            //EndlessWaves.json
            if (NightmareModeManager.instance != null && NightmareModeManager.instance.Mode != null && NightmareModeManager.instance.Mode.IsEndless)
            {
                // Endless waves are read only when a NightmareModeManager exists and its mode is
                // endless.
                foreach (FileInfo info in ModManager.instance.ChosenMission.MapFolder.GetFiles())
                {
                    if (info.Name == "EndlessWaves.json")
                    {
                        this.LoadEndlessWaves(info);
                        break;
                    }
                }
            }

            // Each folder scan stops at the first file with the exact, case-sensitive name.
            foreach (FileInfo info in ModManager.instance.ChosenMission.MapFolder.GetFiles())
            {
                if (info.Name == "Waves.json")
                {
                    this.LoadWaves(info);
                    break;
                }
            }

            foreach (FileInfo info in ModManager.instance.ChosenMission.MapFolder.GetFiles())
            {
                if (info.Name == "CustomCameraSetup.json")
                {
                    this.LoadCustomCameraSetup(info);
                    break;
                }
            }

            if (this.MapName == "ModMap")
            {
                GameStateManager.Instance.Unpause();
            }
        }

        /// <summary>
        /// Applies the camera limits to the CameraController on the object named "CAMERA"; if that
        /// object is absent, the settings are dropped without a log.
        /// </summary>
        public void LoadCustomCameraSetup(FileInfo info)
        {
            string data = info.OpenText().ReadToEnd();

            CustomCameraSetup camSetup = JsonUtility.FromJson<CustomCameraSetup>(data);

            GameObject cameraGameObject = GameObject.Find("CAMERA");

            if (cameraGameObject != null)
            {
                CameraController cameraController = cameraGameObject.GetComponent<CameraController>();
                cameraController.MinZoom = camSetup.MinCamZoom;
                cameraController.MaxZoom = camSetup.MaxCamZoom;

                cameraController.MinZ = camSetup.MinZCamMovement;
                cameraController.MaxZ = camSetup.MaxZCamMovement;

                cameraController.MinX = camSetup.MinXCamMovement;
                cameraController.MaxX = camSetup.MaxXCamMovement;
            }
        }

        /// <summary>
        /// Replaces EnemyWaveManager's EndlessWaves with one inactive, unfinished WaveHolder per
        /// JSON wave. Unlike LoadWaves, it does not call SetStart.
        /// </summary>
        public void LoadEndlessWaves(FileInfo info)
        {
            string data = info.OpenText().ReadToEnd();

            BundleLoader.CustomEnemyArmy endlessWaves = JsonUtility.FromJson<BundleLoader.CustomEnemyArmy>(data);

            EnemyWaveManager.Instance.EndlessWaves = new();

            foreach (BundleLoader.CustomEnemyWave customWave in endlessWaves.Waves)
            {
                WaveHolder waveHolder = new WaveHolder();
                waveHolder.FlagsToSpawn = new List<FlagHolder>();
                waveHolder.Active = false;
                waveHolder.Finished = false;
                // EnemyWave is a ScriptableObject, so it is created through CreateInstance rather
                // than new.
                waveHolder.Wave = ScriptableObject.CreateInstance<EnemyWave>();
                waveHolder.Wave.Definitions = new();
                waveHolder.Wave.Points = customWave.Points;
                waveHolder.Wave.PointMultiplier = customWave.PointMultiplier;
                waveHolder.Wave.AudioClips = new();

                // Audio clips are copied as name strings, and a null or empty list leaves the wave
                // with none.
                if (customWave.AudioClips != null && customWave.AudioClips.Count > 0)
                {
                    foreach (string audioClip in customWave.AudioClips)
                    {
                        waveHolder.Wave.AudioClips.Add(audioClip);
                    }
                }

                foreach (BundleLoader.CustomEnemy customEnemy in customWave.Enemies)
                {
                    EnemyWave.Definition definition = new();
                    // Enemy is null when no unit ID matches, and the definition is still added.
                    definition.Enemy = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == customEnemy.Id);
                    definition.IsBoss = customEnemy.IsBoss;
                    definition.OverrideFlagNumbers = customEnemy.OverrideFlagNumbers;
                    definition.OverrideSquadSize = customEnemy.OverrideSquadSize;
                    definition.MaxNumberOfFlags = customEnemy.MaxNumberOfFlags;
                    definition.MaxSquadSizeOverride = customEnemy.MaxSquadSizeOverride;
                    definition.MinNumberOfFlags = customEnemy.MinNumberOfFlags;
                    definition.MinSquadSizeOverride = customEnemy.MinSquadSizeOverride;

                    waveHolder.Wave.Definitions.Add(definition);
                }

                EnemyWaveManager.Instance.EndlessWaves.Add(waveHolder);
            }
        }

        /// <summary>
        /// Builds the main wave list in the same way as LoadEndlessWaves, applies the optional
        /// fate-level override, and then starts the waves.
        /// </summary>
        public void LoadWaves(FileInfo info)
        {
            string data = info.OpenText().ReadToEnd();

            BundleLoader.CustomEnemyArmy army = JsonUtility.FromJson<BundleLoader.CustomEnemyArmy>(data);

            EnemyWaveManager.Instance.Waves = new();

            // Example: with OverrideFateLevels true and [1, 2, 3], FateLevelsOverride becomes a
            // new list holding those three values. When the flag is false, the existing override
            // list is left as it was.
            EnemyWaveManager.Instance.OverrideFateLevels = army.OverrideFateLevels;

            if (EnemyWaveManager.Instance.OverrideFateLevels)
            {
                EnemyWaveManager.Instance.FateLevelsOverride = new List<int>();
                foreach(int fateLevel in army.FateLevelsOverride)
                {
                    EnemyWaveManager.Instance.FateLevelsOverride.Add(fateLevel);
                }
            }

            foreach (BundleLoader.CustomEnemyWave customWave in army.Waves)
            {
                WaveHolder waveHolder = new WaveHolder();
                waveHolder.FlagsToSpawn = new List<FlagHolder>();
                waveHolder.Active = false;
                waveHolder.Finished = false;
                waveHolder.Wave = ScriptableObject.CreateInstance<EnemyWave>();
                waveHolder.Wave.Definitions = new();
                waveHolder.Wave.Points = customWave.Points;
                waveHolder.Wave.PointMultiplier = customWave.PointMultiplier;
                waveHolder.Wave.AudioClips = new();

                if (customWave.AudioClips != null && customWave.AudioClips.Count > 0)
                {
                    foreach (string audioClip in customWave.AudioClips)
                    {
                        waveHolder.Wave.AudioClips.Add(audioClip);
                    }
                }

                foreach (BundleLoader.CustomEnemy customEnemy in customWave.Enemies)
                {
                    EnemyWave.Definition definition = new();
                    definition.Enemy = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == customEnemy.Id);
                    definition.IsBoss = customEnemy.IsBoss;
                    definition.OverrideFlagNumbers = customEnemy.OverrideFlagNumbers;
                    definition.OverrideSquadSize = customEnemy.OverrideSquadSize;
                    definition.MaxNumberOfFlags = customEnemy.MaxNumberOfFlags;
                    definition.MaxSquadSizeOverride = customEnemy.MaxSquadSizeOverride;
                    definition.MinNumberOfFlags = customEnemy.MinNumberOfFlags;
                    definition.MinSquadSizeOverride = customEnemy.MinSquadSizeOverride;

                    waveHolder.Wave.Definitions.Add(definition);
                }

                EnemyWaveManager.Instance.Waves.Add(waveHolder);
            }

            // Called after Waves and the fate override are filled in, so both calls see the new
            // data.
            EnemyWaveManager.Instance.SetStart();
            FateManager.instance.SetFateLevels();
        }
    }
}
