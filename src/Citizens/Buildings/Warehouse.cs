/*
 * A building that, when the build event names this instance, runs the base build handling and then
 * passes CapacityOnBuild to the resources manager's all-storage capacity change.
 */
using SoltaVex.Citizens.Resources;
using UnityEngine;

namespace SoltaVex.Citizens.Buildings {
    public class Warehouse : Building {

        public ResourceStorage StorageType;
        //How much to add when building this
        public int CapacityOnBuild = 100;

        protected override void OnBuild(Building placable) {
            if (placable != this) {
                return;
            }

            base.OnBuild(placable);
            ResourcesManager.instance.ChangeAllStorageCapacity(CapacityOnBuild);
        }
    }
}
