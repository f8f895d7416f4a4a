/*
 * Component that only holds a public reference to a Building.
 */
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using UnityEngine;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    public class BuildingInteraction : MonoBehaviour
    {
        public Building Building;
    }
}
