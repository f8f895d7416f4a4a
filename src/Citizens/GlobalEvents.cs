/*
 * String names of the two seasonal global events, Winter and Summer.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class GlobalEvents
        {
            public const string Winter = "Winter";
            public const string Summer = "Summer";
        }
    }
}
