/*
 * Keeps player progress in memory and persists it as one binary file, Saves/Save.dat under
 * Application.persistentDataPath, which Awake reads back through Load. Progress is made of
 * per-level snapshots, lists of finished, skipped and freebuild-unlocked entries, and global
 * points. SaveCurrentLevel builds a fresh SavedLevel and has every registered SaveObject append to
 * it. It then copies manager state in, stores the snapshot and calls Save. AutoSave schedules that
 * call three seconds later, and LoadCurrentLevel applies a stored snapshot and starts the scale-in
 * animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Levels;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens.SaveSystem
{
    public class SaveGameManager : MonoBehaviour
    {
        /// <summary>
        /// Serialized root object. Save assigns the live lists to it, so the file holds exactly
        /// their contents at that moment.
        /// </summary>
        [System.Serializable]
        public class SaveData
        {
            [UnityEngine.SerializeField] public int Data_savedGlobalPoints;
            [UnityEngine.SerializeField] public List<SavedLevel> Data_savedLevels = new List<SavedLevel>();
            [UnityEngine.SerializeField] public List<string> Data_savedFinishedLevels = new List<string>();
            [UnityEngine.SerializeField] public List<string> Data_savedSkippedLevels = new List<string>();
            [UnityEngine.SerializeField] public List<string> Data_savedUnlockedBuildingsForFreebuild = new List<string>();
        }

        /// <summary>
        /// Limits which types deserialization may create. A name that fails to resolve or is not
        /// allowed throws SerializationException, which propagates out of Load and Awake because
        /// neither catches it.
        /// </summary>
        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed in save file: " + typeName);
                return type;
            }

            /// <summary>
            /// Checks recursively: arrays by their element type, closed generics by their
            /// definition and every argument. List&lt;string&gt; passes because List&lt;&gt; is in
            /// System.Collections.Generic and string is listed. Nullable&lt;int&gt; passes through
            /// Nullable&lt;&gt; and the primitive int. Any type from this manager's own assembly is
            /// accepted.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                    return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
                if (type.Assembly == typeof(SaveGameManager).Assembly)
                    return true;
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                       || type == typeof(DateTime) || type == typeof(Nullable<>)
                       || type.Namespace == "System.Collections.Generic";
            }
        }

        public static SaveGameManager instance;
        /// <summary>
        /// A duplicate destroys its GameObject and returns before DontDestroyOnLoad and Load run.
        /// Only the first instance survives scene loads and reads the file.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);

            Load();
        }

        private void Start()
        {
            // Empties the SaveObject registry whenever a new level starts. LevelManager.instance
            // must already exist when this Start runs.
            LevelManager.instance.OnNewLevelCallBack += ClearCurrentLevelToSave;
        }

        public List<SavedLevel> savedLevels = new List<SavedLevel>();
        /// <summary>
        /// Entries have the form levelID_difficulty name; for example ID "A" with a difficulty
        /// named X gives "A_X".
        /// </summary>
        public List<string> savedFinishedLevels = new List<string>();
        public List<string> savedSkippedLevels = new List<string>();
        public List<string> unlockedBuildingsForFreeBuild = new List<string>();

        /// <summary>
        /// SaveObject.Start adds to this list and SaveObject.OnDestroy removes from it.
        /// </summary>
        public List<SaveObject> objectToSave = new List<SaveObject>();

        /// <summary>
        /// Replaced by a new SavedLevel at the start of each SaveCurrentLevel. SaveObject overrides
        /// append their records into whichever instance is current.
        /// </summary>
        public SavedLevel currentLevelToSave = new SavedLevel();

        public void ClearCurrentLevelToSave()
        {
            objectToSave.Clear();
        }

        string loadFile = "";
        readonly string saveGameFileName = "Save.dat";

        /// <summary>
        /// Debounces saves. Each call cancels any pending SaveCurrentLevel and schedules a new one
        /// three seconds out, so a burst of calls produces a single save. If CancelSaveOnThisTurn
        /// came first, the call only consumes that flag and nothing stays scheduled. Invoke finds
        /// the method by name, so renaming SaveCurrentLevel silently stops autosaving.
        /// </summary>
        public void AutoSave()
        {
            CancelInvoke("SaveCurrentLevel");
            if (dontSaveThisTurn)
            {
                dontSaveThisTurn = false;
                return;
            }
            Invoke("SaveCurrentLevel", 3f);
        }

        public void DisableAutoSave()
        {
            CancelInvoke("SaveCurrentLevel");
        }

        /// <summary>
        /// Set by CancelSaveOnThisTurn and cleared by the next AutoSave call, so it suppresses
        /// exactly one autosave.
        /// </summary>
        bool dontSaveThisTurn = false;

        public void CancelSaveOnThisTurn()
        {
            dontSaveThisTurn = true;
        }

        public bool HaslevelSaved(string levelID, Level.Difficulty difficulty)
        {
            return savedLevels.FirstOrDefault(n => n.levelID == levelID && n.levelDifficulty == difficulty) != null;
        }

        public void RemoveLevelSaved(string levelID, Level.Difficulty difficulty)
        {
            var level = savedLevels.FirstOrDefault(n => n.levelID == levelID && n.levelDifficulty == difficulty);
            if (level != null)
                savedLevels.Remove(level);
        }

        public bool HasLevelFinished(string levelID, Level.Difficulty difficulty)
        {
            return savedFinishedLevels.Contains(levelID + "_" + difficulty.ToString());
        }

        public bool HasTutorialFinished()
        {
            return false;
        }

        /// <summary>
        /// Appends without a duplicate check and does not write the file. AfterLevelFinished does
        /// both the check and the save.
        /// </summary>
        public void AddLevelFinished(string levelID, Level.Difficulty difficulty)
        {
            savedFinishedLevels.Add(levelID + "_" + difficulty.ToString());
        }

        /// <summary>
        /// Acts only the first time a level and difficulty pair is finished: it records the pair,
        /// drops any skip entry and writes the file. RemoveLevelSkiped also saves when a skip
        /// existed, so the file can be written twice.
        /// </summary>
        public void AfterLevelFinished(string levelID, Level.Difficulty difficulty)
        {
            if (!HasLevelFinished(levelID, difficulty))
            {
                AddLevelFinished(levelID, difficulty);
                RemoveLevelSkiped(levelID, difficulty);
                Save();
            }
        }

        /// <summary>
        /// Cancelling the pending autosave keeps SaveCurrentLevel from storing this state. The
        /// snapshot is then removed only in memory, and the file keeps it until the next Save.
        /// </summary>
        public void AfterLevelFailed(string levelID, Level.Difficulty difficulty)
        {
            CancelInvoke("SaveCurrentLevel");
            ClearLevelSave(levelID, difficulty);
        }

        public void ClearLevelSave(string levelID, Level.Difficulty difficulty)
        {
            var level = savedLevels.FirstOrDefault(n => n.levelID == levelID && n.levelDifficulty == difficulty);
            if (level != null)
                savedLevels.Remove(level);
        }

        public bool HasLevelSkipped(string levelID, Level.Difficulty difficulty)
        {
            return savedSkippedLevels.Contains(levelID + "_" + difficulty.ToString());
        }

        public void AddLevelSkip(string levelID, Level.Difficulty difficulty)
        {
            savedSkippedLevels.Add(levelID + "_" + difficulty.ToString());
            Save();
        }

        /// <summary>
        /// List.Remove deletes only the first matching key. The file is rewritten only when a key
        /// was present.
        /// </summary>
        public void RemoveLevelSkiped(string levelID, Level.Difficulty difficulty)
        {
            if (HasLevelSkipped(levelID, difficulty))
            {
                savedSkippedLevels.Remove(levelID + "_" + difficulty.ToString());
                Save();
            }
        }

        public void SaveCurrentLevel()
        {
            // Matches on level ID alone, so the first snapshot with this ID is replaced whatever
            // its difficulty. HaslevelSaved and LoadCurrentLevel also match on difficulty.
            var oldSavedLevel = savedLevels.FirstOrDefault(n => n.levelID == LevelManager.instance.currentLevel.LevelID);
            if (oldSavedLevel != null)
                savedLevels.Remove(oldSavedLevel);
            // The new SavedLevel must exist before the loop below, because each SaveObject writes
            // into currentLevelToSave.
            currentLevelToSave = new SavedLevel();
            currentLevelToSave.levelID = LevelManager.instance.currentLevel.LevelID;
            currentLevelToSave.levelDifficulty = LevelManager.instance.currentDifficulty;

            foreach (var saveObj in objectToSave)
            {
                saveObj.SaveObjectInfo();
            }
            currentLevelToSave.savedPoints = PointsManager.Instance.Points;
            currentLevelToSave.savedSetStrings = GameplayManager_Old.instance.LevelStats.StringSet;
            currentLevelToSave.savedTuts = TutorialsManager.instance.knownTuts;
            currentLevelToSave.savedDisplayedTuts = TutorialsManager.instance.displayedTuts;
            savedLevels.Add(currentLevelToSave);
            Save();
        }

        /// <summary>
        /// Wraps the current lists and global points in SaveData and rewrites the whole file;
        /// FileMode.Create replaces any existing file. The Saves folder is created on first use. If
        /// anything reachable cannot be serialized, Serialize throws and the exception reaches the
        /// caller.
        /// </summary>
        public void Save()
        {
            SaveData saveData = new SaveData
            {
                Data_savedLevels = savedLevels,
                Data_savedFinishedLevels = savedFinishedLevels,
                Data_savedSkippedLevels = savedSkippedLevels,
                Data_savedUnlockedBuildingsForFreebuild = unlockedBuildingsForFreeBuild,
                Data_savedGlobalPoints = PointsManager.Instance.GlobalPoints

            };

            if (!Directory.Exists(Application.persistentDataPath + "/Saves/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Saves/");
            }

            BinaryFormatter formatter = new BinaryFormatter();
            using (FileStream file = new FileStream(Application.persistentDataPath + "/Saves/" + saveGameFileName, FileMode.Create))
            {
                formatter.Serialize(file, saveData);
                file.Close();
            }
            print("Game Saved");
        }

        /// <summary>
        /// Takes a name without its extension: passing "Save" deletes Saves/Save.dat. A missing
        /// file is ignored.
        /// </summary>
        public void DeleteSaveFile(string file)
        {
            if (File.Exists(Application.persistentDataPath + "/Saves/" + file + ".dat"))
            {
                File.Delete(Application.persistentDataPath + "/Saves/" + file + ".dat");
            }
        }

        /// <summary>
        /// Acts only when the save file exists. It deletes the file, drops the in-memory snapshot
        /// of the current level, and reloads that level, or the main menu when no level is set. The
        /// SaveObject registry is cleared in either case.
        /// </summary>
        public void NewGame()
        {
            if (File.Exists(Application.persistentDataPath + "/Saves/" + "/" + saveGameFileName))
            {
                File.Delete(Application.persistentDataPath + "/Saves/" + "/" + saveGameFileName);
                var oldSavedLevel = savedLevels.FirstOrDefault(n => LevelManager.instance.currentLevel && n.levelID == LevelManager.instance.currentLevel.LevelID);
                if (oldSavedLevel != null)
                    savedLevels.Remove(oldSavedLevel);
                if (LevelManager.instance.currentLevel)
                    LevelManager.instance.LoadLevel(LevelManager.instance.currentLevel, true);
                else
                    LevelManager.instance.LoadMainMenu();
            }
            ClearCurrentLevelToSave();
        }

        /// <summary>
        /// Removes only the file. The in-memory lists stay as they are, so a later Save writes them
        /// back.
        /// </summary>
        public void DeleteSave()
        {
            if (File.Exists(Application.persistentDataPath + "/Saves/" + "/" + saveGameFileName))
            {
                File.Delete(Application.persistentDataPath + "/Saves/" + "/" + saveGameFileName);
            }
        }

        public void LoadCurrentLevel()
        {

            // Restores the snapshot that matches the current level ID and difficulty. It does
            // nothing when no such snapshot exists.
            var currentSavedLevel = savedLevels.FirstOrDefault(n => n.levelID == LevelManager.instance.currentLevel.LevelID && n.levelDifficulty == LevelManager.instance.currentDifficulty);
            if (currentSavedLevel == null)
                return;

            loadedGameobjects = new List<GameObject>();
            if (LevelManager.instance.currentLevel.CustomLevel)
            {
                GameObject customLevelGO = new GameObject("Island");
            }
            ResourcesManager.instance.PlayerResources.Clear();

            PointsManager.Instance.LoadPoints(currentSavedLevel.savedPoints);
            // Each field is applied only when present, so a snapshot that lacks it leaves the live
            // value unchanged.
            if(currentSavedLevel.savedSetStrings != null)
                GameplayManager_Old.instance.LevelStats.StringSet = currentSavedLevel.savedSetStrings;
            if (currentSavedLevel.savedTuts != null)
                TutorialsManager.instance.knownTuts = currentSavedLevel.savedTuts;
            if (currentSavedLevel.savedDisplayedTuts != null)
                TutorialsManager.instance.displayedTuts = currentSavedLevel.savedDisplayedTuts;

            if (currentSavedLevel.persistentStats != null)
                GameplayManager_Old.instance.PersistentStats = currentSavedLevel.persistentStats;

            if (currentSavedLevel.savedActiveEvents != null)
                foreach (var evn in currentSavedLevel.savedActiveEvents)
                {
                    GlobalEventManager.instance.StartEvent(evn, false);
                }

            // The coroutine runs up to its first yield now. The building loop below therefore runs
            // before the coroutine's 1.2 s wait ends and before any AutoBuilder build.
            StartCoroutine(LoadObjectsAnimation(loadedGameobjects));

            foreach (Building b in BuildingsManager.instance.CurrentBuildingsScripts)
            {
                BuildingMeshConditionals meshConditionals = b.GetComponentInChildren<BuildingMeshConditionals>();
                if (meshConditionals != null)
                    meshConditionals.CheckConditionals();
            }
        }

        int _amountSingleAnims = 25;
        /// <summary>
        /// Shrinks every object to zero, waits 1200 ms, then scales the objects back one at a time.
        /// Each gap is 1/30 shorter than the last, truncated to whole milliseconds: 180, 174, then
        /// 168. As an async void method, callers cannot await it or catch its exceptions.
        /// </summary>
        public async void LoadAnimation(List<GameObject> objects, bool animateObjects = true)
        {
            if (animateObjects)
            {
                var scales = new List<Vector3>();
                foreach (var obj in objects)
                {
                    scales.Add(obj.transform.localScale);
                    obj.transform.localScale = Vector3.zero;
                }

                await Task.Delay(1200);

                float delay = 180;

                for (int i = 0; i < objects.Count; i++)
                {
                    LeanTween.scale(objects[i], scales[i], 0.2f);
                    await Task.Delay((int)delay);
                    delay -= delay / 30;
                }
            }
            if(!LevelManager.instance.isLoaded)
                if (LevelManager.instance.AutoBuilder != null)
                {
                    LevelManager.instance.AutoBuilder.BuildBuildings();
                }
        }

        /// <summary>
        /// Reaches the same end as LoadAnimation in at most 25 waves 0.15 s apart, after a 1.2 s
        /// wait. Wave i scales objects i, i+25, i+50 and so on. With 60 objects, wave 9 takes 9, 34
        /// and 59; with 10 objects, the loop stops after wave 9.
        /// </summary>
        public IEnumerator LoadObjectsAnimation(List<GameObject> objects, bool animateObjects = true)
        {
            if (animateObjects)
            {
                var scales = new List<Vector3>();
                foreach (var obj in objects)
                {
                    scales.Add(obj.transform.localScale);
                    obj.transform.localScale = Vector3.zero;
                }

                yield return new WaitForSeconds(1.2f);

                for (int i = 0; i < _amountSingleAnims; i++)
                {
                    if (objects.Count <= i)
                        break;
                    LeanTween.scale(objects[i], scales[i], 0.2f);
                    for (int j = i + _amountSingleAnims; j < objects.Count; j += _amountSingleAnims)
                    {
                        LeanTween.scale(objects[j], scales[j], 0.2f);
                    }
                    LeanTween.scale(objects[i], scales[i], 0.2f);
                    yield return new WaitForSeconds(0.15f);
                }
            }
            // Builds through the AutoBuilder only while the level is not yet marked as loaded.
            if (LevelManager.instance != null)
                if (!LevelManager.instance.isLoaded && LevelManager.instance.AutoBuilder != null)
                {
                    LevelManager.instance.AutoBuilder.BuildBuildings();
                }
        }

        /// <summary>
        /// Does nothing when there is no save file, and the binder rejects any type that IsAllowed
        /// refuses. A file without a levels list changes nothing, not even global points. Missing
        /// finished or skipped lists become empty lists. The freebuild list is taken only when it
        /// is non-empty, so an empty saved list keeps the in-memory one.
        /// </summary>
        public void Load()
        {
            loadFile = Application.persistentDataPath + "/Saves/" + saveGameFileName;
            if (!File.Exists(loadFile))
                return;
            SaveData saveData;
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            using (FileStream file = new FileStream(loadFile, FileMode.Open))
            {
                saveData = (SaveData)formatter.Deserialize(file);
                file.Close();
            }

            if (saveData.Data_savedLevels == null)
                return;

            savedLevels = saveData.Data_savedLevels;
            savedFinishedLevels = saveData.Data_savedFinishedLevels != null ? saveData.Data_savedFinishedLevels : new List<string>();
            savedSkippedLevels = saveData.Data_savedSkippedLevels != null ? saveData.Data_savedSkippedLevels : new List<string>();

            PointsManager.Instance.LoadGlobalPoints(saveData.Data_savedGlobalPoints);
            if (saveData.Data_savedUnlockedBuildingsForFreebuild != null && saveData.Data_savedUnlockedBuildingsForFreebuild.Count != 0)
                instance.unlockedBuildingsForFreeBuild = saveData.Data_savedUnlockedBuildingsForFreebuild;
        }

        /// <summary>
        /// Reset to an empty list by each LoadCurrentLevel and handed to LoadObjectsAnimation.
        /// </summary>
        List<GameObject> loadedGameobjects = new List<GameObject>();
    }
}
