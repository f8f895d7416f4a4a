/*
 * Value struct with a Rotate on/off flag, float3 inputs (positions and forward direction), a
 * Quaternion result and a scratch rotation.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units
{
    public struct FlagRotateData
    {
        public bool Rotate;

        //arguments
        public float3 _lastAttackedEnemyPosition;
        public float3 _position;
        public float3 _forwardDirection;

        //results
        public Quaternion _nextPositionResult;

        //temp variables
        public Quaternion _currentRotation;
    }
}
