/*
 * Routes mouse input into the world each frame. Unless the pointer is over UI or a click is still
 * held, it raycasts from the main camera. Depending on the state and the button, it then drives
 * global skills, clicks Clickable objects, deselects units, or closes or redirects the building
 * panel. A separate quarter-second sphere cast tracks the hovered unit flag for the mini unit
 * panel, and PointerOverGameObject is published statically for CursorManager.
 */
using SoltaVex.Citizens.Battlefield.Units;
using SoltaVex.Citizens.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Main entry, and entry to all raycasts, controls how to raycast given the state of the game
    /// </summary>
    public class RaycastManager : MonoBehaviour
    {
        public static RaycastManager Instance;
        public static bool PointerOverGameObject;
        public enum States
        {
            Normal,
            GlobalSkill
        }
        public States State;
        [SerializeField]
        private Camera _mainCamera;
        public float Height;
        public Flag hoveredFlag;

        private bool _canClick = true;
        
        void Awake()
        {
            // Assigned unconditionally, so the last RaycastManager to wake becomes Instance.
            Instance = this;
            SetMainCamera();
        }
        void Start()
        {
            SetMainCamera();
            InvokeRepeating("HoverOverUnit", 0f, 0.25f);
        }
        void HoverOverUnit() {
            Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);

            float sphereRadius = 3f;
            float maxDistance = 300f;
            // Casts a 3-unit sphere up to 300 units on the Default layer. When it hits nothing,
            // the hovered flag and the panel are left as they were.
            if (Physics.SphereCast(ray, sphereRadius, out RaycastHit hit, maxDistance, LayerMask.GetMask("Default")))
            {
                Flag flag = hit.collider.GetComponent<Flag>();
                if (flag == null)
                {
                    SubUnit subUnit = hit.collider.GetComponent<SubUnit>();
                    if (subUnit)
                    {
                        flag = subUnit.ParentFlag;
                    }
                }
                if (flag != null)
                {
                    if (hoveredFlag != flag)
                    {
                        hoveredFlag = flag;
                        UI_MiniUnitPanel.instance.ShowPanel_Unit(flag);
                    }
                }
                else
                {
                    if (hoveredFlag != null)
                    {
                        UI_MiniUnitPanel.instance.HidePanel();
                        hoveredFlag = null;
                    }
                }
            }
        }

        void AllowClick()
        {
            _canClick = true;
        }
        void Update()
        {
            PointerOverGameObject = EventSystem.current.IsPointerOverGameObject();


           


            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                // A click locks out further clicks until either button is released, so holding a
                // button does not re-click each frame; GetMouseButton below reports held buttons.
                AllowClick();
            }
            if (!_canClick) { return; }
            if (PointerOverGameObject) { return; }
            
            Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);

            // Hits every layer except 28 and Ignore Raycast; in GlobalSkill state, only
            // GroundTerrain is hit.
            int layerMask = ~((1 << 28) | LayerMask.GetMask("Ignore Raycast"));
            if (State == States.GlobalSkill)
            {
                layerMask = LayerMask.GetMask("GroundTerrain");
            }
            if (Physics.Raycast(ray, out RaycastHit hit, 100000, layerMask))
            {
                // -1 means no button is held, 0 means left and 1 means right; left wins when both
                // are held.
                int mode = -1;
                if (Input.GetMouseButton(0))
                    mode = 0;
                else if (Input.GetMouseButton(1))
                    mode = 1;

                // In GlobalSkill state, left uses the skill at the hit point, right cancels it,
                // and no button moves its preview there; nothing further runs.
                if (State == States.GlobalSkill)
                {
                    if (mode == 0)
                        GlobalSkillsManager.instance.UseSkill(hit.point);
                    else if (mode == 1)
                        GlobalSkillsManager.instance.CancelSkill();
                    else if (mode == -1)
                        GlobalSkillsManager.instance.SetPostion(hit.point);
                    return;
                }

                Clickable clickable = hit.collider.GetComponent<Clickable>();
                ClickSuppress suppressClickable = hit.collider.GetComponent<ClickSuppress>();
                // A ClickSuppress on the same collider blocks the click, which then falls through
                // to the deselect and panel handling below.
                if (mode > -1 && clickable != null && suppressClickable == null)
                {
                    _canClick = false;
                    clickable.Click(hit.point, mode);
                    return;
                }
                else
                {
                    // A left click on anything other than a flag or sub-unit deselects all of the
                    // player's units unless Left Shift is held.
                    if (mode == 0 && !(clickable is Flag) && !(clickable is SubUnit))
                    {
                        if (!Input.GetKey(KeyCode.LeftShift)) { NewBattlefield.Instance.GetPlayerBattlePlayer().deselectAll(true); }
                    }
                }

                if ((mode == 0 && UI.UI_ActionCanvas.Instance.allowLeftClickClose) || mode == 1)
                {

                    // Right-clicking while a building with a RecruitmentQueue is open and no flags
                    // are selected sets that queue's waypoint instead of closing the panel.
                    if (UI.UI_ActionCanvas.Instance.PanelEnabled && mode == 1 && UI.UI_ActionCanvas.Instance.building != null && UI.UI_ActionCanvas.Instance.building.TryGetComponent<RecruitmentQueue>(out RecruitmentQueue queue) && NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Count == 0)
                    {
                        queue.SetWaypoint(hit.point);
                    }else{
                        DeselectBuilding();
                    }
                }
                
            }
        }

        public void DeselectBuilding()
        {
            // Does nothing while the panel is hidden; otherwise the unclick event is raised before
            // the panel is hidden.
            if (UI.UI_ActionCanvas.Instance.PanelEnabled)
            {
                ActionsManager.instance.Buildings.CallBuildingUnclicked(UI.UI_ActionCanvas.Instance.building);
                UI.UI_ActionCanvas.Instance.HidePanel();
            }
        }

        private void SetMainCamera()
        {
            if (_mainCamera == null || !_mainCamera)
            {
                _mainCamera = Camera.main;
            }
        }
    }
}
