namespace SoltaVex.Citizens
{
    /// <summary>
    /// How an ability is used: cast by the player, always on, or the burrow action.
    /// </summary>
    public enum AbilityType
    {
        Active,
        Passive,
        Burrow
    }
}
