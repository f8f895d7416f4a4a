namespace SoltaVex.Citizens
{
    /// <summary>
    /// Pairs a flag with an integer priority value; serializable so it can be shown and edited in
    /// the inspector.
    /// </summary>
    [System.Serializable]
    public class Priority
    {
        public Flag Flag;
        public int Value;
    }
}
