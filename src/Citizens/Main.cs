/*
 * Holds the game's name as an upper-case string constant.
 */
using System;

namespace SoltaVex.Citizens
{
	public static partial class Strings
	{
		public static class Main
		{
            public const String GameName = "CITIZENS";
        }
    }
}
