// Stand-in for HeathenEngineering.SteamworksIntegration.API (Steam toolkit): app, friends, stats and workshop clients over the local service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;

namespace HeathenEngineering.SteamworksIntegration.API
{
    /// <summary>This game and its owner.</summary>
    public static class App
    {
        /// <summary>The client side of the app API.</summary>
        public static class Client
        {
            public static AppId_t Id => new AppId_t(SteamLocal.AppId);
            public static UserData Owner => UserData.Me;
        }
    }

    /// <summary>Friends and presence.</summary>
    public static class Friends
    {
        /// <summary>The client side of the friends API.</summary>
        public static class Client
        {
            public static void SetRichPresence(string key, string value)
            {
                // This only writes the pair to the Unity log and stores nothing. Steam, by
                // contrast, sets the user's rich presence for friends to see.
                Debug.Log("Steam: rich presence " + key + " = " + value);
            }
        }
    }

    /// <summary>Stats and achievements.</summary>
    public static class StatsAndAchievements
    {
        /// <summary>The client side of the stats API.</summary>
        public static class Client
        {
            /// <summary>The stats are local, so this only lists their current values.</summary>
            public static void RequestCurrentStats()
            {
                Debug.Log("Steam: current stats: " + string.Join(", ", SteamSettings.Stats.Select(s => s.statName + " = " + s.GetFloatValue())));
            }
        }
    }

    /// <summary>The workshop, kept in a local folder (see README).</summary>
    public static class UserGeneratedContent
    {
        /// <summary>The client side of the workshop API; results arrive on a later frame.</summary>
        public static class Client
        {
            private class Update
            {
                public ulong id;
                public string title, description, preview, metadata, content;
                public bool submitted;
            }

            private static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
            private static ulong nextHandle;

            public static UnityEvent<DownloadItemResult_t> EventItemDownloaded { get; } = new UnityEvent<DownloadItemResult_t>();

            /// <summary>The content is already local: reports the item (found or not) through EventItemDownloaded.</summary>
            public static bool DownloadItem(PublishedFileId_t id, bool highPriority)
            {
                bool found = WorkshopStore.Read(id.m_PublishedFileId) != null;
                SteamCallbacks.Enqueue(() => EventItemDownloaded.Invoke(new DownloadItemResult_t
                {
                    m_nPublishedFileId = id,
                    m_eResult = found ? EResult.k_EResultOK : EResult.k_EResultFileNotFound,
                }));
                return found;
            }

            public static uint GetNumSubscribedItems() => (uint)WorkshopStore.All().Count(p => p.Item2.subscribed);

            public static uint GetSubscribedItems(PublishedFileId_t[] ids, uint max)
            {
                uint n = 0;
                foreach (var (id, item) in WorkshopStore.All().Where(p => p.Item2.subscribed))
                {
                    if (n >= max || n >= ids.Length)
                    {
                        break;
                    }
                    ids[n++] = new PublishedFileId_t(id);
                }
                return n;
            }

            public static void SubscribeItem(PublishedFileId_t id, Action<RemoteStorageSubscribePublishedFileResult_t, bool> callback)
            {
                SteamCallbacks.Enqueue(() =>
                {
                    EResult result = SetSubscribed(id.m_PublishedFileId, true);
                    callback?.Invoke(new RemoteStorageSubscribePublishedFileResult_t { m_eResult = result, m_nPublishedFileId = id }, false);
                });
            }

            public static void UnsubscribeItem(PublishedFileId_t id, Action<RemoteStorageUnsubscribePublishedFileResult_t, bool> callback)
            {
                SteamCallbacks.Enqueue(() =>
                {
                    EResult result = SetSubscribed(id.m_PublishedFileId, false);
                    callback?.Invoke(new RemoteStorageUnsubscribePublishedFileResult_t { m_eResult = result, m_nPublishedFileId = id }, false);
                });
            }

            public static UGCUpdateHandle_t StartItemUpdate(AppId_t app, PublishedFileId_t id)
            {
                updates[++nextHandle] = new Update { id = id.m_PublishedFileId };
                return new UGCUpdateHandle_t(nextHandle);
            }

            public static bool SetItemTitle(UGCUpdateHandle_t handle, string title) => Edit(handle, u => u.title = title);

            public static bool SetItemDescription(UGCUpdateHandle_t handle, string description) => Edit(handle, u => u.description = description);

            public static bool SetItemPreview(UGCUpdateHandle_t handle, string previewFile) => Edit(handle, u => u.preview = previewFile);

            public static bool SetItemMetadata(UGCUpdateHandle_t handle, string metadata) => Edit(handle, u => u.metadata = metadata);

            public static bool SetItemContent(UGCUpdateHandle_t handle, string contentFolder) => Edit(handle, u => u.content = contentFolder);

            /// <summary>Applies the update on a later frame and reports the result.</summary>
            public static void SubmitItemUpdate(UGCUpdateHandle_t handle, string changeNote, Action<SubmitItemUpdateResult_t, bool> callback)
            {
                if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update))
                {
                    SteamCallbacks.Enqueue(() => callback?.Invoke(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFail }, false));
                    return;
                }
                update.submitted = true;
                SteamCallbacks.Enqueue(() =>
                {
                    updates.Remove(handle.m_UGCUpdateHandle);
                    EResult result = Apply(update);
                    callback?.Invoke(new SubmitItemUpdateResult_t { m_eResult = result, m_nPublishedFileId = new PublishedFileId_t(update.id) }, false);
                });
            }

            public static EItemUpdateStatus GetItemUpdateProgress(UGCUpdateHandle_t handle, out float progress)
            {
                // Progress is always 0 here, and the status is only PreparingConfig before submit
                // and CommittingChanges after it, becoming Invalid once the queued submit has run.
                // Steam's own call also passes through upload stages and reports how far the
                // upload has got.
                progress = 0f;
                if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update))
                {
                    return EItemUpdateStatus.k_EItemUpdateStatusInvalid;
                }
                return update.submitted ? EItemUpdateStatus.k_EItemUpdateStatusCommittingChanges : EItemUpdateStatus.k_EItemUpdateStatusPreparingConfig;
            }

            /// <summary>Creates a new item and fills it from the data on a later frame.</summary>
            public static void CreateItem(WorkshopItemData data, Action<WorkshopItemDataCreateStatus> callback)
            {
                SteamCallbacks.Enqueue(() =>
                {
                    ulong id = WorkshopStore.Create();
                    var fileId = new PublishedFileId_t(id);
                    EResult result = Apply(new Update
                    {
                        id = id,
                        title = data.title,
                        description = data.description,
                        preview = data.previewImageFile,
                        metadata = data.metadata,
                        content = data.contentFolder,
                    });
                    callback?.Invoke(new WorkshopItemDataCreateStatus
                    {
                        hasError = result != EResult.k_EResultOK,
                        errorMessage = result == EResult.k_EResultOK ? null : "Item " + id + " created but its update failed: " + result,
                        createItemResult = new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = fileId },
                        submitItemUpdateResult = new SubmitItemUpdateResult_t { m_eResult = result, m_nPublishedFileId = fileId },
                        ugcFileId = fileId,
                    });
                });
            }

            private static bool Edit(UGCUpdateHandle_t handle, Action<Update> edit)
            {
                if (!updates.TryGetValue(handle.m_UGCUpdateHandle, out Update update) || update.submitted)
                {
                    return false;
                }
                edit(update);
                return true;
            }

            private static EResult SetSubscribed(ulong id, bool subscribed)
            {
                WorkshopStore.ItemFile item = WorkshopStore.Read(id);
                if (item == null)
                {
                    return EResult.k_EResultFileNotFound;
                }
                item.subscribed = subscribed;
                WorkshopStore.Write(id, item);
                return EResult.k_EResultOK;
            }

            private static EResult Apply(Update update)
            {
                WorkshopStore.ItemFile item = WorkshopStore.Read(update.id);
                if (item == null || (update.content != null && !Directory.Exists(update.content)))
                {
                    return EResult.k_EResultFileNotFound;
                }
                if (update.content != null)
                {
                    WorkshopStore.CopyContent(update.id, update.content);
                }
                item.title = update.title ?? item.title;
                item.description = update.description ?? item.description;
                item.preview = update.preview ?? item.preview;
                item.metadata = update.metadata ?? item.metadata;
                item.updated = DateTime.UtcNow;
                WorkshopStore.Write(update.id, item);
                Debug.Log("Steam workshop: item " + update.id + " \"" + item.title + "\" updated");
                return EResult.k_EResultOK;
            }
        }
    }
}
