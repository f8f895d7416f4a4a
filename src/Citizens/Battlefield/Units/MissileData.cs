/*
 * Value struct holding one missile's flight state: start, target, aim and next positions, progress
 * with its step scale, arc height and two mode flags.
 */
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units
{
    public struct MissileData
    {
        public bool hasTarget;

        public Vector3 startPosition;
        public Vector3 targetPosition;
        public Vector3 positionToFireAt;
        public Vector3 nextPosition; 

        public float progress;
        public float stepScale;

        public float modArcHeight;

        public bool reachTargetPositionOnTargetDeath;
        public bool fireAtPositionMode;
    }
}
