namespace SoltaVex.Citizens
{
    /// <summary>
    /// Area a building slot belongs to; the names match the location ids "City" and "NoMansLand".
    /// </summary>
    public enum BuildingSlotType
    {
        City,
        NoMansLand
    }
}
