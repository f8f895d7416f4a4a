using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield {
    
    
    //IF there is something that needs initial setup, this script should does not belong on the actual prefab
    public class GridTile : MonoBehaviour {

        //can this be walked over?
        public bool IsObstacle;
        //can this be attacked and cant i attack?
        public bool CanAttackOver;
        //this is for hills
        public float HeightOffset;
        //Used in MovementPanel
        public string Name;
        public Sprite Icon;
        public int MovementCost = 1;
        //Used in movement Panel
        public List<string> Descriptions = new List<string>();
        //Used in Unit Panel and Fight
        public List<UnitAbilityModifier> ProtectionModifiers = new List<UnitAbilityModifier>();
        
        
        [SerializeField] private MeshRenderer _meshRenderer;
        
        

        /// <summary>
        /// Cached once so SetColor does not look up the name on every highlight.
        /// </summary>
        private static readonly int ShaderEmissionColor = Shader.PropertyToID("_EmissionColor");

        /// <summary>
        /// Reading renderer.material gives this renderer its own material instance.
        /// </summary>
        public Material Material => _meshRenderer.material;

        #region GridSaveData
        /// <summary>
        /// GridSaveData fields are grid state stored on the tile.
        /// </summary>
        public bool HasSavedData;
        public Vector2Int GridPosition;
        public Vector2Int SavedGridPosition;
        #endregion

        #region PathFinding
        /// <summary>
        /// Movement and attack searches keep separate scratch fields so both can run on the same
        /// grid without clearing each other.
        /// </summary>
        public GridTile PathGridTileMovement;
        public int PathFindingRangeMovement;
        public bool HasBeenVisitedMovement;
        public GridTile PathGridTileAttack;
        public int PathFindingRangeAttack;
        public bool HasBeenVisitedAttack;
        #endregion
        
        /// <summary>
        /// Obstacles are never highlighted. The keyword is enabled on every material, because the
        /// emission color has no effect without it.
        /// </summary>
        public void Highlight(Color color) {

            if (IsObstacle) {
                return;
            }
            
            foreach (var material in _meshRenderer.materials) {   
                material.EnableKeyword("_EMISSION");
                
                
                material.SetColor(ShaderEmissionColor, color);
            }
        }
        
        
    }
    
}
