/*
 * Click-related names for selecting, deploying and starting battle, kept in the shared partial
 * Strings class that the other files extend.
 */
namespace SoltaVex.Citizens
{
    public static partial class Strings
    {
        public static class StringsOnClick
        {

            public const string SelectUnitForDeploy = "SelectUnitForDeploy";
            public const string DeplyUnitClick = "DeplyUnitClick";
            public const string AllUnitsDeployed = "AllUnitsDeployed";
            public const string StartBattleClick = "StartBattleClick";
        }
    }
}
