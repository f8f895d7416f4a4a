using Host.Content;
using SoltaVex.Citizens;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The menu's helpers: tooltips on the gold counter and the library button, the cheats (gold
    /// by key, a panel that buys every card) and the menu music.
    /// </summary>
    public static partial class Menu
    {
        static partial void HelperScreens()
        {
            Transform gold = Kit.Obj("Canvas/MainMenu/goldText").transform;
            Add<UI_MenuInfoPanel_Show>("Canvas/MainMenu/goldText", new { titleKey = "info_gold_title", descKey = "gold_info_desc", trans = gold });
            Add<UI_Anim>(Buttons + "Button_Library", new { showInfo = true, titleKey = "info_library_title", descKey = "info_library_desc", soundOnClick = false });
            Kit.Ui("Cheats").AddComponent<Canvas>();
            var cheats = Add<Cheats>("Cheats", new { panel = Ui("Cheats/panel") });
            Button("Cheats/panel/Button_BuyAllCards", cheats.BuyAllCards);
            Kit.Obj("Cheats/panel").SetActive(false);
            Kit.Add<MusicController>("Music", Assets.MusicData(true));
        }
    }
}
