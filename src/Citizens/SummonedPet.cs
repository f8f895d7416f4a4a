/*
 * A serializable pairing of a Flag with its SummonItem data.
 */
using SoltaVex.Citizens;
using System;

namespace SoltaVex.Citizens
{
    [Serializable]
    public class SummonedPet
    {
        public Flag Flag;
        public SummonItem SummonItemData;
    }
}
