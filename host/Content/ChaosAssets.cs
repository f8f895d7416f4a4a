using System.Collections.Generic;
using System.Linq;
using Host.Scenes;
using SoltaVex.Citizens;

namespace Host.Content
{
    /// <summary>
    /// The chaos cards (as many as a chat vote offers): an orc ambush; termites that eat the wood
    /// and a woodcutter or stonecutter; a plague that kills a squad and slows the others.
    /// </summary>
    public static partial class Assets
    {
        static void MakeChaos()
        {
            Chaos("chaos_ambush", new { SpawnUnitEvents = new List<ChaosSpawnUnitEvent> { new ChaosSpawnUnitEvent { UnitObject = Units.First(u => u.ID == "Orc_Warrior_enemy"), MinNumUnits = 2, MaxNumUnits = 2 } } });
            Chaos("chaos_termites", new
            {
                EmptyWarehouseEvents = new List<EmptyResource> { new EmptyResource { Resource = Wood } },
                DestroyBuildings = new List<DestroyBuilding> { new DestroyBuilding { BuildingId = new List<string> { "LumberjackT1", "StonecutterT1" }, MinBuildings = 1, MaxBuildings = 1 } },
            });
            Chaos("chaos_plague", new
            {
                KillUnits = new List<KillUnit> { new KillUnit { UnitId = new List<string> { "Swordsmen", "Archers" } } },
                AddUnitMods = new List<AddUnitMod> { new AddUnitMod { ForPlayer = true, ModId = "chaos_plague", Duration = 30, ModType = ModifierType.Movement, Percentage = -40 } },
            });
        }

        static void Chaos(string id, object events)
        {
            ChaosOption option = Kit.Asset<ChaosOption>(id, events);
            Kit.Set(option, new { Name = id + "_name", Description = id + "_desc", Icon = Blank.Sprite });
            ChaosOptions.Add(option);
        }
    }
}
