namespace WusModApi
{
    /// <summary>
    /// The player's resources by resource name, and gold.
    /// </summary>
    public interface IResources
    {
        void AddResource(string resource, int amount, string description = "", bool considerCapacity = true);
        void SetResource(string resource, int amount);
        int GetPlayerResourceAmount(string resource);
        int GetGoldAmount();
        void AddGold(int amount);
        void TakeGold(int amount);
        bool HasGold(int amount);
    }
}
