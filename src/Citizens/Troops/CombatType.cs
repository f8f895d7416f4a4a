namespace SoltaVex.Citizens.Troops
{
    /// <summary>
    /// Melee is value zero and therefore the default. None must be set explicitly.
    /// </summary>
    public enum CombatType
    {
        Melee,
        Missile,
        None
    }
}
