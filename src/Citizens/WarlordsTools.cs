using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public static class WarlordsTools
    {
        /// <summary>
        /// Always returns a new empty list, whatever T is.
        /// </summary>
        public static List<T> GetAllInstances<T>() where T : ScriptableObject
        {
            return new List<T>();
        }
    }
}
