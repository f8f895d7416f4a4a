/*
 * Stores the battlefield tile array, serialized through Odin, with its size and unit containers,
 * and tests whether a position falls within that size.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield {
	public class GridController : MonoBehaviour {

		public Vector2Int GridSize;

		public GameObject GridTilesContainer;
		public GameObject PlayerUnitsContainer;
		public GameObject EnemyUnitsContainer;
		
		[OdinSerialize]
		public GridTile[,] Grid;

		/// <summary>
		/// Checks only against GridSize and never reads Grid; fractional positions pass, so with
		/// size (4,3) the position (3.5, 2) counts as inside.
		/// </summary>
		public bool DoesGridTileExist(Vector2 position) {
			
			if (position.x < 0 || position.x >= GridSize.x) {
				return false;
			}
			if (position.y < 0 || position.y >= GridSize.y) {
				return false;
			}
			
			return true;
		}
		
	}
}
