// Stand-in for UnityEngine.AI (Unity navigation module): NavMeshAgent moving straight to its destination; NavMesh data kept.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Moves its transform straight toward the destination at speed each frame (no path finding), facing where it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> All = new List<NavMeshAgent>();
        private bool hasPath;

        static NavMeshAgent()
        {
            EngineLoop.AfterLateUpdate += MoveAll;
        }

        internal NavMeshAgent()
        {
            All.Add(this);
        }

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }

        public Vector3 destination { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        private static void MoveAll()
        {
            All.RemoveAll(a => a.destroyed);
            foreach (NavMeshAgent a in All.ToArray())
            {
                if (a.hasPath && a.isActiveAndEnabled)
                {
                    a.Step(Time.deltaTime);
                }
            }
        }

        private void Step(float dt)
        {
            Vector3 from = transform.position, to = destination - from;
            if (to.magnitude <= stoppingDistance)
            {
                hasPath = false;
                return;
            }
            transform.position = Vector3.MoveTowards(from, destination, speed * dt);
            var flat = new Vector3(to.x, 0f, to.z);
            if (flat.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    /// <summary>Baked navigation data placeholder: where it is placed.</summary>
    public class NavMeshData : Object
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
    }

    /// <summary>Handle of navigation data added to the NavMesh.</summary>
    public struct NavMeshDataInstance
    {
        internal NavMeshData data;
    }

    /// <summary>The set of navigation data in use.</summary>
    public static class NavMesh
    {
        internal static readonly List<NavMeshData> Added = new List<NavMeshData>();

        public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
        {
            Added.Add(navMeshData);
            return new NavMeshDataInstance { data = navMeshData };
        }

        public static void RemoveNavMeshData(NavMeshDataInstance handle) => Added.Remove(handle.data);
    }
}
