/*
 * Registers a trade harbor with the save manager. Its save hook returns at once on custom levels
 * and adds nothing otherwise.
 */
using System;
using SoltaVex.Citizens.Buildings;
using SoltaVex.Citizens.Managers;
using Object = UnityEngine.Object;

namespace SoltaVex.Citizens.SaveSystem
{
    public class SaveObject_TradeHarbor : SaveObject
    {
        public override void SaveObjectInfo()
        {
            if (LevelManager.instance.currentLevel.CustomLevel)
                return;
        }
    }
}
