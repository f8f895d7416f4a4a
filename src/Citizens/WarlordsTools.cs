using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public static class WarlordsTools
    {
        /// <summary>
        /// Every loaded asset of type T.
        /// </summary>
        public static List<T> GetAllInstances<T>() where T : ScriptableObject
        {
            return new List<T>(UnityEngine.Resources.FindObjectsOfTypeAll<T>());
        }
    }
}
