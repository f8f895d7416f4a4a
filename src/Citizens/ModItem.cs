/*
 * Serializable description of a Steam Workshop upload, read by WorkshopSupport when creating an
 * item and when serializing to JSON.
 */
using System;
using System.Collections.Generic;
using HeathenEngineering.SteamworksIntegration;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SoltaVex.Citizens;

[Serializable]
public class ModItem
{
	public string Title;

	public string Description;

	public string ContentFolder;

	public string PreviewImageFile;

	public string MetaData;

	public List<string> Tags;

	public List<WorkshopItemKeyValueTag> ValueTags;
}
