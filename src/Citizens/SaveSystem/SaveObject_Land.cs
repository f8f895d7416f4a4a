/*
 * Unconditionally records the land piece's prefab name, world position, quaternion rotation and
 * local scale into the current level snapshot whenever SaveCurrentLevel calls its hook.
 */
using UnityEngine;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens.SaveSystem
{
    public class SaveObject_Land : SaveObject
    {
        public string LandPrefabName;

        public override void SaveObjectInfo()
        {
            var pos = new SaveableVector3(transform.position.x, transform.position.y, transform.position.z);
            var rot = new SaveableQuaternion(transform.rotation.x,
                transform.rotation.y, transform.rotation.z, transform.rotation.w);
            var size = new SaveableVector3(transform.localScale.x,
                transform.localScale.y, transform.localScale.z);
            var saveLand = new SavedLand(LandPrefabName, pos, rot, size);
            SaveGameManager.instance.currentLevelToSave.savedLands.Add(saveLand);
        }
    }
}
