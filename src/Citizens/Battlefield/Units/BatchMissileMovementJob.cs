/*
 * Burst-compiled parallel job that moves each targeted missile along a parabola. Progress grows by
 * TimeStep times stepScale and is capped at 1. Position is interpolated from the start toward the
 * target, or toward a fixed fire-at point, and then raised by the arc.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units
{
    [BurstCompile]
    public struct BatchMissileMovementJob : IJobParallelFor
    {
        public NativeArray<MissileData> Missiles;
        public float TimeStep;
        
    
        public void Execute(int index)
        {
            MissileData data = Missiles[index];

            if (!data.hasTarget) {
                return;
            }


            data.progress = Mathf.Min(data.progress + TimeStep * data.stepScale, 1f);
            // The arc is 0 at progress 0 and 1 and peaks at 1 at progress 0.5; at 0.25 it is 1 -
            // 4*0.0625 = 0.75.
            float arc = 1 - (4 * (data.progress - 0.5f) * (data.progress - 0.5f));
            Vector3 position;
            if (data.reachTargetPositionOnTargetDeath && data.fireAtPositionMode) {
                position = Vector3.Lerp(data.startPosition, data.positionToFireAt, data.progress);
            }
            else {
                position = Vector3.Lerp(data.startPosition, data.targetPosition, data.progress);
            }

            position.y += arc * data.modArcHeight;
            data.nextPosition = position;
            
            Missiles[index] = data;
        }
    }
}
