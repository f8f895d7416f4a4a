/*
 * Two checks of game code run in process: mod source compiled by ScriptLoader and run on the
 * loader's own object, and an achievement unlocked through the Steam helpers.
 */
using HeathenEngineering.SteamworksIntegration;
using RoslynCSharp;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Steam;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mod scripts compiled at run time, and achievements through the game's Steam helpers.
    /// </summary>
    public class SteamTests
    {
        [Fact]
        public void ScriptLoaderCompilesAModBehaviourOntoItsObjectAndItStarts()
        {
            EngineLoop.Reset();
            var go = new GameObject("MapScript");
            var loader = go.AddComponent<ScriptLoader>();
            var citizens = ScriptableObject.CreateInstance<AssemblyReferenceAsset>();
            citizens.AssemblyName = "Citizens";
            loader.assemblyReferences = new[] { citizens };
            // The probe writes into the object's name whether ScriptLoader.Instance is set, so the
            // name read after one frame shows both that Start ran and that the compiled code
            // reached the Citizens assembly referenced above.
            loader.StartScript("using UnityEngine; public class ModProbe : MonoBehaviour { void Start() { gameObject.name = \"started \" + (SoltaVex.Citizens.ScriptLoader.Instance != null); } }");
            EngineLoop.Frame(0.1f);
            Assert.Equal("started True", go.name);
        }

        [Fact]
        public void UnlockedAchievementReadsAsAchievedOnce()
        {
            var achievement = ScriptableObject.CreateInstance<AchievementObject>();
            achievement.Id = "ACH_TEST";
            SteamSettings.Achievements.Add(achievement);
            Assert.False(SteamStatsAndAchievements.IsAchievementUnlocked("ACH_TEST"));
            Assert.True(SteamStatsAndAchievements.UnlockAchievement("ACH_TEST"));
            // A second unlock of the same id returns false, so a first unlock can be told from a
            // repeat.
            Assert.False(SteamStatsAndAchievements.UnlockAchievement("ACH_TEST"));
            Assert.True(SteamStatsAndAchievements.IsAchievementUnlocked("ACH_TEST"));
            // Takes the test achievement out of the shared list so later tests run without it.
            SteamSettings.Achievements.Remove(achievement);
        }
    }
}
