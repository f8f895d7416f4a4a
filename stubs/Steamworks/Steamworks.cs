// Stand-in for Steamworks.NET (Steam client API): the ids, results, enums and overlay calls the game names.
using UnityEngine;

namespace Steamworks
{
    /// <summary>Overlay calls; the stand-in logs what the overlay would open.</summary>
    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            Debug.Log("Steam overlay: would open web page " + pchURL);
        }

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            Debug.Log("Steam overlay: would open the store page of app " + nAppID.m_AppId + " (" + eFlag + ")");
        }
    }

    /// <summary>An application id.</summary>
    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    /// <summary>A workshop item id; 0 for none.</summary>
    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value)
        {
            m_PublishedFileId = value;
        }

        public override bool Equals(object obj) => obj is PublishedFileId_t other && other.m_PublishedFileId == m_PublishedFileId;

        public override int GetHashCode() => m_PublishedFileId.GetHashCode();

        public static bool operator ==(PublishedFileId_t a, PublishedFileId_t b) => a.m_PublishedFileId == b.m_PublishedFileId;

        public static bool operator !=(PublishedFileId_t a, PublishedFileId_t b) => a.m_PublishedFileId != b.m_PublishedFileId;
    }

    /// <summary>The handle of a workshop item update in progress.</summary>
    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value)
        {
            m_UGCUpdateHandle = value;
        }
    }

    /// <summary>Result of a workshop item download.</summary>
    public struct DownloadItemResult_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
    }

    /// <summary>Result of a workshop item creation.</summary>
    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    /// <summary>Result of a workshop item update.</summary>
    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    /// <summary>Result of a subscription.</summary>
    public struct RemoteStorageSubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    /// <summary>Result of an unsubscription.</summary>
    public struct RemoteStorageUnsubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    /// <summary>Steam result codes (values as in Steam).</summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultFileNotFound = 9,
    }

    /// <summary>State of a workshop item update.</summary>
    public enum EItemUpdateStatus
    {
        k_EItemUpdateStatusInvalid = 0,
        k_EItemUpdateStatusPreparingConfig = 1,
        k_EItemUpdateStatusCommittingChanges = 5,
    }

    /// <summary>Kind of a workshop preview file.</summary>
    public enum EItemPreviewType
    {
        k_EItemPreviewType_Image = 0,
    }

    /// <summary>Which list of the user's workshop items a query reads.</summary>
    public enum EUserUGCList
    {
        k_EUserUGCList_Subscribed = 6,
    }

    /// <summary>Which kind of workshop items a query matches.</summary>
    public enum EUGCMatchingUGCType
    {
        k_EUGCMatchingUGCType_Items_ReadyToUse = 2,
    }

    /// <summary>Order of a user list query.</summary>
    public enum EUserUGCListSortOrder
    {
        k_EUserUGCListSortOrder_LastUpdatedDesc = 3,
    }

    /// <summary>Store overlay options.</summary>
    public enum EOverlayToStoreFlag
    {
        k_EOverlayToStoreFlag_None = 0,
    }
}
