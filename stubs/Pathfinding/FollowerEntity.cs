// Stand-in for A* Pathfinding Project (v5): the FollowerEntity mover and its settings, moving in straight lines.
using System;
using Pathfinding.ECS;
using Pathfinding.ECS.RVO;
using Pathfinding.PID;
using Pathfinding.RVO;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Moves its object straight toward <see cref="destination"/> at <see cref="maxSpeed"/> each frame
    /// (no path search, avoidance or gravity) and stops <see cref="stopDistance"/> short of it.
    /// It turns at once to face the way it moves.
    /// </summary>
    public class FollowerEntity : MonoBehaviour
    {
        /// <summary>Movement settings; stopDistance, groundMask, speeds and isStopped live here.</summary>
        public MovementSettings movementSettings = new MovementSettings
        {
            stopDistance = 0.2f,
            groundMask = -1,
            follower = new PIDMovement { speed = 5f, rotationSpeed = 600f, maxRotationSpeed = 720f, maxOnSpotRotationSpeed = 720f }
        };

        /// <summary>Which graphs paths may use.</summary>
        public PathRequestSettings pathfindingSettings = new PathRequestSettings { graphMask = uint.MaxValue };

        /// <summary>Local avoidance settings (kept, not used by the straight mover).</summary>
        public RVOAgent rvoSettings = new RVOAgent
        {
            agentTimeHorizon = 1f,
            obstacleTimeHorizon = 0.5f,
            maxNeighbours = 10,
            layer = RVOLayer.DefaultAgent,
            collidesWith = (RVOLayer)(-1)
        };

        /// <summary>When false the agent stays where it is.</summary>
        public bool canMove = true;

        public bool enableLocalAvoidance;

        public bool enableGravity = true;

        public float radius = 0.5f;

        public float height = 2f;

        /// <summary>Where the agent goes; infinity until set.</summary>
        public Vector3 destination = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        /// <summary>The movement of the last frame, in units per second.</summary>
        public Vector3 velocity { get; private set; }

        public float maxSpeed
        {
            get => movementSettings.follower.speed;
            set => movementSettings.follower.speed = value;
        }

        public float stopDistance
        {
            get => movementSettings.stopDistance;
            set => movementSettings.stopDistance = value;
        }

        public float rotationSpeed
        {
            get => movementSettings.follower.rotationSpeed;
            set => movementSettings.follower.rotationSpeed = value;
        }

        public float maxRotationSpeed
        {
            get => movementSettings.follower.maxRotationSpeed;
            set => movementSettings.follower.maxRotationSpeed = value;
        }

        public LayerMask groundMask
        {
            get => movementSettings.groundMask;
            set => movementSettings.groundMask = value;
        }

        /// <summary>
        /// True when a destination is set and the agent is within <see cref="stopDistance"/> of it.
        /// </summary>
        public bool reachedDestination => !float.IsInfinity(destination.x)
            && Vector3.Distance(transform.position, destination) <= stopDistance + 0.001f;

        /// <summary>
        /// Asks for a new path; the straight mover always heads for the current destination, so there is nothing to do.
        /// </summary>
        public void SearchPath()
        {
        }

        private void Update()
        {
            Vector3 position = transform.position;
            Vector3 toGo = destination - position;
            float distance = float.IsInfinity(destination.x) ? 0f : toGo.magnitude;
            float dt = Time.deltaTime;
            if (!canMove || movementSettings.isStopped || dt <= 0f || distance <= stopDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            float step = Math.Min(maxSpeed * dt, distance - stopDistance);
            Vector3 move = toGo / distance * step;
            transform.position = position + move;
            velocity = move / dt;
            var flat = new Vector3(move.x, 0f, move.z);
            if (flat.sqrMagnitude > 1e-8f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }
    }

    /// <summary>
    /// Sets the destination of the FollowerEntity on the same object to <see cref="target"/> each frame.
    /// </summary>
    public class AIDestinationSetter : MonoBehaviour
    {
        public Transform target;

        private void Update()
        {
            FollowerEntity ai = GetComponent<FollowerEntity>();
            if (target != null && ai != null)
            {
                ai.destination = target.position;
            }
        }
    }

    /// <summary>Path request settings of an agent.</summary>
    [Serializable]
    public struct PathRequestSettings
    {
        public GraphMask graphMask;
    }
}

namespace Pathfinding.ECS
{
    /// <summary>Movement settings of a FollowerEntity.</summary>
    [Serializable]
    public struct MovementSettings
    {
        public PIDMovement follower;
        public float stopDistance;
        public float positionSmoothing;
        public float rotationSmoothing;
        public bool isStopped;
        public PIDMovement.DebugFlags debugFlags;
        public LayerMask groundMask;
    }
}

namespace Pathfinding.ECS.RVO
{
    /// <summary>Local avoidance settings of an agent.</summary>
    [Serializable]
    public struct RVOAgent
    {
        public bool locked;
        public float agentTimeHorizon;
        public float obstacleTimeHorizon;
        public int maxNeighbours;
        public RVOLayer layer;
        public RVOLayer collidesWith;
    }
}

namespace Pathfinding.PID
{
    /// <summary>Speed and turning settings of the follower.</summary>
    [Serializable]
    public struct PIDMovement
    {
        /// <summary>Which debug drawings are on (none in the stand-in).</summary>
        [Flags]
        public enum DebugFlags
        {
        }

        public float speed;
        public float rotationSpeed;
        public float maxRotationSpeed;
        public float maxOnSpotRotationSpeed;
    }
}

namespace Pathfinding.RVO
{
    /// <summary>Avoidance layers, one bit each.</summary>
    [Flags]
    public enum RVOLayer
    {
        DefaultAgent = 1 << 0,
        DefaultObstacle = 1 << 1,
        Layer4 = 1 << 3,
        Layer17 = 1 << 16
    }
}
