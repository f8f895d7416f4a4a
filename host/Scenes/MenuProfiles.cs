using SoltaVex.Citizens;

namespace Host.Scenes
{
    public static partial class Menu
    {
        static partial void ProfileScreens()
        {
            Profiles();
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
    }
}
