/*
 * Registers map resource objects with the save manager; their save hook adds nothing.
 */
using System;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using Object = UnityEngine.Object;

namespace SoltaVex.Citizens.SaveSystem
{
    public class SaveObject_MapResource : SaveObject
    {
        public override void SaveObjectInfo()
        {
        }
    }
}
