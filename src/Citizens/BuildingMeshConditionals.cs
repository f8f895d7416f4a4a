/*
 * Chooses which of several alternative meshes a building shows, based on what other buildings
 * stand near it. CheckConditionals walks Conditionals in list order and, for each entry, checks
 * every building in BuildingsManager. The first entry that finds a matching building within range
 * hides all meshes and shows its own. If none matches, the first entry with no NearBuilding is
 * used as the default mesh.
 */
using SoltaVex.Citizens.Buildings;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SoltaVex.Citizens.Managers;
using SoltaVex.Citizens.Placables;

namespace SoltaVex.Citizens
{
    public class BuildingMeshConditionals : MonoBehaviour
    {
        [System.Serializable]
        public class Conditional
        {
            public GameObject Mesh;
            public Building NearBuilding;
            public float Distance;
        }

        public Building Building;
        public Placable Placable;

        public List<Conditional> Conditionals;


        private void Start()
        {


        }

        private void CConditional()
        {
            CheckConditionals();
        }

        public void CheckConditionals(Building exception = null)
        {
            foreach (Conditional conditional in Conditionals)
            {
                foreach (var item in BuildingsManager.instance.CurrentBuildingsScripts)
                {
                    // Leaves out the building passed as exception; with no exception given, no
                    // non-null building is skipped.
                    if (item != null && item == exception)
                        continue;

                    if (conditional.NearBuilding != null)
                    {
                        // Matches by ID, so any building of that type counts, not only the
                        // referenced instance.
                        if (item.ID == conditional.NearBuilding.ID)
                        {
                            float distance = Vector3.Distance(item.gameObject.transform.position, transform.position);

                            // Strictly closer: with Distance 10, a building exactly 10 units away
                            // does not trigger this mesh.
                            if (distance < conditional.Distance)
                            {
                                DisableConditionals();
                                conditional.Mesh.SetActive(true);
                                return;
                            }
                        }
                    }
                }
            }

            if (Conditionals.Count > 0)
            {
                DisableConditionals();
                Conditionals.FirstOrDefault( n => n.NearBuilding == null).Mesh.SetActive(true);
            }
        }

        private void OnDestroy()
        {
           
        }

        private void DisableConditionals()
        {
            foreach (Conditional conditional in Conditionals)
            {
                conditional.Mesh.SetActive(false);
            }
        }
    }
}
