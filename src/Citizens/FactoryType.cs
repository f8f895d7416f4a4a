/*
 * Pools GameObjects per type: ObjectFactory looks pools up by Id and at Start fills each with
 * AmountOnStart instances of random prefabs under its own transform. GetFreeObject hands out a
 * free instance, spawning one when none is left, and ReturnObject moves it back under the factory,
 * inactive unless AlwaysActive. Spawning and returning both go through ObjectFactory.Instance,
 * which its Awake sets.
 */
using Unity.Mathematics;
using UnityEngine;
using System.Linq;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class FactoryType
    {
        public string Id;
        public int AmountOnStart;

        public bool AlwaysActive = false;

        public GameObject GetFreeObject(bool shuffleInsteadRemove = false)
        {
            // Destroyed GameObjects compare equal to null in Unity, so they are purged before one
            // is picked.
            FreeObjects.RemoveWhere(n => n == null);
            GameObject gameObject = FreeObjects.FirstOrDefault();

            // In shuffle mode the object stays in the free set and is not marked used, so several
            // callers may get the same instance.
            if(shuffleInsteadRemove)
            {
                FreeObjects.Shuffle();

                if(gameObject == null)
                {
                    // This overload adds the new instance to the free set and leaves it active.
                    AddFreeObject(1, ref gameObject);
                }

                gameObject = FreeObjects.FirstOrDefault();
            }
            else
            {
                if(gameObject == null)
                {
                    AddFreeObject(1, ref gameObject);
                }

                // Moving it from free to used keeps it from being handed out again until
                // ReturnObject.
                AddUsedObject(gameObject);
                RemoveFreeObject(gameObject);
            }

            if (gameObject != null && !AlwaysActive)
            {
                gameObject.SetActive(true);
            }
            return gameObject;
        }

        public void ReturnObject(GameObject gameObject)
        {
            if(gameObject == null)
            {
                return;
            }

            FreeObjects.RemoveWhere(n => n == null);

            // Both sets are HashSets, so a double return, or returning an object never handed out,
            // leaves one entry in the free set.
            RemoveUsedObject(gameObject);
            AddFreeObject(gameObject);
            gameObject.transform.position = ObjectFactory.Instance.transform.position;

            gameObject.transform.SetParent(ObjectFactory.Instance.transform);
            // After reparenting, the zero local position puts the object on the factory's origin.
            gameObject.transform.localPosition = new Vector3(0, 0, 0);
            if (!AlwaysActive)
            {
                gameObject.SetActive(false);
            }
        }

        public void AddFreeObject(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                GameObject gameObject = SpawnObject();

                AddFreeObject(gameObject);

                if(!AlwaysActive)
                {
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Spawned ends as the last instance created, or stays unchanged when amount is 0.
        /// </summary>
        public void AddFreeObject(int amount, ref GameObject spawned)
        {
            for (int i = 0; i < amount; i++)
            {
                spawned = SpawnObject();

                AddFreeObject(spawned);
            }
        }

        private GameObject SpawnObject()
        {
            Transform dropsParent = ObjectFactory.Instance.transform;
            return Object.Instantiate(GetRandomObject(), dropsParent.position, quaternion.identity, dropsParent);
        }

        private GameObject GetRandomObject()
        {
            return Prefabs.GetRandomElement();
        }

        public System.Collections.Generic.List<GameObject> Prefabs = new System.Collections.Generic.List<GameObject>();
        public System.Collections.Generic.HashSet<GameObject> FreeObjects = new System.Collections.Generic.HashSet<GameObject>();
        public System.Collections.Generic.HashSet<GameObject> UsedObjects = new System.Collections.Generic.HashSet<GameObject>();

        public void AddFreeObject(GameObject obj)
        {
            if(FreeObjects.Contains(obj))
            {
                return;
            }

            FreeObjects.Add(obj);
        }

        void RemoveFreeObject(GameObject obj)
        {
            FreeObjects.Remove(obj);
        }

        void AddUsedObject(GameObject obj)
        {
            if(UsedObjects.Contains(obj))
            {
                return;
            }

            UsedObjects.Add(obj);
        }

        void RemoveUsedObject(GameObject obj)
        {
            UsedObjects.Remove(obj);
        }
    }

    public class ObjectFactory : MonoBehaviour
    {
        public static ObjectFactory Instance;

        public System.Collections.Generic.List<FactoryType> Factories;

        /// <summary>
        /// Returns the first pool with an exactly equal Id, or null.
        /// </summary>
        public FactoryType GetFactory(string id)
        {
            return Factories.FirstOrDefault(n => n.Id == id);
        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            foreach (var item in Factories)
            {
                item.AddFreeObject(item.AmountOnStart);
            }
        }
    }
}
