using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host.Scenes
{
    /// <summary>
    /// "MainMenu": the menu camera, the event system and the menu screens with the views they bind.
    /// </summary>
    public static partial class Menu
    {
        public static void Build()
        {
            Kit.Add<EventSystem>("EventSystem");
            Kit.Add<InputManager>("InputManager");
            Camera camera = Kit.Add<Camera>("MenuCamera");
            Kit.Ui("Canvas").AddComponent<Canvas>();
            Kit.Ui("Canvas/MainMenu");
            Kit.Add<UI_MainMenu>("Canvas/MainMenu", new { mainCamera = camera });
            ProfileScreens();
            DeckScreens();
            ShopScreens();
            MissionScreens();
            ModScreens();
            HelperScreens();
        }

        // One part a group of screens, each in its own file.
        static partial void ProfileScreens();
        static partial void DeckScreens();
        static partial void ShopScreens();
        static partial void MissionScreens();
        static partial void ModScreens();
        static partial void HelperScreens();
    }
}
