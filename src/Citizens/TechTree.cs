/*
 * Tech tree keys for town hall levels 3 and 5; values end in Major.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class TechTree
        {
            public const string TownHall_Lv3 = "TechTree_Lv3_Major";
            public const string TownHall_Lv5 = "TechTree_Lv5_Major";
        }
    }
}
