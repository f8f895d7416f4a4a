/*
 * Burst-compiled parallel job that works out each flag's next rotation in place. A flag that isn't
 * rotating keeps its current rotation. Any other flag turns its forward direction toward the last
 * attacked enemy, limited to a fixed rate per time step.
 */
using SoltaVex.Citizens.Managers;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace SoltaVex.Citizens.Battlefield.Units {

    [BurstCompile]
    public struct BatchFlagRotateJob : IJobParallelFor {

        public NativeArray<FlagRotateData> Flags;
        public float TimeStep;

        public void Execute(int index) {

            // FlagRotateData is a struct, so data is a copy; changes only last because it is
            // written back into Flags[index].
            FlagRotateData data = Flags[index];

            //if we dont even rotate, skip calculations
            if (!Flags[index].Rotate) {
                data._nextPositionResult = data._currentRotation;
                Flags[index] = data;
                return;
            }

            // RotateTowards takes radians, so with a TimeStep of 0.02 the forward vector turns at
            // most 0.06 radians this step.
            float step = 3 * TimeStep;
            // The enemy position is flattened to the flag's own height, so the turn stays
            // horizontal.
            float3 lastEnemyPosition = new float3(data._lastAttackedEnemyPosition.x, data._position.y, data._lastAttackedEnemyPosition.z);
            //destination      - position
            float3 targetDestination = lastEnemyPosition - data._position;
            float3 currentForwardDestination = Vector3.RotateTowards(Flags[index]._forwardDirection, targetDestination, step, 0f);

            data._nextPositionResult = Quaternion.LookRotation(currentForwardDestination);

            Flags[index] = data;
        }
    }
    
}
