namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        /// <summary>
        /// Most values are translation keys ending in _res_name, but Resource is a bare word.
        /// </summary>
        public static class Resources
        {
            /// <summary> RESOURCE </summary>
            public const string Resource = "Resource";
            public const string Flag = "Flag_res_name";

            /// <summary> WOOD </summary>
            public const string Wood = "Wood_res_name";

            /// <summary> IRON </summary>
            public const string Iron = "Iron_res_name";

            /// <summary> STONE </summary>
            public const string Stone = "Stone_res_name";

            /// <summary> GOLD </summary>
            public const string Gold = "Gold_res_name";

            /// <summary> MANA </summary>
            public const string Mana = "Mana_res_name";
        }
    }
}
