namespace SoltaVex.Citizens
{
    /// <summary>
    /// Phase of a battle: units are placed during Deployment and fight in Combat.
    /// </summary>
    public enum BattleState
    {
        Deployment,
        Combat
    }
}
