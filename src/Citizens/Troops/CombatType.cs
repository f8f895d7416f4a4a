namespace SoltaVex.Citizens.Troops
{
    /// <summary>
    /// Meele is value zero and therefore the default. None must be set explicitly.
    /// </summary>
    public enum CombatType
    {
        Meele,
        Missile,
        None
    }
}
