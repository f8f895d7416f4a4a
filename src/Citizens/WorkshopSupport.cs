/*
 * Handles Steam Workshop items through the Steamworks UGC client: uploading new mods, updating
 * existing ones and unsubscribing. Each upload or update writes a fresh GUID both to a metaData
 * file in the mod's folder and to the item's metadata. Results arrive through callbacks that
 * report status to the UI via ActionsManager and restart ModManager after subscription changes.
 * Update progress is polled every 0.1 seconds, using the handle kept in currentHandle, until the
 * submit callback stops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HeathenEngineering.SteamworksIntegration;
using HeathenEngineering.SteamworksIntegration.API;
using SoltaVex.Citizens.Managers.SoundManager;
using Steamworks;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UserGeneratedContentAPI = HeathenEngineering.SteamworksIntegration.API.UserGeneratedContent;

namespace SoltaVex.Citizens;

public class WorkshopSupport : MonoBehaviour
{
	public ModItem MyModItem;

	/// <summary>
	/// Holds the last JSON written by SerializeMod.
	/// </summary>
	public string output;

	/// <summary>
	/// Carries the removed mod from UnsubscribeComplete to the delayed UI notice, then is cleared.
	/// </summary>
	private Mod lastUnsubbedMod;

	private UGCUpdateHandle_t currentHandle;

	public void SerializeMod(ModItem mod)
	{
		output = JsonUtility.ToJson(mod);
	}

	public void GetSubbedItemsList()
	{
		uint numSubscribedItems = UserGeneratedContentAPI.Client.GetNumSubscribedItems();
		UserGeneratedContentAPI.Client.GetSubscribedItems(new PublishedFileId_t[(int)numSubscribedItems], numSubscribedItems);
	}

	public void Unsubscribe(Mod mod)
	{
		UserGeneratedContentAPI.Client.UnsubscribeItem(mod.PublishedId, UnsubscribeComplete);
	}

	private void UnsubscribeComplete(RemoteStorageUnsubscribePublishedFileResult_t result, bool ioFailure)
	{
		// Matches the unsubscribed file ID against installed mods; if none matches, no reload or
		// notice follows.
		lastUnsubbedMod = ModManager.instance.InstalledItems.FirstOrDefault((Mod n) => n.PublishedId == result.m_nPublishedFileId);
		if (lastUnsubbedMod != null)
		{
			ModManager.instance.InstalledItems.Remove(lastUnsubbedMod);
			ModManager.instance.ModStart();
			// The UI hears of the removal 0.3 seconds after ModStart; the string must match the
			// wrapper method's name.
			Invoke("CallOnModUnsubscribeCompleteWrapper", 0.3f);
		}
	}

	private void CallOnModUnsubscribeCompleteWrapper()
	{
		ActionsManager.instance.Ui.CallOnModUnsubscribeComplete(lastUnsubbedMod);
		lastUnsubbedMod = null;
	}

	public void UpdateMod(ModUpdate modUpdate)
	{
		ActionsManager.instance.Ui.CallOnModUploadStatusChanged("Updating...");
		UGCUpdateHandle_t handle = UserGeneratedContentAPI.Client.StartItemUpdate(App.Client.Id, modUpdate.Mod.PublishedId);
		currentHandle = handle;
		if (modUpdate.UpdateDescription)
		{
			UserGeneratedContentAPI.Client.SetItemDescription(handle, modUpdate.Mod.Description);
		}
		if (modUpdate.UpdateTitle)
		{
			UserGeneratedContentAPI.Client.SetItemTitle(handle, modUpdate.Mod.Title);
		}
		if (modUpdate.UpdatePreviewImage)
		{
			UserGeneratedContentAPI.Client.SetItemPreview(handle, modUpdate.UpdatedImagePath);
		}
		// The same GUID goes to the local metaData file and to the item metadata; both steps are
		// skipped when the mod folder is missing.
		string metadata = Guid.NewGuid().ToString();
		if (Directory.Exists(modUpdate.Mod.Path))
		{
			File.WriteAllText(Path.Combine(new DirectoryInfo(modUpdate.Mod.Path).FullName, "metaData"), metadata);
			UserGeneratedContentAPI.Client.SetItemMetadata(handle, metadata);
		}
		if (modUpdate.UpdateContentFolder)
		{
			UserGeneratedContentAPI.Client.SetItemContent(handle, modUpdate.Mod.Path);
		}
		// Polling starts before submission and stops only in UpdateComplete.
		InvokeRepeating("UpdateItemProgress", 0.1f, 0.1f);
		UserGeneratedContentAPI.Client.SubmitItemUpdate(handle, "", UpdateComplete);
	}

	private void UpdateItemProgress()
	{
		float progress = 0f;
		EItemUpdateStatus itemUpdateProgress = UserGeneratedContentAPI.Client.GetItemUpdateProgress(currentHandle, out progress);
		ActionsManager.instance.Ui.CallOnModUpdateProgressChanged(progress, itemUpdateProgress);
	}

	/// <summary>
	/// Reports the Steam result code as its enum name, for example k_EResultOK on success.
	/// </summary>
	private void UpdateComplete(SubmitItemUpdateResult_t result, bool ioFailure)
	{
		CancelInvoke("UpdateItemProgress");
		ActionsManager.instance.Ui.CallOnModUploadStatusChanged(result.m_eResult.ToString());
	}

	public void UploadMod(ModItem mod)
	{
		ActionsManager.instance.Ui.CallOnModUploadStatusChanged("Uploading...");
		string metadata = Guid.NewGuid().ToString();
		// The file is written first, so it is already in the folder whose content is handed to
		// CreateItem.
		if (Directory.Exists(mod.ContentFolder))
		{
			File.WriteAllText(Path.Combine(new DirectoryInfo(mod.ContentFolder).FullName, "metaData"), metadata);
		}
		// Tags must not be null, because ToArray is called on it.
		UserGeneratedContentAPI.Client.CreateItem(new WorkshopItemData
		{
			appId = App.Client.Id,
			title = mod.Title,
			description = mod.Description,
			contentFolder = mod.ContentFolder,
			previewImageFile = mod.PreviewImageFile,
			metadata = metadata,
			previewFiles = new WorkshopItemPreviewFile[1]
			{
				new WorkshopItemPreviewFile
				{
					source = mod.PreviewImageFile,
					type = EItemPreviewType.k_EItemPreviewType_Image
				}
			},
			tags = mod.Tags.ToArray()
		}, delegate(WorkshopItemDataCreateStatus result)
		{
			if (result.hasError)
			{
				ActionsManager.instance.Ui.CallOnModUploadStatusChanged(result.errorMessage);
				ActionsManager.instance.Ui.CallOnModUploadFinished(false);
				// After reporting the failure, logs whether creation succeeded and the later
				// update failed, or whether creation itself failed.
				if (result.createItemResult.HasValue && result.createItemResult.Value.m_eResult == EResult.k_EResultOK)
				{
					if (!result.submitItemUpdateResult.HasValue || result.submitItemUpdateResult.Value.m_eResult != EResult.k_EResultOK)
					{
						Debug.Log("The issue was in update " + result.submitItemUpdateResult?.m_eResult);
					}
				}
				else
				{
					Debug.Log("The issue was in create " + result.createItemResult?.m_eResult);
				}
			}
			else
			{
				// A successful upload subscribes the uploader to the new item; SubscribeItem then
				// reloads mods.
				UserGeneratedContentAPI.Client.SubscribeItem(result.ugcFileId.Value, SubscribeItem);
				ActionsManager.instance.Ui.CallOnModUploadStatusChanged("Success!");
				ActionsManager.instance.Ui.CallOnModUploadFinished(true);
			}
		});
	}

	private void SubscribeItem(RemoteStorageSubscribePublishedFileResult_t result, bool ioFailure)
	{
		ModManager.instance.ModStart();
		ActionsManager.instance.Ui.CallOnModSubscribedComplete(result, ioFailure);
	}

	/// <summary>
	/// These upload and serialize helpers use the MyModItem set on the component.
	/// </summary>
	private void DebugUploadMod()
	{
		UploadMod(MyModItem);
	}

	private void DebugSerializeMod()
	{
		SerializeMod(MyModItem);
	}
}
