/*
 * Describes one upgrade path: the target unit, the building and building level that enable it, and
 * their description texts.
 */
using System;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Buildings;

namespace SoltaVex.Citizens.Troops
{
    [Serializable]
    public class UnitUpgrade
    {
        public UnitObject Unit;
        public Building RecruitmentBuilding;
        public int RecruitmentBuildingLevel;
        public string UnitDescription;
        public string BuildingRequirementDescription;
    }
}
