using UnityEngine;

namespace SoltaVex.Citizens.Buildings {
    [System.Serializable]
    public class RequirementsInLevel : Requirements {
        //Set the next Building Requirement that appears in level the SAME VALUE AS CURRENT WAVE
        public bool OverrideRequirement = false;
    }
}
