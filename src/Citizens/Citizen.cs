/*
 * Holds a citizen's animator, NavMeshAgent and movement settings. The only behaviour is enabling
 * the agent on Start.
 */
using UnityEngine.AI;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Events;

namespace SoltaVex.Citizens
{
    public class Citizen : MonoBehaviour
    {
        public bool SetTargetsAutomatically = true;

        public Animator Animator;
        public float ChangeTargetTime = 50f;
        public float TimeRemaining = 25f;

        public NavMeshAgent NavMeshAgent;
        public navmeshSetter NavmeshSetter;

        bool isWalking;
        Vector3 previousPosition;

        public float curSpeed;

        void Start()
        {
            // NavMeshAgent must be assigned in the inspector, or this throws.
            NavMeshAgent.enabled = true;

        }
    }
}
