/*
 * Scene names as string constants: world, main menu, six maps, UI and loading.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class Levels
        {
            /// <summary>
            /// The world scene's name is Game, not the constant name.
            /// </summary>
            public const string WorldScene = "Game";
            public const string MainMenuScene = "MainMenu";
            public const string Map1 = "Map1";
            public const string Map2 = "Map2";
            public const string Map3 = "Map3";
            public const string Map4 = "Map4";
            public const string Map5 = "Map5";
            public const string Map6 = "Map6";
            /// <summary>
            /// Only this scene name contains a space.
            /// </summary>
            public const string UIScene = "UI SCENE";
            public const string LoadingScene = "LoadingScene";
        }
    }
}
