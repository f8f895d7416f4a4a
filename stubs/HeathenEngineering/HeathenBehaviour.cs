// Stand-in for HeathenEngineering (Heathen toolkit): the MonoBehaviour base with a cached transform.
using UnityEngine;

namespace HeathenEngineering
{
    /// <summary>A MonoBehaviour that exposes its own transform as SelfTransform.</summary>
    public class HeathenBehaviour : MonoBehaviour
    {
        public Transform SelfTransform => transform;
    }
}
