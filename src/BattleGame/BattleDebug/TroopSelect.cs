/*
 * Debug selection of a single troop: releasing the mouse over this object's collider unselects the
 * troop that BattleDebugSelectionManager currently holds, stores this one there and swaps this
 * renderer's material to Selected. Unselect swaps it back to Standard.
 */
using SoltaVex.BattleGame;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.BattleGame.BattleDebug
{
    public class TroopSelect : MonoBehaviour
    {
        public Recruitment RecruitmentScript;

        public Material Selected;
        public Material Standard;

        private Renderer _renderer;

        private void Awake()
        {
            // Cached once in Awake, so Select and Unselect need a Renderer on the same GameObject.
            _renderer = GetComponent<Renderer>();
        }
   
        public void OnMouseUp()
        {
            if (BattleDebugSelectionManager.Instance.TroopSelection != null)
            {
                BattleDebugSelectionManager.Instance.TroopSelection.Unselect();
            }
            BattleDebugSelectionManager.Instance.TroopSelection = this;
            Select();
        }

        public void Select()
        {
            // The renderer's current material instance is destroyed before the swap.
            Destroy(_renderer.material);
            _renderer.material = Selected;
        }
        
        public void Unselect()
        {
            Destroy(_renderer.material);
            _renderer.material = Standard;
        }
    }    
}
