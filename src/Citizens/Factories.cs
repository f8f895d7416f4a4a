/*
 * String keys for the Torch and FloatingBar factories, kept on the shared partial Strings class.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Factories
        {
            /// <summary> type:DynamicFactory</summary>
            public const string Torch = "Torch";

            /// <summary> type:DynamicFactory</summary>
            public const string FloatingBar = "FloatingBar";
        }
    }
}
