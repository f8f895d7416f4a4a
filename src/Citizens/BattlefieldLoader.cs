/*
 * Exposes a serialized list of battlefield ID strings on a component whose Start method does
 * nothing.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Managers;
using System.Collections.Generic;
using UnityEngine;


namespace SoltaVex.Citizens
{
    public class BattlefieldLoader : MonoBehaviour
    {
        public List<string> ActiveBattlefieldIds = new List<string>();

        public void Start()
        {

        }
    }
}
