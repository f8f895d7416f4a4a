/*
 * Plain data classes that hold a level's saved state in fields Unity's serializer can write.
 * SavedLevel is the root and gathers the turn, points, resources, tasks, tutorials, events and
 * lists of placed map objects. Each placed object derives from SavedObject, which keeps an ID plus
 * position, rotation and scale as SaveableVector3 and SaveableQuaternion proxies in place of
 * Vector3 and Quaternion. Constructors only copy their arguments into fields, so any list passed
 * in is stored by reference, not cloned. Derived classes set objectID themselves because the base
 * constructor takes only the transform values.
 */
using System.Collections.Generic;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Resources;
using SoltaVex.Citizens.Placables;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Levels;
using UnityEngine;

namespace SoltaVex.Citizens.SaveSystem
{
    /// <summary>
    /// One level's full save; every list field starts as an empty list rather than null, so a new
    /// instance can be appended to straight away.
    /// </summary>
    [System.Serializable]
    public class SavedLevel
    {
        [SerializeField] public string levelID;
        /// <summary>
        /// Difficulty is held twice, as the Level.Difficulty enum here and as a string in
        /// savedLevelDifficulty; nothing in this class keeps the two in step.
        /// </summary>
        [SerializeField] public Level.Difficulty levelDifficulty;
        [SerializeField] public int savedTurnNumber;
        [SerializeField] public string savedLevelDifficulty;
        [SerializeField] public bool levelFinished;
        [SerializeField] public int savedPoints;
        [SerializeField] public List<SavedPlayerResources> savedPlayerResources = new List<SavedPlayerResources>();
        /// <summary>
        /// Resource names kept apart from savedPlayerResources, whose own IsLocked flag is a
        /// separate value.
        /// </summary>
        [SerializeField] public List<string> savedLockedPlayerResources = new List<string>();
        [SerializeField] public List<string> savedCompletedOneTimeTasks = new List<string>();
        [SerializeField] public List<string> savedSetStrings = new List<string>();
        [SerializeField] public PersistentStats persistentStats = new PersistentStats();
        [SerializeField] public List<string> savedTuts = new List<string>();
        [SerializeField] public List<string> savedDisplayedTuts = new List<string>();

        [SerializeField] public List<string> savedActiveEvents = new List<string>();
        /// <summary>
        /// Uses the same SavedLocalEvent shape as localEvents but is a separate list.
        /// </summary>
        [SerializeField] public List<SavedLocalEvent> localFatesOfGodEvents = new List<SavedLocalEvent>();


        [SerializeField] public List<SavedLand> savedLands = new List<SavedLand>();
        [SerializeField] public List<SavedBuilding> savedBuildings = new List<SavedBuilding>();

        [SerializeField] public List<SavedMapResource> savedMapResources = new List<SavedMapResource>();

        [SerializeField] public List<SavedTradeHarbor> savedTradeHarbor = new List<SavedTradeHarbor>();

        [SerializeField] public List<SavedDecoration> savedDecoration = new List<SavedDecoration>();
        [SerializeField] public List<SavedLocalEvent> localEvents = new List<SavedLocalEvent>();
        [SerializeField] public CustomLevelSettings customLevelSettings = new CustomLevelSettings();

    }

    /// <summary>
    /// Base for every placed object; objectID is not a constructor parameter, so it stays null
    /// unless a derived constructor or the caller sets it.
    /// </summary>
    [System.Serializable]
    public class SavedObject
    {
        [SerializeField] public string objectID;
        [SerializeField] public SaveableVector3 position;
        [SerializeField] public SaveableQuaternion rotation;
        [SerializeField] public SaveableVector3 scale;

        public SavedObject(SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale)
        {
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
        }
    }

    [System.Serializable]
    public class SavedBuilding : SavedObject
    {
        [SerializeField] public bool paused;

        /// <summary>
        /// One population type and its headcount inside a building; public fields of a Serializable
        /// class are saved even without SerializeField.
        /// </summary>
        [System.Serializable]
        public class SavedPopsInBuilding
        {
            public string popType;
            public int amount;

            public SavedPopsInBuilding(string popType, int amount)
            {
                this.popType = popType;
                this.amount = amount;
            }
        }

        [SerializeField] public string specificID = "";
        [SerializeField] public string customName = "";
        /// <summary>
        /// Assigned from the constructor argument, so it is null if null is passed.
        /// </summary>
        [SerializeField] public List<SavedPopsInBuilding> popsInBuilding;
        /// <summary>
        /// Not set by the constructor; it stays null until assigned after construction.
        /// </summary>
        [SerializeField] public List<string> unitsInBuilding;
        /// <summary>
        /// Also left unset by the constructor, so it stays null unless filled in later.
        /// </summary>
        [SerializeField] public SavedObject noBuildingZoneSphere;

        [SerializeField] public List<DecorationData> decorations;

        [SerializeField] public List<string> destructionEvents;

        /// <summary>
        /// The building's ID goes into the inherited objectID field; unitsInBuilding and
        /// noBuildingZoneSphere are not among the parameters.
        /// </summary>
        public SavedBuilding(string buildingID, string specificID, string customName, SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale, bool paused, List<SavedPopsInBuilding> popsInBuilding, List<DecorationData> decorations, List<string> destructionEvents) : base(position, rotation, scale)
        {
            this.objectID = buildingID;
            this.specificID = specificID;
            this.customName = customName;
            this.paused = paused;
            this.popsInBuilding = popsInBuilding;
            this.decorations = decorations;
            this.destructionEvents = destructionEvents;
        }
    }

    [System.Serializable]
    public class SavedLand : SavedObject
    {
        public SavedLand(string objectID, SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale) : base(position, rotation, scale)
        {
            this.objectID = objectID;
        }
    }

    /// <summary>
    /// The field defaults only hold until the constructor runs, because it overwrites health,
    /// worth, canRunOut and decorationIndexes.
    /// </summary>
    [System.Serializable]
    public class SavedMapResource : SavedObject
    {
        public int health = 0;
        public int worth = 2;
        public bool canRunOut = true;

        public List<DecorationData> decorationIndexes = new List<DecorationData>();


        public SavedMapResource(string objectID, SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale, int health, int worth, bool canRunOut, List<DecorationData> decorationIndexes) : base(position, rotation, scale)
        {
            this.objectID = objectID;
            this.health = health;
            this.worth = worth;
            // Replaces the initial empty list with the argument, which may be null.
            this.decorationIndexes = decorationIndexes;
            this.canRunOut = canRunOut;
        }
    }
    /// <summary>
    /// Stores its identifier in id, not objectID, so objectID stays null for trade harbors built
    /// through this constructor.
    /// </summary>
    [System.Serializable]
    public class SavedTradeHarbor : SavedObject
    {
        [SerializeField] public string id = "";

        public SavedTradeHarbor(string id, SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale) : base(position, rotation, scale)
        {
            this.id = id;
        }
    }
    [System.Serializable]
    public class SavedDecoration : SavedObject
    {
        public SavedDecoration(string objectID, SaveableVector3 position, SaveableQuaternion rotation, SaveableVector3 scale) : base(position, rotation, scale)
        {
            this.objectID = objectID;
        }
    }

    [System.Serializable]
    public class SavedPlayerResources
    {
        [SerializeField] public string resource;
        [SerializeField] public int amount;
        /// <summary>
        /// Not a constructor parameter, so it is false unless set afterwards.
        /// </summary>
        [SerializeField] public bool IsLocked;
        [SerializeField] public List<Modifier> modifiers;

        public SavedPlayerResources(string resource, int amount, List<Modifier> modifiers)
        {
            this.resource = resource;
            this.amount = amount;
            this.modifiers = modifiers;
        }
    }

    /// <summary>
    /// The six-argument constructor leaves invasionID as an empty string; the seven-argument one
    /// chains to it and then overwrites invasionID.
    /// </summary>
    [System.Serializable]
    public class SavedLocalEvent
    {
        public string id;
        public bool isEnabled;
        public int cooldown;
        public int turnStart;
        public int duration;
        public bool repeatable;
        public string invasionID = "";

        public SavedLocalEvent(string id, bool isEnabled, int cooldown, int turnStart, int duration, bool repeatable)
        {
            this.id = id;
            this.isEnabled = isEnabled;
            this.cooldown = cooldown;
            this.turnStart = turnStart;
            this.duration = duration;
            this.repeatable = repeatable;
        }

        public SavedLocalEvent(string id, bool isEnabled, int cooldown, int turnStart, int duration, bool repeatable, string invasionID) : this(id, isEnabled, cooldown, turnStart, duration, repeatable)
        {
            this.invasionID = invasionID;
        }
    }

    /// <summary>
    ///     Simple proxy classes because Unity can't serialize these built-in types.
    /// </summary>

    #region Unsupported structs

    [System.Serializable]
    public class SaveableVector3
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// A class rather than a struct, so passing one instance to several saved objects makes
        /// them share it.
        /// </summary>
        public SaveableVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    [System.Serializable]
    public class SaveableQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Components are stored exactly as given, with no normalisation.
        /// </summary>
        public SaveableQuaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    #endregion


    /// <summary>
    /// Custom level options are kept as strings that default to empty; lastInvasionTier starts at
    /// 1.
    /// </summary>
    [System.Serializable]
    public class CustomLevelSettings
    {
        public string islandSize = "";
        public string resRatios = "";
        public string presetChunks = "";
        public string presetTrade = "";
        public string presetResAmounts = "";
        public string presetWinter = "";
        public string enemySettings = "";

        public int lastInvasionTier = 1;
        public void SaveSettings()
        {

        }
    }
}
