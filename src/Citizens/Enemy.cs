/*
 * ScriptableObject asset describing an enemy unit with the points each unit costs and its squad
 * size range.
 */
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    [CreateAssetMenu(fileName = "Enemy_", menuName = "SoltaVex/New Enemy", order = 1)]
    public class Enemy : ScriptableObject
    {
        public UnitObject Unit;
        public int PointsPerUnit; 
        public int MinSquadSize;
        public int MaxSquadSize;
    }
}
