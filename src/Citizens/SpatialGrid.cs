using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Uniform grid of flags on the ground plane (x, z) for range queries; a cell exists only
    /// while it holds a flag.
    /// </summary>
    public class SpatialGrid : MonoBehaviour
    {
        public static SpatialGrid Instance;

        /// <summary>
        /// Cell edge in world units. Callers scan ceil(range / cellSize) cells around a flag.
        /// </summary>
        public float cellSize = 5f;

        public Dictionary<Vector2Int, List<Flag>> grid = new Dictionary<Vector2Int, List<Flag>>();

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Empties the grid, e.g. after a mod map was built.
        /// </summary>
        public void InitializeGrid()
        {
            grid.Clear();
        }

        public Vector2Int GetGridPosition(Vector3 position)
        {
            return new Vector2Int(Mathf.FloorToInt(position.x / cellSize), Mathf.FloorToInt(position.z / cellSize));
        }

        public void AddToGrid(Flag flag, Vector3 position)
        {
            Vector2Int cell = GetGridPosition(position);
            if (!grid.TryGetValue(cell, out List<Flag> flags))
            {
                flags = new List<Flag>();
                grid.Add(cell, flags);
            }
            if (!flags.Contains(flag))
            {
                flags.Add(flag);
            }
        }

        /// <summary>
        /// Removes the flag from the cell of position only, so pass the position it was added
        /// with.
        /// </summary>
        public void RemoveFromGrid(Flag flag, Vector3 position)
        {
            Vector2Int cell = GetGridPosition(position);
            if (grid.TryGetValue(cell, out List<Flag> flags) && flags.Remove(flag) && flags.Count == 0)
            {
                grid.Remove(cell);
            }
        }
    }
}
