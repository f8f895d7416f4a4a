/*
 * Sends Target's current position to Agent as its destination every frame, so the agent follows a
 * moving target. Nothing happens while either is unassigned.
 */
using UnityEngine;
using UnityEngine.AI;

namespace SoltaVex.Citizens
{
    public class navmeshSetter : MonoBehaviour
    {
        public NavMeshAgent Agent;
        public GameObject Target;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Agent != null && Target != null)
            {
                Agent.SetDestination(Target.transform.position);
            }

        }
    }
}
