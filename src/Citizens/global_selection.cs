using UnityEngine;
using UnityEngine.EventSystems;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Drag-box selection of the player's units: a left drag of more than dragThreshold pixels
    /// started outside the UI selects, on release, every living flag whose position is inside the
    /// box. Shift adds to the current selection.
    /// </summary>
    public class global_selection : MonoBehaviour
    {
        /// <summary>
        /// True while a box drag runs; buildings and slots ignore clicks meanwhile.
        /// </summary>
        public static bool dragSelect;

        [SerializeField] float dragThreshold = 10f;

        bool pressed;
        Vector3 startPosition;

        void Update()
        {
            if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                pressed = true;
                startPosition = Input.mousePosition;
            }

            if (pressed && !dragSelect && Input.GetMouseButton(0) && (Input.mousePosition - startPosition).magnitude > dragThreshold)
            {
                dragSelect = true;
                ActionsManager.instance.Game.CallOnUnitSelectionDrag(true);
            }

            if (Input.GetMouseButtonUp(0))
            {
                pressed = false;
                if (dragSelect)
                {
                    SelectInBox(startPosition, Input.mousePosition);
                    dragSelect = false;
                    ActionsManager.instance.Game.CallOnUnitSelectionDrag(false);
                }
            }
        }

        /// <summary>
        /// A drag cut short by a scene change must not leave clicks blocked.
        /// </summary>
        void OnDisable()
        {
            pressed = false;
            dragSelect = false;
        }

        void SelectInBox(Vector3 corner1, Vector3 corner2)
        {
            BattlePlayer player = NewBattlefield.Instance.GetPlayerBattlePlayer();
            Camera cam = Camera.main;
            float minX = Mathf.Min(corner1.x, corner2.x);
            float maxX = Mathf.Max(corner1.x, corner2.x);
            float minY = Mathf.Min(corner1.y, corner2.y);
            float maxY = Mathf.Max(corner1.y, corner2.y);

            if (!Input.GetKey(KeyCode.LeftShift))
            {
                player.SecondaryDeselectAll();
            }
            foreach (Flag flag in player.OwnedFlags)
            {
                if (flag == null || !flag.IsAlive || flag.IsSelected)
                {
                    continue;
                }
                Vector3 point = cam.WorldToScreenPoint(flag.CachedTransform.position);
                if (point.z > 0 && point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY)
                {
                    player.addSelected(flag);
                }
            }
        }
    }
}
