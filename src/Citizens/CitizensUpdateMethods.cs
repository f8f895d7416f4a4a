/*
 * Holds a serializable selection slot and a parallel job. For each missile index, the job finds
 * the distance to the closest enemy.
 */
using UnityEngine;
using SoltaVex.Citizens;
using Random = UnityEngine.Random;
using SoltaVex.Citizens.Troops;
using System;
using Unity.Collections;
using Unity.Jobs;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class SelectionTarget
    {
        public Transform Transform;
        public CombatType CombatType;
        /// <summary>
        /// New slots start out free.
        /// </summary>
        public bool Free = true;
    }

    public struct CalculateMissileDistancesJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<Vector3> missilePositions;
        [ReadOnly] public NativeArray<Vector3> enemyPositions;
        public NativeArray<float> distances;

        public void Execute(int index)
        {
            Vector3 missilePos = missilePositions[index];
            float minDistance = float.MaxValue;

            // This is a brute-force scan of every enemy. For a missile at the origin with enemies
            // at (3,4,0) and (1,0,0), the result is 1. With no enemies, float.MaxValue is stored.
            for (int i = 0; i < enemyPositions.Length; i++)
            {
                float dist = Vector3.Distance(missilePos, enemyPositions[i]);
                if (dist < minDistance)
                {
                    minDistance = dist;
                }
            }

            distances[index] = minDistance;
        }
    }
}
