using UnityEngine;

namespace SoltaVex.Citizens
{
    /// <summary>
    /// Random.value lies in 0 to 1, so chance is a fraction: 0.05 passes about 5 percent of the
    /// time.
    /// </summary>
    public static class DiceThrow
    {
        //e.g range test equals to chance 5% to ture if yes
        public static bool SuccessfulSimpleChanceTest(float chance)
        {
            return Random.value <= chance;
        }
    }
}
