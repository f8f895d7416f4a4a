/*
 * String names of two location kinds, NoMansLand and City.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Locations
        {
            public const string NoMansLand = "NoMansLand";
            public const string City = "City";
        }
    }
}
