using SoltaVex.Citizens;
using System.Collections.Generic;

namespace Host.Scenes
{
    /// <summary>
    /// "LoadingScene": the loading bar, a tip and the map's picture.
    /// </summary>
    public static class Loading
    {
        public static void Build()
        {
            Kit.Ui("Canvas/Loading");
            Kit.Add<LoadingScene>("Canvas/Loading", new { tips = new List<string> { "tip_1", "tip_2" } });
        }
    }
}
