/*
 * Computes one frame of a missile's arced flight as a Burst-compiled job. The constructor copies
 * the progress, step scale, frame time, positions and arc height into the struct. Execute advances
 * progress, interpolates the ground position and lifts it by a parabola. It writes the new
 * position and progress into element 0 of the two native arrays the caller passes in, because the
 * caller only runs a copy of the job struct.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [BurstCompile]
    public struct MissileMovementJob : IJob
    {
        private float _progress;
        private float _stepScale;
        private float _time;
        private bool _reachTargetPositionOnTargetDeath;
        private bool _fireAtPositionMode;

        private float3 _startPosition;
        private float3 _positionToFireAt;
        private float3 _targetPosition;

        private float _modArcHeight;

        private NativeArray<Vector3> _nextPositionResult;
        private NativeArray<float> _progressResult;

        public MissileMovementJob(float progress, float stepScale, bool reachTargetPositionOnTargetDeath, bool fireAtPositionMode,
                                    Vector3 startPosition, Vector3 positionToFireAt, Vector3 targetPosition, float modArcHeight, float time, NativeArray<Vector3> nextPositionResult, NativeArray<float> progressResult)
        {
            _progress = progress;
            _stepScale = stepScale;
            _time = time;
            _reachTargetPositionOnTargetDeath = reachTargetPositionOnTargetDeath;
            _fireAtPositionMode = fireAtPositionMode;

            _startPosition = startPosition;
            _positionToFireAt = positionToFireAt;
            _targetPosition = targetPosition;

            _modArcHeight = modArcHeight;

            _nextPositionResult = nextPositionResult;
            _progressResult = progressResult;

        }

        public void Execute()
        {
            _progress = Mathf.Min(_progress + _time * _stepScale, 1);

            // Zero at both ends and 1 at the midpoint: progress 0.25 gives 1 - 4 * 0.0625 = 0.75
            // of the arc height.
            float parabola = 1.0f - 4.0f * (_progress - 0.5f) * (_progress - 0.5f);

            Vector3 nextPos = Vector3.zero;

            // The fixed fire-at position is used only when both flags are set; otherwise the path
            // leads to the target position.
            if (_reachTargetPositionOnTargetDeath && _fireAtPositionMode)
            {
                nextPos = Vector3.Lerp(_startPosition, _positionToFireAt, _progress);
            }
            else
            {
                nextPos = Vector3.Lerp(_startPosition, _targetPosition, _progress);
            }
            nextPos.y += parabola * _modArcHeight;

            _nextPositionResult[0] = nextPos;
            _progressResult[0] = _progress;
        }
    }
}
