/*
 * Describes one playable mod scenario: its mod, target map, folder holding Waves.json, display
 * texts and optional image.
 */
using System;
using UnityEngine;
using System.IO;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class MissionMod
    {
        public string MissionName;
        public string MissionDescription;
        public DirectoryInfo MapFolder;
        public MapObject MapObject;
        public Mod Mod;
        public Sprite MissionImage;
    }
}
