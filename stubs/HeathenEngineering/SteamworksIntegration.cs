// Stand-in for HeathenEngineering.SteamworksIntegration (Steam toolkit): achievements, stats, users, workshop data and queries.
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

namespace HeathenEngineering.SteamworksIntegration
{
    /// <summary>The achievements and stats of the game; the host's content fills the lists.</summary>
    public static class SteamSettings
    {
        public static List<AchievementObject> Achievements { get; } = new List<AchievementObject>();
        public static List<StatObject> Stats { get; } = new List<StatObject>();
    }

    /// <summary>One achievement, kept for the run.</summary>
    public class AchievementObject : ScriptableObject
    {
        public string Id;

        public bool IsAchieved { get; private set; }

        public void Unlock()
        {
            IsAchieved = true;
        }

        public void Store()
        {
            Debug.Log("Steam: achievement " + Id + (IsAchieved ? " unlocked" : " locked") + " stored");
        }
    }

    /// <summary>One stat (int or float), kept for the run.</summary>
    public class StatObject : ScriptableObject
    {
        public string statName;
        private double value;

        public void SetIntStat(int v) => value = v;

        public void SetFloatStat(float v) => value = v;

        public int GetIntValue() => (int)value;

        public float GetFloatValue() => (float)value;

        public void StoreStats()
        {
            Debug.Log("Steam: stat " + statName + " = " + value + " stored");
        }
    }

    /// <summary>A Steam user; Me is the one local user.</summary>
    public struct UserData
    {
        public static UserData Me => new UserData { SteamId = SteamLocal.UserId };

        public ulong SteamId { get; private set; }
    }

    /// <summary>A Steam application; Me is this game.</summary>
    public struct AppData
    {
        public static AppData Me => new AppData();
    }

    /// <summary>A key-value tag of a workshop item.</summary>
    [Serializable]
    public struct WorkshopItemKeyValueTag
    {
    }

    /// <summary>A preview file of a workshop item.</summary>
    public struct WorkshopItemPreviewFile
    {
        public string source;
        public EItemPreviewType type;
    }

    /// <summary>Everything needed to create a workshop item.</summary>
    public struct WorkshopItemData
    {
        public AppId_t appId;
        public string title;
        public string description;
        public string contentFolder;
        public string previewImageFile;
        public string metadata;
        public WorkshopItemPreviewFile[] previewFiles;
        public string[] tags;
    }

    /// <summary>Outcome of creating a workshop item: the create step and the update that fills it.</summary>
    public struct WorkshopItemDataCreateStatus
    {
        public bool hasError;
        public string errorMessage;
        public CreateItemResult_t? createItemResult;
        public SubmitItemUpdateResult_t? submitItemUpdateResult;
        public PublishedFileId_t? ugcFileId;
    }

    /// <summary>A workshop item as a query returns it.</summary>
    public class WorkshopItem
    {
        public PublishedFileId_t FileId;
        public string FolderPath;
        public int FileSize;
        public string Title;
        public string Description;
        public ulong Owner;
        public string metadata;
    }

    /// <summary>A query of the local user's subscribed workshop items, newest update first.</summary>
    public class UgcQuery
    {
        private bool longDescription;
        private bool returnMetadata;

        public List<WorkshopItem> ResultsList { get; } = new List<WorkshopItem>();

        public static UgcQuery Create(UserData user, EUserUGCList list, EUGCMatchingUGCType type, EUserUGCListSortOrder order, AppData creator, AppData consumer)
        {
            return new UgcQuery();
        }

        public void SetReturnLongDescription(bool value) => longDescription = value;

        public void SetReturnMetadata(bool value) => returnMetadata = value;

        /// <summary>Reads the subscribed items and calls back on a later frame.</summary>
        public void Execute(Action<UgcQuery> callback)
        {
            SteamCallbacks.Enqueue(() =>
            {
                ResultsList.Clear();
                foreach (var (id, item) in WorkshopStore.All().Where(p => p.Item2.subscribed).OrderByDescending(p => p.Item2.updated))
                {
                    string description = item.description ?? "";
                    ResultsList.Add(new WorkshopItem
                    {
                        FileId = new PublishedFileId_t(id),
                        FolderPath = WorkshopStore.ContentPath(id),
                        FileSize = WorkshopStore.ContentSize(id),
                        Title = item.title,
                        Description = longDescription || description.Length <= 255 ? description : description.Substring(0, 255),
                        Owner = SteamLocal.UserId,
                        metadata = returnMetadata ? item.metadata : "",
                    });
                }
                callback?.Invoke(this);
            });
        }
    }
}
