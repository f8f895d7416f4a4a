/*
 * Tag name strings for water, terrain, buildings, destroyable features and objects destroyed on
 * load. Three entries describe terrain: plain, not purchased and occupied.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Tags
        {
            public const string Water = "Water";
            public const string Terrain = "Terrain";
            public const string DestroyableFeature = "DestroyableFeature";
            public const string Building = "Building";
            public const string DestroyOnLoad = "DestroyOnLoad";
            public const string NonPurchasedTerrain = "NonPurchasedTerrain";
            public const string OccupiedTerrain = "OccupiedTerrain";
        }
    }
}
