/*
 * Holds one recruited troop: the unit definition it uses, its owning civilisation, its map object,
 * and flags for alive, temporary and deployed state.
 */
using System;
using UnityEngine;

namespace SoltaVex.Citizens.Troops
{
    [Serializable]
    public class Troop
    {
        [HideInInspector]
        public bool Alive = true;
        public UnitObject unitObject;
        public GameObject MapRepresentation;

        [HideInInspector]
        public bool Temporary;
        public bool IsDeployed = false;
        public Cultures.Civilisation OwnerCiv;


        public Troop(UnitObject unitObject,Cultures.Civilisation civ)
        {
            this.unitObject = unitObject;
            Alive = true;
            OwnerCiv = civ;
        }
    }
}
