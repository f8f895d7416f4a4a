/*
 * Keeps one software mouse cursor in step with the game's input mode, which is recorded in
 * cursorState. The hover setters for melee, ranged, building and slot targets only swap the
 * texture while the state is NORMAL and the pointer is off UI. The normal, move-and-attack and
 * ability setters change the state itself. Move-and-attack mode is entered through
 * ActionsManager's UI callback, and ResetCursor restores the image that matches the stored state.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Manages all cursor changes in the game
    /// </summary>
    public class CursorManager : MonoBehaviour
    {
        public static CursorManager instance;

        [SerializeField]
        private CursorState cursorState;
        public Texture2D NormalCursor, MeeleAttackCursor, RangedAttackCursor, BuildingSlotCursor, BuildingCursor,  MoveAndAttackCursor, ArchersOnWallCursor, AbilityCursor, AbilityCursor_CantCast;
        private BattlePlayer player;
        public enum CursorState
        {
            NORMAL,
            MOVEANDATTACK,
            GLOBALABILITY,
            ARCHERSONWALL
        }
        void Awake()
        {
            if (instance == null)
                instance = this;
            else
            {
                // Awake returns before DontDestroyOnLoad, so only the first instance survives
                // scene loads.
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }
        void Start()
        {
            SetNormalCursor();
            ActionsManager.instance.Ui.OnClickUnitMoveAndAttackCallback += SetMoveAndAttackCursor;
        }

        void OnDestroy()
        {

            ActionsManager.instance.Ui.OnClickUnitMoveAndAttackCallback -= SetMoveAndAttackCursor;
        }
        public void ResetCursor() {
            switch (cursorState) { 
                case CursorState.NORMAL:
                    SetCursor(NormalCursor);
                    break;
                case CursorState.MOVEANDATTACK:
                    // With no player, or with MoveAndAttack cleared, this shows the normal image,
                    // but the state stays MOVEANDATTACK.
                    if (player != null && player.MoveAndAttack) {
                        SetCursor(MoveAndAttackCursor);
                    } else {
                        SetCursor(NormalCursor);
                    }
                break;
                case CursorState.GLOBALABILITY:
                    SetCursor(AbilityCursor);
                    break;
                case CursorState.ARCHERSONWALL:
                    // Unlike the other cases, this also resets the state to NORMAL, which ends
                    // archers-on-wall mode.
                    SetNormalCursor();
                break;
                default:
                    SetCursor(NormalCursor);
                    break;
            }
        }
        public void SetNormalCursor()
        {
            cursorState = CursorState.NORMAL;
            SetCursor(NormalCursor);
        }
        public void SetMeeleAtackCursor()
        {
            // Reads the flag that RaycastManager refreshes each frame, so hovering over UI never
            // swaps in a target image.
            if (RaycastManager.PointerOverGameObject) { return; }
            if (cursorState != CursorState.NORMAL) { return;}
            SetCursor(MeeleAttackCursor);
        }
        public void SetArchersOnWallCursor() {
            if (RaycastManager.PointerOverGameObject) { return; }
            if (cursorState != CursorState.NORMAL) { return;}
            // This is the only entry into ARCHERSONWALL, and it can only be reached from NORMAL.
            cursorState = CursorState.ARCHERSONWALL;
            SetCursor(ArchersOnWallCursor);
        }
        public void SetRangedAtackCursor()
        {
            if (RaycastManager.PointerOverGameObject) { return; }
            if (cursorState != CursorState.NORMAL) { return;}
            SetCursor(RangedAttackCursor);
        }
        public void SetBuildingSlotCursor()
        {
            if (RaycastManager.PointerOverGameObject) { return; }
            if (cursorState != CursorState.NORMAL) { return;}
            SetCursor(BuildingSlotCursor);
        }
        public void SetBuildingCursor()
        {
            if (RaycastManager.PointerOverGameObject) { return; }
            if (cursorState != CursorState.NORMAL) { return;}
            SetCursor(BuildingCursor);
        }

        /// <summary>
        /// Runs whatever the pointer position or previous state; Start subscribes it to
        /// OnClickUnitMoveAndAttackCallback.
        /// </summary>
        public void SetMoveAndAttackCursor(BattlePlayer _player)
        {

            cursorState = CursorState.MOVEANDATTACK;
            player = _player;
            SetCursor(MoveAndAttackCursor);
        }

        public void SetAbilityCursor()
        {
            cursorState = CursorState.GLOBALABILITY;
            SetCursor(AbilityCursor);
        }

         public void SetCantCastAbilityCursor()
        {
            // Shares GLOBALABILITY with SetAbilityCursor, so a later ResetCursor shows the
            // castable image instead.
            cursorState = CursorState.GLOBALABILITY;
            SetCursor(AbilityCursor_CantCast);
        }

        void SetCursor(Texture2D cursor)
        {
            // Vector2.zero puts the hotspot at the texture's top-left corner, and ForceSoftware
            // makes Unity render the cursor itself.
            Cursor.SetCursor(cursor, Vector2.zero, CursorMode.ForceSoftware);

        }
    }
}
