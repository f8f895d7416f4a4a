/*
 * Contract for an area that spawns a Flag for a unit at a position, reports whether it is the
 * player's and exposes its SpawnArea.
 */
using SoltaVex.Citizens;
using SoltaVex.Citizens.Troops;
using UnityEngine;

namespace SoltaVex.Citizens
{
    public interface ISpawnArea
    {
        UnitObject SelectedUnit { get; set; }
        bool IsPlayer { get; }

        Flag SpawnFlag(UnitObject unit, Vector3 position, bool takeCosts = false, bool takeFlag = true);

        SpawnArea Area { get; }
    }
}
