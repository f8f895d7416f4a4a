/*
 * Adds random helpers for lists and hash sets, using Unity's random generator to shuffle and a
 * fresh Guid hash to pick an element. The HashSet shuffle works by copying the set to a list,
 * shuffling it with the list helper, and re-adding the items.
 */
namespace SoltaVex.Citizens
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using System;


    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> collection)
        {
            // Each position j swaps with an index drawn from the whole list. Random.Range with int
            // arguments excludes its upper bound, so i stays within 0..Count-1.
            for (int j = 0; j < collection.Count; j++)
            {
                T copy = collection[j];
                int i = UnityEngine.Random.Range(0, collection.Count);
                collection[j] = collection[i];
                collection[i] = copy;
            }
        }


        public static T GetRandomElement<T>(this IEnumerable<T> list)
        {
            // An empty sequence yields default(T), which is null for reference types.
            if (list.Count() == 0)
                return default(T);


            int rand = Math.Abs(Guid.NewGuid().GetHashCode());
            // The index is the absolute value of the Guid hash modulo the count. For example, with
            // 3 items and a hash of 7, this returns element 1.
            return list.ElementAt(rand % list.Count());
        }
    }

    public static class HashSetExtensions
    {
        public static void Shuffle<T>(this HashSet<T> collection)
        {
            // Copies the elements out, shuffles the copy, then clears the set and adds them back
            // in the shuffled order.
            List<T> list = collection.ToList();
            list.Shuffle();
            collection.Clear();
            foreach (var item in list)
            {
                collection.Add(item);
            }
        }

        public static T GetRandomElement<T>(this HashSet<T> set)
        {
            if (set.Count == 0)
                return default(T);

            // Chooses an index the same way as the list version, then walks the set's enumeration
            // order until it reaches that position.
            int rand = Math.Abs(Guid.NewGuid().GetHashCode()) % set.Count;
            int i = 0;
            foreach (T element in set)
            {
                if (i == rand)
                    return element;
                i++;
            }
            return default(T);
        }
    }
}
