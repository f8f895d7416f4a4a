/*
 * When SaveCurrentLevel calls its hook, records the decoration's prefab name, world position,
 * rotation and local scale into the current level snapshot.
 */
using UnityEngine;
using SoltaVex.Citizens.Managers;

namespace SoltaVex.Citizens.SaveSystem
{
    public class SaveObject_Decoration : SaveObject
    {
        [SerializeField]
        string prefabName;
        public override void SaveObjectInfo()
        {
            // Decorations with an empty prefabName are not recorded.
            if (prefabName != string.Empty)
            {
                var pos = new SaveableVector3(transform.position.x, transform.position.y, transform.position.z);
                // Stores the raw quaternion components x, y, z and w rather than Euler angles.
                var rot = new SaveableQuaternion(transform.rotation.x,
                    transform.rotation.y, transform.rotation.z, transform.rotation.w);
                var size = new SaveableVector3(transform.localScale.x,
                    transform.localScale.y, transform.localScale.z);
                var decoration = new SavedDecoration(prefabName, pos, rot, size);
                SaveGameManager.instance.currentLevelToSave.savedDecoration.Add(decoration);
            }
        }
    }
}
