/*
 * Building name constants on the shared partial Strings class.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Buildings
        { 
          public const string TownHall = "Townhall";  
        }
    }
}
