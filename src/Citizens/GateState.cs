namespace SoltaVex.Citizens
{
    /// <summary>
    /// Whether a gate lets units through.
    /// </summary>
    public enum GateState
    {
        Open,
        Closed
    }
}
