/*
 * A count threshold with a description text; CheckAmount(n) is true when amount >= n.
 */
using System;

namespace SoltaVex.Citizens.Troops
{
    [Serializable]
    public class UnitEstimation
    {
        public int amount;
        public string description = "";

        public bool CheckAmount(int amount)
        {
            return this.amount >= amount;
        }

    }
}
