using SoltaVex.Citizens.Buildings;
using UnityEngine.AI;

namespace SoltaVex.Citizens.Managers{
    using SoltaVex.Citizens.Resources;
    using UnityEngine;

    /// <summary>
    /// Previously calculated resource and flow, not used anymore, as we move over to handling everything from the civ class.
    /// </summary>
    public class ProductionManager : MonoBehaviour
    {
        public static ProductionManager instance;

        void Awake()
        {
            // The first instance wins. A duplicate removes only this component, not its
            // GameObject.
            if (instance == null)
            {
                instance = this;
            }
            else {
                Destroy(this);
            }

        }

    }
}
