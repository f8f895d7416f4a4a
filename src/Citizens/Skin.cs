/*
 * Named visual swap. ActivateSkin turns on every Prefabs entry and turns off every SwapObjects
 * entry, and DeactivateSkin does the opposite. Null entries in either list are skipped. Calling
 * the two in turn toggles between the skin and what it replaces.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class Skin
    {
        public string Id;
        public List<GameObject> Prefabs = new List<GameObject>();
        public List<GameObject> SwapObjects = new List<GameObject>();

        public void ActivateSkin()
        {
            foreach (var g in Prefabs)
            {
                if (g == null)
                    continue;

                g.SetActive(true);
            }

            foreach (var g in SwapObjects)
            {
                if (g == null)
                    continue;

                g.SetActive(false);
            }
        }

        public void DeactivateSkin()
        {
            foreach (var g in Prefabs)
            {
                if (g == null)
                    continue;

                g.SetActive(false);
            }

            foreach(var g in SwapObjects)
            {
                if (g == null)
                    continue;

                g.SetActive(true);
            }
        }
    }
}
