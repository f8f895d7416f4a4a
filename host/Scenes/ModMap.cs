using System.Collections.Generic;
using Host.Content;
using Pathfinding;
using RoslynCSharp;
using SoltaVex.Citizens;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// "ModMap": the battle map template plus the mod map loaders; the mod's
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
            // The graphs BundleLoader.ScanGraph scans: two recast graphs and the flyers' grid.
            var astar = Kit.Obj("AstarPath").GetComponent<AstarPath>();
            astar.data = new AstarData();
            astar.data.AddGraph<RecastGraph>("Main Ground");
            astar.data.AddGraph<RecastGraph>("Burrow Graph");
            astar.data.AddGraph<GridGraph>("Flying");
            var bundle = Prefabs.Part<BundleLoader>(Kit.Obj("Managers/BundleLoader"), new
            {
                PathFinder = astar,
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
