/*
 * Keeps a world-space health bar and name above one unit flag, and swaps it for a screen-edge icon
 * when the flag leaves the screen. Setup links the bar to its flag, subscribes to naming and drag
 * events, and classifies the flag as hero, player or enemy to pick the slider sprites. It then
 * starts SetValues repeating every 0.1 seconds. SetValues updates health and the on- or off-screen
 * state, which Update reads to move the bar only while it is visible. CancelSetup and OnDestroy
 * stop the repeat and return any borrowed icon to the pool.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using SoltaVex.UI;
using SoltaVex.BattleGame;

namespace SoltaVex.Citizens
{
    public class UnitUI : HeathenEngineering.HeathenBehaviour
    {
        public enum FlagType
        {
            Player,
            Enemy,
            Hero,
        }

        [SerializeField] public Flag flag;

        private Camera cam;
        private Transform camTransform;
        private UI_FlagIcon_Prefab flagIcon;
        private FlagType flagType;

        [SerializeField] private GameObject unitUIGO;
        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private SpriteRenderer slider;
        [SerializeField] private SpriteRenderer sliderBG;
        [SerializeField] private SpriteRenderer border;
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private GameObject canvas;

        UnityEngine.UI.GraphicRaycaster _raycaster;

        private int frameCounter = 0;
        private bool offScreen = false;

        public void Setup()
        {
            if (flag != null)
            {
                flag.UnitUi = this;
            }

            ActionsManager.instance.Units.onFlagGivenNameCallback += GiveName;
            ActionsManager.instance.Game.OnUnitSelectionDragCallback += OnDragCallback;
            
            // This is queued before the null check, so the started notification still goes out
            // half a second later when no flag is set.
            Invoke("InitDelay", 0.5f);
            if (flag == null)
                return;

            cam = CameraController.instance.Cam;
            camTransform = cam.transform;

            InvokeRepeating("SetValues", 1, 0.1f);

            icon.sprite = flag.UnitStats.Icon;
            border.color = flag.UnitStats.FrameColor;

            if (flag.OwnerPlayer.OwnerCivilisation.IsPlayer) //if flag is player
            {
                if (UnitsManager.instance.HeroFlag == flag)
                    flagType = FlagType.Hero;
                else
                    flagType = FlagType.Player;
            }
            else
                flagType = FlagType.Enemy;

            slider.sprite = UI_FlagIcons.instance.GetSliderSprite(flagType);
            sliderBG.sprite = UI_FlagIcons.instance.GetSliderBGSprite(flagType);
            SetValues();
        }

        private void Update()
        {
            if (offScreen)
                return;

            frameCounter++;
            // The bar moves only on every second frame: when the counter reaches 2, the bar moves
            // and the counter resets.
            if (frameCounter % 2 == 0)
            {
                frameCounter = 0;
                if (flag != null)
                {
                    // The bar sits 4 units above the flag, plus the unit type's extra offset.
                    SelfTransform.position = flag.CachedTransform.position + new Vector3(0, 4 + flag.UnitStats.Original.UiOffset, 0);
                }
            }
        }

        public void CancelSetup()
        {
            CancelInvoke("SetValues");
            flag = null;

            if(flagIcon != null)
            {
                UI_FlagIcons.instance.SetAsUnused(flagIcon);
                flagIcon = null;
            }
        }

        public void InitDelay()
        {
            ActionsManager.instance.Ui.CallOnUnitUiStarted(this);
        }

        private void GiveName(Flag namedFlag)
        {
            if(namedFlag == flag)
            {
                canvas.SetActive(true);
                nameText.text = namedFlag.TwitchUsername;
            }
        }

        private void OnDragCallback(bool start)
        {
            if(_raycaster == null)
                return;
            _raycaster.enabled = !start;
        }

        private void OnDestroy()
        {
            flag = null;
            ActionsManager.instance.Game.OnUnitSelectionDragCallback -= OnDragCallback;
            CancelInvoke("SetValues");

            if (flagIcon != null)
            {
                UI_FlagIcons.instance.SetAsUnused(flagIcon);
                flagIcon = null;
            }
        }

        public void SetValues()
        {
            if (flag == null)
                return;

            var position = cam.WorldToScreenPoint(flag.CachedTransform.position);
            // Enemy bars measure health against start health; player and hero bars measure it
            // against the combined maximum.
            float healthPercent = flagType == FlagType.Enemy ? flag.Health/flag.StartHealth : flag.Health/flag.AllMaxHealth;

            // While this is true, Update stops moving the bar. SetValues keeps running from the
            // flag's own position, so it notices when the flag comes back on screen.
            offScreen = !Screen.safeArea.Contains(position);

            if (!offScreen)
            {
                // The bar height is 2.55 scaled by the health fraction: at half health it is
                // 1.275.
                slider.size = new Vector2(2.55f, (float)(2.55 * healthPercent));
                SelfTransform.rotation = camTransform.rotation;

                if (flagIcon != null)
                {
                    UI_FlagIcons.instance.SetAsUnused(flagIcon);
                    flagIcon = null;
                }
            }
            else
            {
                if (flagIcon == null)
                {
                    flagIcon = UI_FlagIcons.instance.GetUnusedFlagIcon();
                    // When the pool has no free icon, nothing is shown for now and the next call
                    // tries again.
                    if (flagIcon == null)
                        return;

                    flagIcon.SetFlag(flag, flag.UnitStats.FrameColor, flagType);
                }

                if (position.z < 0)
                {
                    // Points behind the camera project mirrored, so the vector is negated to put
                    // the icon on the correct side of the screen.
                    position *= -1;
                }
                flagIcon.Refresh(position, healthPercent);
            }
        }

        private int clickAmount; 
        public void Click()
        {
            if (flagType == FlagType.Enemy)
                return;

            if (flag == null)
                return;

            CancelInvoke("ResetClickAmount");
            // Clicks within 0.2 seconds times the game speed count together, so at speed 2 the
            // window is 0.4 seconds. The first click selects this flag and the second selects all
            // units of its type. Further clicks do nothing until the counter resets.
            Invoke("ResetClickAmount", 0.2f * Clock.Instance.GetGameSpeed);
            clickAmount++;

            if (clickAmount == 1)
            {
                SelectFlag();
            }

            else if (clickAmount == 2)
            {
                SelectAllOfType();
            }
        }


        public void SelectFlag()
        {
            NewBattlefield.Instance.GetPlayerBattlePlayer().SelectFlag(flag);
        }

        public void SelectAllOfType()
        {
            ActionsManager.instance.Units.CallOnSelectUnitsOfType(flag.UnitStats.Original);
        }
        private void ResetClickAmount()
        {
            clickAmount = 0;
        }
    }
}
