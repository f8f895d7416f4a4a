using Host.Scenes;
using SoltaVex.Citizens;
using SoltaVex.Citizens.MainMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host.Content
{
    public static partial class Assets
    {
        /// <summary>
        /// The map a mod mission selects to play its own bundle ("ModMap").
        /// </summary>
        public static MapObject ModMap;

        static partial void MakeMods()
        {
            ModMap = Kit.Asset<MapObject>("ModMap", new { Scene = "ModMap", Name = "map_name_mod", Description = "map_descr_mod" });
            Maps.Add(ModMap);
            Prefabs.ModRow = Prefabs.MakeModRow();
            // Mod units have no banner carrier of their own: they get the army's, whose cloth
            // takes the army's banner material.
            var carrier = Prefabs.Banner.GetComponent<SoltaVex.Citizens.Battlefield.Units.SubUnit>();
            if (carrier.BannerMaterialObject == null)
            {
                carrier.BannerMaterialObject = Prefabs.New("Cloth", carrier.transform);
                carrier.BannerMaterialObject.AddComponent<MeshRenderer>();
            }
        }
    }

    public static partial class Prefabs
    {
        public static GameObject ModRow;

        /// <summary>
        /// A row of the mods screen: title, edit, unsubscribe and upload buttons, and the order
        /// buttons shown while the pointer is over the row.
        /// </summary>
        public static GameObject MakeModRow()
        {
            GameObject row = UiPart("ModRow", holder);
            var element = row.AddComponent<UI_ModListElement>();
            GameObject order = UiPart("orderButtonsPanel", row.transform);
            Kit.Fill(element, new
            {
                editButton = UiButton("Edit", row.transform, element.EditMod),
                deleteButton = UiButton("Unsubscribe", row.transform, element.DeleteMod),
                uploadLocalButton = UiButton("Upload", row.transform, element.UploadLocalMod),
                orderButton_Up = UiButton("Up", order.transform, element.Btn_Order_UP),
                orderButton_Down = UiButton("Down", order.transform, element.Btn_Order_Down),
                orderButtonsPanel = order,
            });
            order.SetActive(false);
            return row;
        }

        static GameObject UiPart(string name, Transform parent)
        {
            GameObject go = New(name, parent);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>
        /// A button whose click calls the given handler (as a scene's persistent listener does).
        /// </summary>
        static Button UiButton(string name, Transform parent, UnityAction onClick)
        {
            var button = UiPart(name, parent).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
