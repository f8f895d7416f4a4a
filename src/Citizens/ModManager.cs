/*
 * Discovers mods and loads their content into the shared libraries. A single persistent instance
 * runs ModStart shortly after Start. ModStart lists local folders under the persistent data path's
 * Mods directory, queries the Steam Workshop for subscribed items and requests downloads for items
 * missing on disk or with changed metadata. It then loads each mod's sounds, images, unit
 * definitions and unit prefab bundle and calls UnitsManager.ResetUnits. GetMapMods separately
 * scans mod folders for scenarios that match each game map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Managers.SoundManager;
using UnityEngine.Events;
using HeathenEngineering.SteamworksIntegration.API;
using Steamworks;
using HeathenEngineering.SteamworksIntegration;
using UnityEngine.Networking;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ModManager : MonoBehaviour
    {
        public static ModManager instance;
        /// <summary>
        /// Filled by ModStart with local folders first and then Workshop results; read by
        /// ReloadMods and GetMapMods.
        /// </summary>
        public List<Mod> InstalledItems = new List<Mod>();
        public Mod ChosenMod;
        public MissionMod ChosenMission;
        /// <summary>
        /// Unit definitions parsed from mod JSON. ReloadMods replaces the list, and LoadUnits
        /// appends to it.
        /// </summary>
        public List<ModUnitObjectInfo> modUnitObjectInfos = new List<ModUnitObjectInfo>();
        public List<MissionMod> TestMapMods;
        /// <summary>
        /// Instances built from mod asset bundles, keyed by prefab name and parented under this
        /// object.
        /// </summary>
        public List<ModUnitPrefab> ModUnitPrefabs = new List<ModUnitPrefab>();

        [Serializable]
        public class ModUnitPrefab
        {
            public string Id;
            public GameObject Prefab;
        }

        /// <summary>
        /// The first instance is kept across scenes, and later copies destroy their GameObject.
        /// </summary>
        private void Awake()
        {
            //if instance is null - make this instance
            if (instance == null)
            {
                instance = this;
            }
            //if instance is not null/already have an instance - destroy this instance
            else
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Invoke calls the method by name, so DelayStart must keep that exact name; it runs
            // 0.3 seconds after Start.
            Invoke("DelayStart", 0.3f);
        }

        /// <summary>
        /// Registers the download listener before ModStart issues any download requests.
        /// </summary>
        public void DelayStart()
        {
            UserGeneratedContent.Client.EventItemDownloaded.AddListener(ModLoadedEvent);

            ModStart();
        }

        /// <summary>
        /// Builds a query for the current user's subscribed Workshop items that are ready to use,
        /// most recently updated first, with this app as both creator and consumer, and asks for
        /// long descriptions and metadata.
        /// </summary>
        public UgcQuery GetMySubscribed()
        {
            //The following is creating a query for Mods (files) that the user is subscribed to
            UgcQuery query = UgcQuery.Create(
                UserData.Me,
                Steamworks.EUserUGCList.k_EUserUGCList_Subscribed,
                Steamworks.EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items_ReadyToUse,
                Steamworks.EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc,
                AppData.Me,
                AppData.Me);

            //to do this we are setting what information should be return from the Community
            query.SetReturnLongDescription(true);
            query.SetReturnMetadata(true);

            return query;
        }

        public void ModStart()
        {
            // Replaces the list, so each ModStart call rebuilds it from scratch.
            InstalledItems = new List<Mod>();

            string modsPath = Path.Combine(Application.persistentDataPath, "Mods");

            //Load mods from local
            Directory.CreateDirectory(modsPath);

            // The Mods folder has just been created if it was absent, so this listing works on a
            // fresh install and may be empty.
            DirectoryInfo d = new DirectoryInfo(modsPath);
            DirectoryInfo[] Dirs = d.GetDirectories();


            if (Dirs != null && Dirs.Length > 0)
            {
                foreach (DirectoryInfo modDir in Dirs)
                {
                    // Each subfolder is one local mod named after the folder. It gets a default
                    // Workshop ID and the current user as owner, so the check below always marks
                    // it owned.
                    Mod m = new Mod(new PublishedFileId_t(), modDir.FullName);
                    m.Title = modDir.Name;
                    m.Owner = App.Client.Owner.SteamId;
                    m.Description = "Local Mod";
                    m.MetaData = "Local Mod";

                    if (m.Owner == App.Client.Owner.SteamId)
                        m.IsOwnedByUser = true;

                    m.IsLocal = true;

                    InstalledItems.Add(m);
                }
            }

            UgcQuery query = GetMySubscribed();
            query.SetReturnMetadata(true);

            // The callback runs when the Workshop query completes, and all loading, including that
            // of local mods, happens only inside it.
            query.Execute((UgcQuery result) =>
            {
                //Each file is stored within a folder. To simplify the example we are going to process a folder into a 
                //well defined object we can then use
                foreach (var item in query.ResultsList)
                {
                    Mod m = new Mod(item.FileId, item.FolderPath);
                    m.Size = item.FileSize;
                    m.Title = item.Title;
                    m.Owner = item.Owner;
                    m.Description = item.Description;
                    m.MetaData = item.metadata;

                    if (m.Owner == App.Client.Owner.SteamId)
                        m.IsOwnedByUser = true;

                    InstalledItems.Add(m);
                }

                // For Workshop items, a download is requested when the folder is missing or when a
                // metaData file in the folder differs from the Workshop metadata. A folder without
                // that file is left as it is, and local mods are never downloaded.
                foreach (Mod m in InstalledItems)
                {
                    if (!m.IsLocal)
                    {

                        //Download if not downloaded 
                        if (!Directory.Exists(m.Path))
                            UserGeneratedContent.Client.DownloadItem(m.PublishedId, true);
                        else
                        {
                            string metaDataPath = Path.Combine(m.Path, "metaData");

                            if (File.Exists(metaDataPath))
                            {
                                if (File.ReadAllText(metaDataPath) != m.MetaData)
                                    UserGeneratedContent.Client.DownloadItem(m.PublishedId, true);
                            }
                        }
                    }
                }

                //Load all mods' units
                foreach (Mod m in InstalledItems)
                {
                    // These loaders run right after the download requests are issued, and each
                    // returns early when its subfolder is absent.
                    LoadModSoundLibrary(m);
                    LoadImageLibrary(m);
                    LoadUnits(m);
                    LoadUnitPrefabs(m);
                }

                UnitsManager.instance.ResetUnits();
            });
        }

        /// <summary>
        /// Clears the unit definitions and reruns every loader. Sounds and images that are already
        /// registered are skipped by their reference checks, and LoadUnitPrefabs skips any mod
        /// whose UnitPrefabsLoaded flag is set, so only the unit definitions are rebuilt in full.
        /// </summary>
        public void ReloadMods()
        {
            modUnitObjectInfos = new List<ModUnitObjectInfo>();

            foreach (Mod m in InstalledItems)
            {
                LoadModSoundLibrary(m);
                LoadImageLibrary(m);
                LoadUnits(m);
                LoadUnitPrefabs(m);
            }

            UnitsManager.instance.ResetUnits();
        }

        public void ModLoadedEvent(DownloadItemResult_t downloadItemResultT)
        {

        }




        /// <summary>
        /// Stores GetMapMods' result in the public TestMapMods list.
        /// </summary>
        public void DebugGetMapMods()
        {
            TestMapMods = GetMapMods();
        }

        /// <summary>
        /// For every game map and mod, looks for a top-level mod subfolder named exactly like the
        /// map's Scene, and treats each subfolder inside it as a candidate scenario. For example,
        /// &lt;mod&gt;/&lt;Scene&gt;/Hard/Waves.json yields one MissionMod for that map with
        /// MapFolder set to Hard.
        /// </summary>
        public List<MissionMod> GetMapMods()
        {

            List<MissionMod> missionMods = new List<MissionMod>();

            foreach (MapObject map in GameplayManager.instance.GameMaps)
            {
                foreach (Mod mod in InstalledItems)
                {
                    // Mods with no path are skipped before the directory scan.
                    if (string.IsNullOrEmpty(mod.Path))
                        continue;

                    //Checks to see if they have a folder with the same name as the active scene scenario
                    DirectoryInfo SceneScenario = new DirectoryInfo(mod.Path).GetDirectories().ToList().FirstOrDefault(n => n.Name == map.Scene);

                    if (SceneScenario != null)
                    {
                        foreach (DirectoryInfo scenario in SceneScenario.GetDirectories().ToList())
                        {
                            // The defaults are an empty description and the mod title as the name;
                            // the text files replace them when present.
                            string MissionDescription = "";
                            string MissionName = mod.Title;
                            bool HasCorrectFiles = false;
                            Texture2D MissionImageTex = null;

                            foreach (FileInfo file in scenario.GetFiles())
                            {
                                if (file.Name == "Waves.json")
                                {
                                    HasCorrectFiles = true;

                                }

                                if (file.Name == "MissionDescription.txt")
                                {
                                    MissionDescription = File.ReadAllText(file.FullName);
                                }

                                if (file.Name == "MissionName.txt")
                                {
                                    MissionName = File.ReadAllText(file.FullName);
                                }

                                // Any file whose name contains "MissionImage" is decoded, and when
                                // several match, the last one enumerated wins.
                                if (file.Name.Contains("MissionImage"))
                                {
                                    MissionImageTex = new Texture2D(2, 2);
                                    byte[] imgBytes = File.ReadAllBytes(file.FullName);
                                    _ = MissionImageTex.LoadImage(imgBytes);
                                }
                            }

                            // Waves.json is the only required file, and scenarios without it are
                            // dropped.
                            if (!HasCorrectFiles)
                                continue;

                            Sprite missionImage = null;

                            if (MissionImageTex != null)
                                missionImage = Sprite.Create(MissionImageTex, new Rect(0, 0, MissionImageTex.width, MissionImageTex.height), new Vector2(0.5f, 0.5f));

                            missionMods.Add(new MissionMod() { Mod = mod, MissionDescription = MissionDescription, MissionName = MissionName, MapObject = map, MissionImage = missionImage, MapFolder = scenario });
                        }
                    }
                }
            }

            return missionMods;
        }




        /// <summary>
        /// Marks the mod as processed before checking for its Sounds folder. Every file there is
        /// passed to LoadClip as WAV, and the reference is the file name with ".wav" removed, so
        /// "hit.wav" becomes "hit". The first clip registered under a reference is kept, and later
        /// ones are ignored.
        /// </summary>
        public void LoadModSoundLibrary(Mod mod)
        {
            if (mod == null)
                return;

            mod.SoundLibraryLoaded = true;

            string SoundPath = Path.Combine(mod.Path, "Sounds");

            DirectoryInfo sounds = new DirectoryInfo(SoundPath);

            if (!sounds.Exists)
                return;

            foreach (FileInfo file in sounds.GetFiles().ToList())
            {
                AudioClip audioClip = LoadClip(file.FullName);

                if (audioClip == null )
                    continue;

                if (!SoundLibrary.Instance.ReferencedSounds.Any(n => n.Reference == file.Name.Replace(".wav", "")))
                    SoundLibrary.Instance.ReferencedSounds.Add(new ReferencedSound() { Reference = file.Name.Replace(".wav", ""), Sound = audioClip });
            }
        }




        /// <summary>
        /// Appends unit definitions from the mod's Units folder to modUnitObjectInfos; the flag is
        /// set even when the folder is missing.
        /// </summary>
        public void LoadUnits(Mod mod)
        {
            if (mod == null)
                return;

            mod.UnitsLoaded = true;

            string UnitsPath = Path.Combine(mod.Path, "Units");

            DirectoryInfo units = new DirectoryInfo(UnitsPath);

            if (!units.Exists)
                return;

            foreach (FileInfo file in units.GetFiles().ToList())
            {
                // Contains rather than EndsWith, so any name with ".json" in it is parsed.
                // Malformed JSON is logged and skipped, and the remaining files still load.
                if (file.Name.Contains(".json"))
                {
                    ModUnitObjectInfo newInfo = null;

                    try
                    {
                        newInfo = JsonUtility.FromJson<ModUnitObjectInfo>(File.ReadAllText(file.FullName));
                    }
                    catch (Exception err)
                    {
                        Debug.Log($"{file.FullName}: {err.Message}");
                        continue;
                    }

                    if (newInfo != null)
                        modUnitObjectInfos.Add(newInfo);
                }
            }
        }

        public void LoadUnitPrefabs(Mod mod)
        {
            // The flag makes this run once per Mod object, which is why ReloadMods does not reload
            // bundles.
            if (mod == null || mod.UnitPrefabsLoaded)
                return;

            mod.UnitPrefabsLoaded = true;

            string UnitsPath = Path.Combine(mod.Path, "Units");

            DirectoryInfo prefabs = new DirectoryInfo(UnitsPath);

            if (!prefabs.Exists)
                return;

            foreach (FileInfo file in prefabs.GetFiles().ToList())
            {
                // The bundle must be a file named exactly "units", with no extension, inside the
                // Units folder.
                if (file.Name == "units")
                {
                    Debug.Log("Loading unit prefabs from " + file.FullName);


                    AssetBundle bundle = AssetBundle.LoadFromStream(new FileStream(file.FullName, FileMode.Open, FileAccess.Read));

                    // A null bundle ends the whole method.
                    if (bundle == null)
                        return;

                    // Each prefab is instantiated as a child of this persistent object, placed at
                    // (-1000, -1000, -1000) and stored under the prefab's asset name.
                    foreach (GameObject prefab in bundle.LoadAllAssets<GameObject>())
                    {
                        GameObject instantatedObj = Instantiate(prefab);
                        instantatedObj.transform.parent = this.transform;

                        instantatedObj.transform.position = new Vector3(-1000, -1000, -1000);
                        ModUnitPrefabs.Add(new ModUnitPrefab() { Id = prefab.name, Prefab = instantatedObj });
                    }

                    // Unload(false) releases the bundle but keeps the loaded assets and the
                    // instances created from them.
                    bundle.Unload(false);
                }
            }
        }




        /// <summary>
        /// Registers .png, .jpg and .jpeg files with ImageLibrary under their name minus the
        /// extension, so "icon.jpeg" becomes "icon". Names are matched with Contains, so the
        /// extension may appear anywhere in the name. Existing references are skipped, so the first
        /// mod to use a name keeps it.
        /// </summary>
        public void LoadImageLibrary(Mod mod)
        {
            if (mod == null)
                return;

            mod.ImageLibraryLoaded = true;

            string ImagePath = Path.Combine(mod.Path, "Images");

            DirectoryInfo images = new DirectoryInfo(ImagePath);

            if (!images.Exists)
                return;

            foreach (FileInfo file in images.GetFiles().ToList())
            {
                if (file.Name.Contains(".png") || file.Name.Contains(".jpg") || file.Name.Contains(".jpeg"))
                {
                    string referenceName = file.Name.Replace(".png", "").Replace(".jpg", "").Replace(".jpeg", "");
                    if (!ImageLibrary.Instance.Images.Any(n => n.Reference == referenceName))
                        ImageLibrary.Instance.LoadImage(file.FullName, referenceName);
                }
            }
        }

        /// <summary>
        /// Loads a WAV file through UnityWebRequest and blocks the calling thread until the request
        /// finishes. It returns null on a request error or exception, and LoadModSoundLibrary skips
        /// those files.
        /// </summary>
        public AudioClip LoadClip(string path)
        {
            AudioClip clip = null;

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.WAV))
            {
                www.SendWebRequest();

                try
                {
                    while (!www.isDone) ;

                    if (www.isNetworkError || www.isHttpError)
                    {
                        Debug.Log($"{www.error}");
                    }
                    else
                    {
                        clip = DownloadHandlerAudioClip.GetContent(www);
                    }
                }
                catch (Exception err)
                {
                    Debug.Log($"{err.Message}, {err.StackTrace}");
                }
            }

            return clip;
        }
    }
}
