/*
 * Building subtype that holds population settings. Its OnBuild override just runs the base
 * Building handling.
 */
using SoltaVex.Citizens.Cultures;
using SoltaVex.Citizens.Placables;
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens.Buildings
{
    public class House : Building
    {
        public int PopulationOnBuild = 1;

        public Resource PopulationResource;

        protected override void OnBuild(Building placable)
        {
            base.OnBuild(placable);
        }
    }
}
