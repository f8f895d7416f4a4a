using UnityEngine;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Holds a unit reference for a building that does nothing on its own.
    /// </summary>
    public class StaticBuilding : MonoBehaviour
    {
        public UnitObject unitObject;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
