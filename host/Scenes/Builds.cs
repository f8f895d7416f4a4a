using System.Collections.Generic;
using System.Linq;
using Host.Content;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host.Scenes
{
    /// <summary>
    /// The build list: the scenes the code loads, in build order (0 = boot, 1 = "UI SCENE"), and
    /// the layers and tags the code names.
    /// </summary>
    public static class Builds
    {
        public static void Register()
        {
            Assets.Make();
            Scene("PreLoad", Boot.Build);
            Scene("UI SCENE", Hud.Build);
            Scene("MainMenu", Menu.Build);
            Scene("LoadingScene", Loading.Build);
            Scene("Game", Battle.BuildTutorial);
            Scene("ModMap", ModMap.Build);
            foreach (string map in Assets.MapScenes)
            {
                Scene(map, () => { Battle.BuildMap(); MapScripts.Add(map); });
            }
        }

        static void Scene(string name, System.Action build)
        {
            SceneManager.RegisterScene(name, scene =>
            {
                Kit.Roots.Clear();
                build();
                Kit.Wake();
            });
        }
    }

    /// <summary>
    /// The layer table the code names (GroundTerrain = 8, as the default ground mask implies).
    /// </summary>
    public static class Layers
    {
        public const int Ground = 8, Agent = 9, BurrowAgent = 10, FlyingAgent = 11, BurrowGround = 17, NoClick = 28;

        public static void Setup()
        {
            LayerMask.SetLayerName(Ground, "GroundTerrain");
            LayerMask.SetLayerName(Agent, "Agent");
            LayerMask.SetLayerName(BurrowAgent, "BurrowAgent");
            LayerMask.SetLayerName(FlyingAgent, "FlyingAgent");
            LayerMask.SetLayerName(BurrowGround, "BurrowGround");
        }
    }
}
