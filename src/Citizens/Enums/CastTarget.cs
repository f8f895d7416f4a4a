namespace SoltaVex.Citizens.Enums
{
    /// <summary>
    /// Flag targets fall back to a proxy when none are in range, so never assume a real unit flag.
    /// </summary>
    public enum CastTarget
    {
        Position, //the targeted position
        AllyFlag, //takes headflag of allied units (if none are in range, takes a proxy)
        EnemyFlag, //takes headflag of enemy units (if none are in range, takes a proxy)
        AnyFlag //whatever closest Flag
    }
}
