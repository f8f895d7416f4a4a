/*
 * A debug spawner that places units on the battlefield. Keypad Enter shows or hides a panel. The
 * panel's rows list every unit whose keywords contain the current keyword, and selecting a row
 * sets SelectedUnit. While the panel is open and the cursor isn't over UI, releasing the left
 * mouse button spawns a flag of the selected unit at the raycast hit for the chosen side, and that
 * flag's spawned count comes from the quantity value. SpawnUnits instead lays out many flags on a
 * grid at MassSpawnPoint.
 */
using SoltaVex.Citizens.Troops;
using UnityEngine.Serialization;
using SoltaVex.Citizens.Managers;
using System.Collections.Generic;
using SoltaVex.Citizens.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;
using UnityEngine.UI;
using SoltaVex.Citizens;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Citizens
{
public class TestingDebugManager : MonoBehaviour
{
    [Header("Values")]
    [SerializeField] private List<Debug_SpawnerUnit> instantiatedUnitPrefabs = new List<Debug_SpawnerUnit>();
    [SerializeField] private string unitKWord = "KWord_Human";
    

    public SoltaVex.Citizens.Troops.UnitObject SelectedUnit = null;
    public SpawnArea SpawnArea = null;

    public Camera _mainCamera;

    public InputField SubunitNumField;

    public GameObject MassSpawnPoint;

    /// <summary>
    /// Holds the truncated value set by SetQuantity. Start sets it to 30.
    /// </summary>
    private int quantity = 30;

    private void Start()
    {
        _mainCamera = Camera.main;
        // Start puts the spawn area on the player's side by default.
        SelectPlayer(true);
        SetQuantity(30);
    }
    
    /// <summary>
    /// Fills a column of 25 at x=0 (z 0 to 24), then moves to x=1 with z reset at i=25. For
    /// example, a count of 30 puts 25 flags at x=0 and 5 at x=1, z 0 to 4. Past 50, x stays 1 and z
    /// keeps climbing.
    /// </summary>
    public void SpawnUnits(int count)
    {
        int x = 0;
        int z = 0;
        for (int i = 0; i < count; i++)
        {
            if (i >= 25)
            {
                x = 1;
            }

            if (i == 25)
            {
                z = 0;
            }
            
            var position = MassSpawnPoint.transform.position + new Vector3(x, 0, z);
            int soldierNumber = 51;
            // Whatever number is read from the field, one is taken off before it is passed to
            // SpawnUnit, so "30" gives 29.
            int.TryParse(SubunitNumField.text, out soldierNumber);
            soldierNumber -= 1;
            // The flag is null-checked, so a spawn that returns nothing just skips that slot and
            // the grid still advances.
            var flag =SpawnArea.SpawnFlag(SelectedUnit, position);
            if (flag != null)
            {
                flag.SpawnUnit(soldierNumber);
            }
            z++;
        }
    }

    /// <summary>
    /// Dropdown index 0 means no unit. Any other index matches its option text against unit IDs,
    /// and the result is null if no ID matches.
    /// </summary>
    public void SetUnit(Dropdown parameter)
    {
        if (parameter.value == 0)
        {
            SelectedUnit = null;
            return;
        }
        SelectedUnit = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == parameter.options[parameter.value].text);
    }

    public void SelectPlayer(Dropdown parameter)
    {
        // Index 0 clears the side. The option text "Player" picks the player side, and any other
        // text picks the AI side.
        if (parameter.value == 0)
        {
            SpawnArea.BattlePlayer = null;
            return;
        }

        if (parameter.options[parameter.value].text == "Player")
        {
            SpawnArea.BattlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();
        }
        else
        {
            SpawnArea.BattlePlayer = NewBattlefield.Instance.GetAiBattlePlayer();
        }
    }


    private void Update()
    {
        // The toggle is checked before the UI and panel checks, so Enter works even over UI or
        // with the panel closed.
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            TogglePanel();
        }

        if (RaycastManager.PointerOverGameObject)
        {
            return;
        }
        if (panel.activeSelf == false) return;
        // Get the mouse position in screen coordinates
        Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);

        // Define layer mask to ignore layer 28 and the "Ignore Raycast" layer
        int layerMask = ~(1 << 28 | LayerMask.GetMask("Ignore Raycast"));

        // Perform the raycast
        if (Physics.Raycast(ray, out RaycastHit hit, 999999f, layerMask))
        {
            // Check if the pointer is over a UI element
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            {
                // A second check against the EventSystem, made after the raycast, on top of the
                // RaycastManager check above.
                return;
            }

            // Handle mouse input on object (instantiate)
            if (Input.GetMouseButtonUp(0))
            {
                // Acts on button release rather than press, and only when a unit is selected.
                if (SelectedUnit != null)
                {
                    int soldierNumber = quantity;
                    // Same rule as SpawnUnits: a quantity of 30 passes 29 to SpawnUnit.
                    soldierNumber -= 1;
                    var flag =SpawnArea.SpawnFlag(SelectedUnit, hit.point);
                    if (flag != null)
                    {
                        flag.SpawnUnit(soldierNumber);
                    }
                }
            }
        }
    }


    [Header("Gothim UI")] [SerializeField] private GameObject panel;
    
    [SerializeField] private GameObject unitUIPrefab;
    [SerializeField] private Transform unitUIContainer;
    [SerializeField] private ToggleGroup unitToggleGroup;
    [SerializeField] private List<List<string>> units;
    [SerializeField] private TMP_Text quantityText;

    public void TogglePanel()
    {
        panel.SetActive(!panel.activeSelf);
    }

    void OnEnable()
    {
       // OnEnable runs before Start, so UnitsManager.instance must already exist when this object
       // is enabled.
       ShowUnits();
    }

    /// <summary>
    /// Rebuilds the unit list at once for the new keyword.
    /// </summary>
    public void SetKeyWord(string keyWord)
    {
        unitKWord = keyWord;
        ShowUnits();
    }

    /// <summary>
    /// Destroys the rows from the last build before making new ones, so repeated calls don't pile
    /// up rows.
    /// </summary>
    void ShowUnits()
    {
        for (int i = 0; i < instantiatedUnitPrefabs.Count; i++)
        {
            Destroy(instantiatedUnitPrefabs[i].gameObject);
        }
            instantiatedUnitPrefabs.Clear();
        
        foreach (var info in UnitsManager.instance.GameUnitObjects)
        {
            if (info.KeyWords.Contains(unitKWord))
            {
                var prefab = Instantiate(unitUIPrefab, unitUIContainer).GetComponent<Debug_SpawnerUnit>();
                prefab.SetGroup(unitToggleGroup);
                prefab.SetUnit(info, this);
                instantiatedUnitPrefabs.Add(prefab);
            }
        }

        // Turns on the first row so one unit starts out selected.
        instantiatedUnitPrefabs[0].SetOn();
    }

    public void SelectUnit(string ID)
    {
        SelectedUnit = UnitsManager.instance.GameUnitObjects.FirstOrDefault(n => n.ID == ID);
    }
    

    public void SetQuantity(float quantity)
    {
        // The slider's float is truncated, so 12.7 is stored as 12.
        this.quantity = (int)quantity;
        quantityText.text = "Quantity: " + quantity.ToString();
    }
    
    /// <summary>
    /// Overload for code callers. true selects the player side and false the AI side.
    /// </summary>
    public void SelectPlayer(bool player)
    {
        if (player)
        {
            SpawnArea.BattlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();
        }
        else
        {
            SpawnArea.BattlePlayer = NewBattlefield.Instance.GetAiBattlePlayer();
        }
    }
}
}
