namespace SoltaVex.Citizens.Placables
{
    /// <summary>
    /// A slot that spawns its object when it starts.
    /// </summary>
    public interface I_SpawnableSlot
    {
        void Spawn();
    }
}
