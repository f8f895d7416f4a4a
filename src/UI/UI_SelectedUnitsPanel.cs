/*
 * Shows one slot widget per selected unit and binds number keys to ten stored unit groups.
 * Selection events from ActionsManager drive the slots: ShowUnit fills the first free slot from
 * the serialized pool, and DisableAll clears every slot. A repeating timer refreshes the hit
 * points of the active slots. Key input arrives through OnInputKeyDown. Tab cycles through the
 * filled slots. A group key with the primary key held stores the current selection. Without it, a
 * first press selects that group and a second press of the same key within 0.5 seconds moves the
 * camera to one of the group's units.
 */
namespace SoltaVex.UI
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    using SoltaVex.Citizens;
    using SoltaVex.Citizens.LocalizationSystem;

    public class UI_SelectedUnitsPanel : MonoBehaviour
    {
        /// <summary>
        /// Singleton reference assigned in Awake; other code reaches this panel through it.
        /// </summary>
        public static UI_SelectedUnitsPanel Instance;

        [SerializeField]
        private List<UI_SelectedUnitPrefab> prefabs = new List<UI_SelectedUnitPrefab>();
        /// <summary>
        /// Slots currently showing a flag, in the order ShowUnit filled them; Tab cycling follows
        /// this order.
        /// </summary>
        private List<UI_SelectedUnitPrefab> activePrefabs = new List<UI_SelectedUnitPrefab>();

        [HideInInspector]
        public UI_SelectedUnitPrefab currentSelectedUnit;
        /// <summary>
        /// Guards InvokeRepeating so the refresh timer starts only once; nothing here sets it back
        /// to false, so the timer keeps running after DisableAll and UpdateHP then skips inactive
        /// slots.
        /// </summary>
        bool updateHP = false;
        /// <summary>
        /// Ten stored groups, indexed like keyCodes; each starts as an empty list so the Count
        /// checks never meet null.
        /// </summary>
        private List<Flag>[] unitGroup = new List<Flag>[10] { new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>(), new List<Flag>() };
        /// <summary>
        /// Filled by SetKeyCodes: indexes 0 to 8 hold the bindings for groups 1 to 9, and index 9
        /// holds group 0.
        /// </summary>
        private KeyCode[] keyCodes = new KeyCode[10];

        [SerializeField] private GameObject formationButtons;

        /// <summary>
        /// Last group key pressed without the primary key; ResetInputKey clears it 0.5 seconds
        /// later, and a repeat press inside that window counts as a double press.
        /// </summary>
        [SerializeField] private KeyCode lastKeyDown = KeyCode.None;
        /// <summary>
        /// Modifier that, while held, makes a group key store the selection instead of recalling
        /// it.
        /// </summary>
        [SerializeField] private KeyCode primaryKey;



        //--------------------------------------------------
        //Initialization
        //--------------------------------------------------

        private void Awake()
        {
            // Only the first instance becomes Instance; a later one destroys this component.
            if (Instance == null)
                Instance = this;
            else
                Destroy(this);
        }

        private void Start()
        {
            // ShowUnit runs once per selected flag; any unselection clears the whole row through
            // DisableAll.
            ActionsManager.instance.Units.OnFlagSelectedCallback += ShowUnit;
            ActionsManager.instance.Units.OnFlagUnselectedCallback += DisableAll;

            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback += SetKeyCodes;
            ActionsManager.instance.Ui.OnInputKeyDownCallback += OnInputKeyDown;

            // Loads the current bindings immediately; SetKeyCodes ignores its string argument.
            SetKeyCodes("");
        }

        private void OnDestroy()
        {
            ActionsManager.instance.Units.OnFlagSelectedCallback -= ShowUnit;
            ActionsManager.instance.Units.OnFlagUnselectedCallback -= DisableAll;

            ActionsManager.instance.Ui.OnKeyBindingsChangeCallback -= SetKeyCodes;
        }

        //--------------------------------------------------
        //General Functions
        //--------------------------------------------------

        private void ShowUnit(Flag _flag)
        {
            UI_SelectedUnitPrefab prefab = GetUnusedPrefab();

            // With every slot in use, the flag is not shown at all.
            if (prefab == null)
                return;

            activePrefabs.Add(prefab);

            prefab.SetFlag(_flag);

            if (updateHP == false)
            {
                updateHP = true;
                // Starts after 0.4 seconds and repeats every 0.4 seconds; the method is named by
                // string, so renaming UpdateHP stops the refresh without a compile error.
                InvokeRepeating("UpdateHP", 0.4f, 0.4f);
            }
            // The hero's slot is always made the selected one, and so is the first slot shown
            // while the unit panel has no flag.
            if (_flag == UnitsManager.instance.HeroFlag)
            {
                prefab.Select();
            }

            if (UI_UnitPanel.instance.flag == null)
            {
                prefab.Select();
            }

            // Formation buttons show only when two or more units are selected.
            formationButtons.SetActive(activePrefabs.Count > 1);

        }

        private void UpdateHP()
        {
            // Walks the whole pool and refreshes only the slots that report themselves active.
            foreach (UI_SelectedUnitPrefab prefab in prefabs)
            {
                if (prefab.IsActive()) prefab.RefreshHp();
            }
        }

        /// <summary>
        /// The flag argument is not used; every slot is cleared whichever unit was unselected.
        /// </summary>
        private void DisableAll(Flag _flag)
        {
            foreach (UI_SelectedUnitPrefab prefab in prefabs)
            {
                prefab.Disable();
            }

            activePrefabs.Clear();

            formationButtons.SetActive(false);
        }

        public void UnselectUnit(Flag _flag)
        {

        }

        /// <summary>
        /// Returns the first inactive slot in inspector order, or null when all are in use.
        /// </summary>
        private UI_SelectedUnitPrefab GetUnusedPrefab()
        {
            foreach (UI_SelectedUnitPrefab prefab in prefabs)
            {
                if (prefab.IsActive() == false)
                {
                    return prefab;
                }
            }

            return null;
        }

        private void SelectNextUnit()
        {
            // With fewer than two slots filled there is nothing to cycle to.
            if (activePrefabs.Count < 2)
            {
                return;
            }

            // IndexOf returns -1 when currentSelectedUnit is not in the list; -1 then increments
            // to 0, so cycling starts at the first slot.
            int index = activePrefabs.IndexOf(currentSelectedUnit);

            // Wraps around at the end: with three active slots, index 2 goes back to 0, while
            // index 1 moves to 2.
            if (index >= activePrefabs.Count - 1)
            {
                index = 0;
            }
            else
            {
                index++;
            }

            if (activePrefabs[index] != null)
            {
                activePrefabs[index].Select();
            }
        }

        public void SelectUnit(Flag flag)
        {
            foreach (UI_SelectedUnitPrefab prefab in activePrefabs)
            {
                if (prefab.selectedFlag == flag) prefab.Select();
            }
        }

        private void SelectUnitGroup(int index)
        {
            if (unitGroup[index].Count == 0)
            {
                return;
            }

            // Replaces the current selection instead of adding to it, then re-adds each stored
            // flag.
            NewBattlefield.Instance.GetPlayerBattlePlayer().deselectAll(true);

            foreach (Flag flag in unitGroup[index])
            {
                // Null entries are skipped, so units gone since the group was stored do not stop
                // the rest being selected.
                if (flag == null) continue;

                NewBattlefield.Instance.GetPlayerBattlePlayer().addSelected(flag);
            }
        }

        private void SetUnitGroup(int index)
        {
            // With nothing selected the stored group is left unchanged rather than emptied.
            if (NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags.Count == 0)
            {
                return;
            }

            // Copies the flags into a new list, so later changes to the live selection do not
            // alter the stored group.
            List<Flag> flags = new List<Flag>();

            foreach (KeyValuePair<int, Flag> item in NewBattlefield.Instance.GetPlayerBattlePlayer().ActiveFlags)
            {
                flags.Add(item.Value);
            }

            unitGroup[index] = flags;
        }

        private void GotoUnitGroup(int index)
        {
            if (unitGroup[index].Count == 0)
            {
                return;
            }

            // Drops null entries so the random pick below lands only on a unit that still exists.
            List<Flag> liveFlags = unitGroup[index].Where(f => f != null).ToList();
            if (liveFlags.Count == 0)
            {
                return;
            }

            // The integer Random.Range excludes its upper bound, so the pick is 0 to Count - 1.
            int randomIndex = UnityEngine.Random.Range(0, liveFlags.Count);
            CameraController.instance.Goto(liveFlags[randomIndex].CachedTransform.position);
        }

        private void SetKeyCodes(string fieldName)
        {
            primaryKey = KeyBindings.UnitGroup_Primary;

            keyCodes[0] = KeyBindings.UnitGroup_1;
            keyCodes[1] = KeyBindings.UnitGroup_2;
            keyCodes[2] = KeyBindings.UnitGroup_3;
            keyCodes[3] = KeyBindings.UnitGroup_4;
            keyCodes[4] = KeyBindings.UnitGroup_5;
            keyCodes[5] = KeyBindings.UnitGroup_6;
            keyCodes[6] = KeyBindings.UnitGroup_7;
            keyCodes[7] = KeyBindings.UnitGroup_8;
            keyCodes[8] = KeyBindings.UnitGroup_9;
            keyCodes[9] = KeyBindings.UnitGroup_0;
        }


        //--------------------------------------------------
        //UI Functions
        //--------------------------------------------------

        public void SetFormation(int i)
        {
            BattlePlayer bp = NewBattlefield.Instance.GetPlayerBattlePlayer();
            // The int from the UI button is cast straight to Formation, so button values must
            // match the enum's values.
            bp.ChosenFormation = (Formation)i;
            bp.UpdateFormation();
        }

        public void ShowFormationInfoBox(int i)
        {
            // Both keys come from the enum name: "Formation_" plus the name for the title, with
            // "_Desc" appended for the description.
            string title = LocalizationManager.instance.GetText("Formation_" + ((Formation)i).ToString());
            string text = LocalizationManager.instance.GetText("Formation_" + ((Formation)i).ToString() + "_Desc");
            UI_ActionInfoBox.instance.ShowPanel(title, text, string.Empty, new Vector3(400, 100, 0));
        }

        public void ShowFormationNameInfoBox(string key)
        {
            UI_ActionInfoBox.instance.ShowPanel(LocalizationManager.instance.GetText(key), string.Empty, string.Empty, new Vector3(300, 100, 0));
        }

        public void HideFormationInfoBox()
        {
            UI_ActionInfoBox.instance.HidePanel();
        }

        //--------------------------------------------------
        //Input
        //--------------------------------------------------

        private void OnInputKeyDown(KeyCode keyCode)
        {
            // Tab is fixed here rather than read from the key bindings, and it is handled before
            // group keys.
            if (keyCode == KeyCode.Tab)
            {
                SelectNextUnit();
                return;
            }

            if (keyCodes.Contains(keyCode))
            {
                // If one key is bound to several groups, the lowest index wins.
                int index = System.Array.IndexOf(keyCodes, keyCode);

                if (Input.GetKey(primaryKey))
                {
                    SetUnitGroup(index);
                }
                else
                {
                    // For example, pressing the group 3 key selects group index 2 and remembers
                    // the key; pressing it again within 0.5 seconds moves the camera there and
                    // clears the memory, so a third press selects again.
                    if (lastKeyDown == keyCode)
                    {
                        GotoUnitGroup(index);

                        ResetInputKey();
                    }
                    else
                    {
                        SelectUnitGroup(index);
                        lastKeyDown = keyCode;
                        // Named by string; the pending call still runs after a double press and
                        // sets the key to None again.
                        Invoke("ResetInputKey", 0.5f);
                    }
                }
            }
        }

        private void ResetInputKey()
        {
            lastKeyDown = KeyCode.None;
        }
    }
}
