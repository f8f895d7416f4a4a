using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host.Scenes
{
    /// <summary>
    /// "MainMenu": the menu camera, the event system and the menu screens with the views they
    /// bind (SCENES.md 2.2).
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
            Profiles();
            Screens();
        }

        /// <summary>
        /// The profile screen: five profile rows, the create and delete panels.
        /// </summary>
        static void Profiles()
        {
            Kit.Ui("Canvas/Profiles");
            var rows = new System.Collections.Generic.List<UI_SaveProfil>();
            for (int i = 0; i < 5; i++)
            {
                Kit.Ui("Canvas/Profiles/panel/Profile" + i);
                rows.Add(Kit.Add<UI_SaveProfil>("Canvas/Profiles/panel/Profile" + i));
            }
            Kit.Ui("Canvas/Profiles/panel");
            Kit.Add<UI_PlayerProfiles>("Canvas/Profiles", new { profiles = rows, panel = Kit.Obj("Canvas/Profiles/panel") });
        }

        static partial void Screens();
    }
}
