using System.Collections.Generic;
using Host.Content;
using Pathfinding;
using RoslynCSharp;
using SoltaVex.Citizens;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// "ModMap" (SCENES.md 2.7): the battle map template plus the mod map loaders; the mod's
    /// bundle brings the world, World.json places the Townhall and the player's spawn, and
    /// MapScript.cs is compiled and added at run time.
    /// </summary>
    public static class ModMap
    {
        public static void Build()
        {
            Battle.BuildMap();
            Kit.Obj("BurrowGround");
            var citizens = ScriptableObject.CreateInstance<AssemblyReferenceAsset>();
            citizens.AssemblyName = "Citizens";
            var scripts = Prefabs.Part<ScriptLoader>(Kit.Obj("Managers/ScriptLoader"), new { assemblyReferences = new[] { citizens } });
            var bundle = Prefabs.Part<BundleLoader>(Kit.Obj("Managers/BundleLoader"), new
            {
                PathFinder = Kit.Obj("AstarPath").GetComponent<AstarPath>(),
                EnemySpawnArea = Kit.Obj("Enemy/SpawnArea").GetComponent<SpawnArea>(),
                PlayerSpawnArea = Kit.Obj("Player/SpawnArea"),
                SlotDefinitions = new List<SlotDefinition> { new SlotDefinition { Id = "Townhall", Prefab = Kit.Obj("Slots/Townhall") } },
                ScriptLoader = scripts,
            });
            // The mod loader starts after BuildingsManager, whose Start builds the Townhall that
            // World.json moves (the template's own loader would start first).
            Object.DestroyImmediate(Kit.Obj("Managers/ModLoader").GetComponent<ModLoader>());
            Prefabs.Part<ModLoader>(Kit.Obj("Managers/ModLoader"), new { BundleLoader = bundle });
        }
    }
}
