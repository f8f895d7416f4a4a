using SoltaVex.BattleGame;
using SoltaVex.CardSystem;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Meta-progress save: cards, decks, heroes, tech tree, upgrades, used promo codes, map statistics
/// and gold, kept per user profile in one JSON file, persistentDataPath/Saves_Main.json. The
/// managers hold the live state; each Save call copies it into the current profile and writes the
/// file, and loading a profile puts it back into the managers.
/// </summary>
public class BaseSaveManager : MonoBehaviour
{
    /// <summary>
    /// A named save slot. Its data is read and written only by this manager.
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        public string DisplayName;
        [SerializeField] internal ProfileData Data = new ProfileData();
    }

    /// <summary>
    /// One profile's progress. Cards, heroes and upgrades are stored by ID.
    /// </summary>
    [Serializable]
    internal class ProfileData
    {
        public int Gold;
        public int PacksBought;
        public List<string> UnlockedCards = new List<string>();
        public List<string> ReplacedCards = new List<string>();
        public List<string> NewCards = new List<string>();
        public List<string> TechTreeCards = new List<string>();
        public List<string> Heroes = new List<string>();
        public List<DeckData> Decks = new List<DeckData>();
        public List<string> Upgrades = new List<string>();
        public List<UpgradeCount> EndlessUpgrades = new List<UpgradeCount>();
        public List<string> UsedCoupons = new List<string>();
        public List<MapStatData> MapStats = new List<MapStatData>();
    }

    /// <summary>
    /// Starting slots keep their places; an empty slot is stored as "".
    /// </summary>
    [Serializable]
    internal class DeckData
    {
        public string Guid;
        public string Name;
        public string Hero;
        public List<string> StartingCards = new List<string>();
        public List<string> Cards = new List<string>();
        public List<string> GlobalSkills = new List<string>();
    }

    /// <summary>
    /// An endless-mode upgrade and how many times it was bought (JsonUtility has no dictionaries).
    /// </summary>
    [Serializable]
    internal class UpgradeCount
    {
        public string ID;
        public int Amount;
    }

    /// <summary>
    /// JsonUtility cannot write TimeSpan, so times are kept in seconds.
    /// </summary>
    [Serializable]
    internal class MapStatData
    {
        public string MapID;
        public bool Completed;
        public double TotalSeconds;
        public double MaxSeconds;
        public List<string> CompletedNightmares = new List<string>();
    }

    [Serializable]
    private class SaveFile
    {
        public string LastAppVersion = "";
        public List<UserProfile> Profiles = new List<UserProfile>();
    }

    private const string FirstProfileName = "Main";

    public static BaseSaveManager Instance { get; private set; }

    public UserProfile CurrentProfile { get; private set; }

    public List<UserProfile> UserProfiles => save.Profiles;

    private SaveFile save;
    private string newProfileData; // The managers' state at boot, as JSON: the start of every new profile
    private bool loading;
    private bool menuRefreshPending;

    private static string SavePath => Path.Combine(Application.persistentDataPath, "Saves_Main.json");

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Loads after every boot manager has set up its lists in Awake, well before the main menu
    /// reads the gold.
    /// </summary>
    private void Start()
    {
        EnsureLoaded();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (Instance == this)
            Instance = null;
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Gold also changes without a save call (level-end gold, rerolls, cheats), so it is written
    /// whenever the menu loads. A pending load is announced there one frame later.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "MainMenu")
            return;

        EnsureLoaded();
        Save();
        if (menuRefreshPending)
            StartCoroutine(RefreshMenu());
    }

    /// <summary>
    /// Waits a frame so the menu's Start has subscribed. The version counts as seen only after
    /// the listeners ran, so new patch notes show once.
    /// </summary>
    private IEnumerator RefreshMenu()
    {
        yield return null;
        menuRefreshPending = false;
        ActionsManager.instance.Game.CallOnSaveLoaded();
        save.LastAppVersion = GetCurrentAppVersion();
        Write();
    }

    /// <summary>
    /// Reads the file once and loads the profile used last (Strings.PlayerPrefs.LastProfile). The
    /// first start makes a profile from the managers' current state.
    /// </summary>
    private void EnsureLoaded()
    {
        if (save != null)
            return;

        newProfileData = JsonUtility.ToJson(Capture(new ProfileData()));
        save = File.Exists(SavePath) ? JsonUtility.FromJson<SaveFile>(File.ReadAllText(SavePath)) : new SaveFile();
        string last = PlayerPrefs.GetString(Strings.PlayerPrefs.LastProfile, "");
        Load(UserProfiles.FirstOrDefault(p => p.DisplayName == last) ?? UserProfiles.FirstOrDefault() ?? AddProfile(FirstProfileName));

        // Deck names, heroes, skills, new and deleted decks reach no Save call, only these events.
        var deckBuilding = ActionsManager.instance.DeckBuilding;
        deckBuilding.OnDeckCreatedCallback += OnDeckChanged;
        deckBuilding.OnDeckDestroyedCallback += OnDeckChanged;
        deckBuilding.OnDeckNameChangedCallback += OnDeckChanged;
        deckBuilding.OnHeroAddedToDeckCallback += OnDeckChanged;
        deckBuilding.OnGlobalSkillChangedInDeckCallback += OnDeckChanged;
        deckBuilding.OnCardAddedToDeckCallback += OnDeckChanged;
        deckBuilding.OnCardRemovedFromDeckCallback += OnDeckChanged;
        deckBuilding.OnCardAddedToDeckStartingHandCallback += OnDeckChanged;
        deckBuilding.OnCardRemovedFromDeckStartingHandCallback += OnDeckChanged;
    }

    private void OnDeckChanged(Deck deck) => Save();

    private void OnDeckChanged(Deck deck, Card card) => Save();

    private void OnDeckChanged(Deck deck, string heroId) => Save();

    #region Profiles

    /// <summary>
    /// Adds a profile starting from the boot state; it becomes current only through SwitchProfile.
    /// </summary>
    public void SaveProfile(string displayName)
    {
        if (UserProfiles.Any(p => p.DisplayName == displayName))
            return;

        AddProfile(displayName);
        Write();
    }

    /// <summary>
    /// Saves the current profile, then loads the given one. Both UI callers pass false and reload
    /// "MainMenu" themselves.
    /// </summary>
    public void SwitchProfile(UserProfile profile, bool reloadMenu)
    {
        Save();
        Load(profile);
        ActionsManager.instance.Game.CallOnOnProfileChange();

        if (reloadMenu)
            SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Deleting the current profile loads the first one left, or a new one when none is left.
    /// </summary>
    public void DeleteProfile(string displayName)
    {
        UserProfile profile = UserProfiles.FirstOrDefault(p => p.DisplayName == displayName);
        if (profile == null)
            return;

        UserProfiles.Remove(profile);
        if (profile == CurrentProfile)
            Load(UserProfiles.FirstOrDefault() ?? AddProfile(FirstProfileName));
        else
            Write();
    }

    private UserProfile AddProfile(string displayName)
    {
        UserProfile profile = new UserProfile { DisplayName = displayName, Data = JsonUtility.FromJson<ProfileData>(newProfileData) };
        UserProfiles.Add(profile);
        return profile;
    }

    /// <summary>
    /// If the managers throw half way, loading stays set and nothing is written over the file.
    /// </summary>
    private void Load(UserProfile profile)
    {
        CurrentProfile = profile;
        PlayerPrefs.SetString(Strings.PlayerPrefs.LastProfile, profile.DisplayName);

        loading = true;
        Restore(profile.Data);
        loading = false;

        // Writes what the checks on load repaired.
        Save();
        menuRefreshPending = true;
        ActionsManager.instance.Game.CallOnSaveLoaded();
    }

    #endregion

    #region Save calls

    /// <summary>
    /// The lists are the deck's own, so the deck is written from CardsManager.GetDecks with the
    /// rest of the profile.
    /// </summary>
    public void SaveDeck(List<Card> cards, string deckGuid, string listName, List<string> globalSkills) => Save();

    public void SaveCards() => Save();

    public void SaveTechTreeCards() => Save();

    /// <summary>
    /// packsBought is CardsManager.PackOfCardsBuyed, which the profile is written from.
    /// </summary>
    public void SavePurchases(int packsBought) => Save();

    /// <summary>
    /// The hero panel leaves the payment to this call: the hero is unlocked for its gold cost here.
    /// </summary>
    public void SaveHeroUnlock(string heroId)
    {
        CardsManager.instance.UnlockHero(heroId, true);
        Save();
    }

    /// <summary>
    /// PromoCodesManager has no way to read its used codes, so they are collected here.
    /// </summary>
    public void SaveUsedCoupon(string code)
    {
        if (!CurrentProfile.Data.UsedCoupons.Contains(code))
            CurrentProfile.Data.UsedCoupons.Add(code);
        Save();
    }

    public void SaveUpgrades() => Save();

    public void SaveEndlessModeUpgrades() => Save();

    /// <summary>
    /// UpgradesManager has already cleared the counts and refunded the gold; both are written.
    /// </summary>
    public void ClearEndlessModeUpgrades() => Save();

    /// <summary>
    /// Map statistics are saved only through this call (mod maps skip it), never from
    /// MapStatistics as a whole.
    /// </summary>
    public void SetMapStat(MapStat stat)
    {
        List<MapStatData> stats = CurrentProfile.Data.MapStats;
        stats.RemoveAll(s => s.MapID == stat.MapID);
        stats.Add(new MapStatData
        {
            MapID = stat.MapID,
            Completed = stat.Completed,
            TotalSeconds = stat.TotalTimePlayed.TotalSeconds,
            MaxSeconds = stat.MaxTimePlayed.TotalSeconds,
            CompletedNightmares = new List<string>(stat.CompletedNightmares)
        });
        Save();
    }

    public string GetCurrentAppVersion() => Application.version;

    /// <summary>
    /// The version that last showed the main menu; shared by all profiles.
    /// </summary>
    public string GetLastAppVersion() => save.LastAppVersion;

    #endregion

    #region Managers

    private void Save()
    {
        if (save == null || loading)
            return;

        Capture(CurrentProfile.Data);
        Write();
    }

    private void Write()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(save, true));
    }

    /// <summary>
    /// Copies everything but map statistics and used codes, which come only through their calls.
    /// </summary>
    private ProfileData Capture(ProfileData data)
    {
        CardsManager cards = CardsManager.instance;
        data.Gold = ResourcesManager.instance.GetGoldAmount();
        data.PacksBought = cards.PackOfCardsBuyed;
        data.UnlockedCards = Ids(cards.GetUnlockedCards);
        data.ReplacedCards = Ids(cards.GetReplacedCards);
        data.NewCards = new List<string>(cards.NewCards);
        data.TechTreeCards = Ids(cards.GetTechTreeCards);
        data.Heroes = cards.Heroes.Where(cards.HasUnlockedhero).Select(h => h.ID).ToList();
        data.Decks = cards.GetDecks.Select(deck => new DeckData
        {
            Guid = deck.Guid,
            Name = deck.Name,
            Hero = deck.Hero != null ? deck.Hero.ID : "",
            StartingCards = deck.StartingCards.Select(c => c != null ? c.ID : "").ToList(),
            Cards = Ids(deck.Cards),
            GlobalSkills = deck.GlobalSkills.Select(s => s ?? "").ToList()
        }).ToList();
        data.Upgrades = new List<string>(UpgradesManager.instance.UnlockedUpgrades);
        data.EndlessUpgrades = UpgradesManager.instance.UnlockedEndlessModeUpgrades.Select(p => new UpgradeCount { ID = p.Key, Amount = p.Value }).ToList();
        return data;
    }

    /// <summary>
    /// Replaces the managers' state with the profile's. IDs no longer in the game are dropped;
    /// upgrades are not bought again (their tech-tree cards are saved as they are).
    /// </summary>
    private void Restore(ProfileData data)
    {
        CardsManager cards = CardsManager.instance;
        cards.ClearSave();
        cards.ClearDecks();
        foreach (Card card in FindCards(data.UnlockedCards))
            cards.AddAvailableCards(card);
        foreach (Card card in FindCards(data.ReplacedCards))
            cards.AddReplacedCard(card);
        cards.GetTechTreeCards.AddRange(FindCards(data.TechTreeCards));
        cards.NewCards.AddRange(data.NewCards);
        cards.PackOfCardsBuyed = data.PacksBought;
        foreach (string id in data.Heroes.Where(id => cards.Heroes.Any(h => h.ID == id)))
            cards.UnlockHero(id);

        foreach (DeckData saved in data.Decks)
        {
            Deck deck = new Deck
            {
                Guid = saved.Guid,
                Name = saved.Name,
                Hero = cards.Heroes.FirstOrDefault(h => h.ID == saved.Hero),
                StartingCards = saved.StartingCards.Select(FindCard).ToList(),
                Cards = FindCards(saved.Cards),
                GlobalSkills = new List<string>(saved.GlobalSkills)
            };
            if (deck.GlobalSkills.Count < 5)
                deck.SetUpGlobalSkills();
            cards.AddDeck(deck);
        }

        // Repairs for saves of older versions.
        cards.ValidateCards();
        cards.SortUnlockedCards();
        foreach (Deck deck in cards.GetDecks)
            cards.ValidateCardsTierInDeck(deck);

        UpgradesManager upgrades = UpgradesManager.instance;
        upgrades.ClearUpgrades();
        upgrades.UnlockedUpgrades.AddRange(data.Upgrades);
        foreach (UpgradeCount count in data.EndlessUpgrades)
            upgrades.UnlockedEndlessModeUpgrades[count.ID] = count.Amount;

        if (PromoCodesManager.Instance != null)
            PromoCodesManager.Instance.SetupUsedCodes(data.UsedCoupons);

        List<MapStat> stats = GameplayManager.instance.mapStatistics.MapStats;
        stats.Clear();
        stats.AddRange(data.MapStats.Select(s => new MapStat(s.MapID)
        {
            Completed = s.Completed,
            TotalTimePlayed = TimeSpan.FromSeconds(s.TotalSeconds),
            MaxTimePlayed = TimeSpan.FromSeconds(s.MaxSeconds),
            CompletedNightmares = new List<string>(s.CompletedNightmares)
        }));

        ResourcesManager.instance.SetGold(data.Gold);
    }

    private static List<string> Ids(List<Card> cards) => cards.Where(c => c != null).Select(c => c.ID).ToList();

    private static Card FindCard(string id) => string.IsNullOrEmpty(id) ? null : CardsManager.instance.GetAllCards.FirstOrDefault(c => c.ID == id);

    private static List<Card> FindCards(List<string> ids) => ids.Select(FindCard).Where(c => c != null).ToList();

    #endregion
}
