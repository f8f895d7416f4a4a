/*
 * Every Spawn call creates a new copy of SpawnObject at SpawnPosition's world position, with
 * identity rotation and no parent.
 */
using SoltaVex.CardSystem;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class Weapon : MonoBehaviour
    {
        public GameObject SpawnObject;
        public Transform SpawnPosition;
        
        public void Spawn()
        {
            Instantiate(SpawnObject, SpawnPosition.position, Quaternion.identity);
        }
    }
}
