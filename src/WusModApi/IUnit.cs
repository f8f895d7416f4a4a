using UnityEngine;

namespace WusModApi
{
    /// <summary>
    /// A unit (flag) on the battlefield as mods see it.
    /// </summary>
    public interface IUnit
    {
        string Id { get; }
        bool IsAlive { get; }
        bool PlayerUnit { get; }
        int LivingSoldiers { get; }
        Transform CachedTransform { get; }

        /// <summary>
        /// The position the unit moves to; setting it gives a move order.
        /// </summary>
        Vector3 Target { get; set; }

        void GiveName(string twitchName, int twitchId);
        void Stop();
        void Heal(float amount, bool resurrectUnits);
    }
}
