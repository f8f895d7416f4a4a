using System;

namespace WusModApi
{
    /// <summary>
    /// Entry point for mod scripts: the game registers its services here and raises game events
    /// through GameEvents.
    /// </summary>
    public static class ModdingApi
    {
        public static ISoundLibrary Sounds { get; private set; }
        public static IImageLibrary Images { get; private set; }
        public static IWeather Weather { get; set; }
        public static IDialogue Dialogue { get; set; }
        public static IResources Resources { get; set; }

        public static void InitApi(ISoundLibrary sounds, IImageLibrary images)
        {
            Sounds = sounds;
            Images = images;
        }

        /// <summary>
        /// Events mods subscribe to. A killer or attacker may be null.
        /// </summary>
        public static class GameEvents
        {
            public static event Action<IUnit, IUnit> OnFlagDie;
            public static event Action<IUnit, IUnit> OnSubUnitDie;
            public static event Action<IUnit, IUnit, float> OnUnitTakeDamage;
            public static event Action<int> OnSecondTick;

            public static void CallOnFlagDie(IUnit dying, IUnit killer)
            {
                OnFlagDie?.Invoke(dying, killer);
            }

            /// <summary>
            /// One soldier of parentFlag died.
            /// </summary>
            public static void CallonSubUnitDie(IUnit parentFlag, IUnit killer)
            {
                OnSubUnitDie?.Invoke(parentFlag, killer);
            }

            public static void CallUnitTakeDamage(IUnit damaged, IUnit attacker, float amount)
            {
                OnUnitTakeDamage?.Invoke(damaged, attacker, amount);
            }

            public static void CallOnSecondTick(int second)
            {
                OnSecondTick?.Invoke(second);
            }
        }
    }
}
