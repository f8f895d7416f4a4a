/*
 * Builds game objects by hand without a boot: an iniParser saved and read back through the folder
 * in CITIZENS_DATA, a CameraController rig, and a SpatialGrid. The rig and the grid are driven
 * after EngineLoop.Reset.
 */
using System.IO;
using SoltaVex.Citizens;
using SoltaVex.Citizens.ExternalAssets;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules of the game's classes that were missing and are now written: the ini files, the
    /// camera rig's limits and the flags' range grid.
    /// </summary>
    public class OwnClassesTests
    {
        [Fact]
        public void IniFileKeepsValuesUnderTheirSectionsAndMissingKeysReadEmpty()
        {
            string data = Directory.CreateTempSubdirectory("citizens").FullName;
            // iniParser writes under the folder in CITIZENS_DATA, where the test reads
            // Settings.ini, so the variable is set first.
            System.Environment.SetEnvironmentVariable("CITIZENS_DATA", data);
            var ini = new iniParser();
            ini.Set("AUDIO", "MusicVolume", "0.3");
            ini.Set("MISC", "GameLanguage", "Lang_DE", "chosen language");
            ini.Save(IniFiles.SETTINGS);
            string text = File.ReadAllText(Path.Combine(data, "Settings.ini"));
            // The key must sit between its own section header and the next one.
            Assert.True(text.IndexOf("[AUDIO]") < text.IndexOf("MusicVolume") && text.IndexOf("MusicVolume") < text.IndexOf("[MISC]"));
            var read = new iniParser();
            Assert.True(read.DoesExist(IniFiles.SETTINGS));
            read.Load(IniFiles.SETTINGS);
            Assert.Equal("Lang_DE", read.Get("GameLanguage"));
            // A key that was never set reads as an empty string.
            Assert.Equal("", read.Get("Cheats"));
        }

        [Fact]
        public void CameraRigStaysInsideTheMapLimits()
        {
            EngineLoop.Reset();
            var rig = new GameObject("CAMERA").AddComponent<CameraController>();
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.transform.SetParent(rig.transform);
            rig.Cam = cam;
            rig.cameraTransform = cam.transform;
            rig.MinX = -10; rig.MaxX = 10; rig.MinZ = -5; rig.MaxZ = 5;
            Input.SetMousePosition(new Vector3(960, 540, 0));
            // Goto aims far outside the limits; after 120 frames of 1/30 s, four seconds, the rig
            // must rest at the nearest corner, x 10 and z -5.
            rig.Goto(new Vector3(100, 0, -100));
            for (int i = 0; i < 120; i++)
            {
                EngineLoop.Frame(1f / 30f);
            }
            // Precision 1 compares the values rounded to one decimal place.
            Assert.Equal(10, rig.transform.position.x, 1);
            Assert.Equal(-5, rig.transform.position.z, 1);
        }

        [Fact]
        public void GridFindsAFlagInItsCellUntilItIsRemoved()
        {
            EngineLoop.Reset();
            var grid = new GameObject("SpatialGrid").AddComponent<SpatialGrid>();
            Flag flag = new GameObject("flag").AddComponent<Flag>();
            var at = new Vector3(12, 0, 3);
            grid.AddToGrid(flag, at);
            Assert.Contains(flag, grid.grid[grid.GetGridPosition(at)]);
            // Removed with the same position as the add, so both resolve to the same cell.
            grid.RemoveFromGrid(flag, at);
            // Passes whether the emptied cell is dropped from the dictionary or kept without the
            // flag.
            Assert.False(grid.grid.ContainsKey(grid.GetGridPosition(at)) && grid.grid[grid.GetGridPosition(at)].Contains(flag));
        }
    }
}
