/*
 * Records each installed mod, whether from the Steam Workshop or a local folder, with its Workshop
 * ID, owner, texts, metadata and path. The four Loaded flags are set by ModManager's loaders, and
 * local mods keep a default PublishedId. ModUpdate pairs a mod with flags choosing which of its
 * title, description, content folder and preview image an update changes.
 */
using HeathenEngineering.SteamworksIntegration.API;
using Steamworks;
using System;
using System.IO;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class Mod
    {
        //Steam properties
        public bool Active = true;
        public bool IsOwnedByUser = false;
        public ulong Owner = 0;
        public PublishedFileId_t PublishedId;
        public string Title;
        public string Description;
        public string MetaData = "";
        public string Path;
        public int Size = 0;
        public bool IsLocal;

        public bool SoundLibraryLoaded;
        public bool ImageLibraryLoaded;
        public bool UnitsLoaded;
        public bool UnitPrefabsLoaded;

        public Mod(PublishedFileId_t publishedId, string path)
        {
            this.PublishedId = publishedId;
            this.Path = path;
        }
    }

    [Serializable]
    public class ModUpdate
    {
        public Mod Mod;
        public bool UpdateTitle = false;
        public bool UpdateDescription = false;
        public bool UpdateContentFolder = false;
        public bool UpdatePreviewImage = false;
        public string UpdatedImagePath;
    }
}
