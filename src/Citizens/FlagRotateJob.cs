/*
 * Burst-compiled job that turns a flag's forward direction toward the enemy it last attacked, on
 * the horizontal plane only. It writes the resulting rotation into element 0 of the array passed
 * in.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace SoltaVex.Citizens 
{
    [BurstCompile]
    public struct FlagRotateJob : IJob
    {
        private float3 _lastAttackedEnemyPosition;
        private float3 _position;
        private float3 _forwardDirection;
        private float _deltaTime; 
        private NativeArray<Quaternion> _nextPositionResult;

        public FlagRotateJob(float3 lastAttackedEnemyPosition, float3 position, float3 forwardDirection, float deltaTime, NativeArray<Quaternion> nextPositionResult)
        {
            _lastAttackedEnemyPosition = lastAttackedEnemyPosition;
            _position = position;
            _forwardDirection = forwardDirection;
            _deltaTime = deltaTime;
            _nextPositionResult = nextPositionResult;
        }

        public void Execute()
        {
            // The turn is capped at 3 radians per second: with deltaTime 0.02 the forward vector
            // turns at most 0.06 radians this step.
            float t = 3 * _deltaTime;
            
            // The enemy's height is replaced by the flag's own, so the direction has no vertical
            // part and the flag never tilts.
            float3 targetpos = new float3(_lastAttackedEnemyPosition.x, _position.y, _lastAttackedEnemyPosition.z) - _position;

            float3 forwardDirection = Vector3.RotateTowards(_forwardDirection, targetpos, t, 0.0f);
            
            _nextPositionResult[0] = Quaternion.LookRotation(forwardDirection);
        }
    }
}
