using System.Collections.Generic;

namespace Runaway.Extensions
{
    /// <summary>
    /// Random picks that draw from UnityEngine.Random.
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        /// A uniformly chosen element, or default(T) (null for classes) when the list is empty.
        /// </summary>
        public static T RandomItem<T>(this IList<T> list)
        {
            if (list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static class WeightedDictionary<T>
        {
            /// <summary>
            /// Picks a key with probability weight / total weight; keys weighing 0 or less are
            /// never picked, and default(T) comes back when no key weighs more than 0.
            /// </summary>
            public static T GetWeightedValue(Dictionary<T, int> weights)
            {
                int total = 0;
                foreach (KeyValuePair<T, int> pair in weights)
                {
                    total += pair.Value > 0 ? pair.Value : 0;
                }
                int roll = UnityEngine.Random.Range(0, total);
                foreach (KeyValuePair<T, int> pair in weights)
                {
                    if (pair.Value > 0)
                    {
                        if (roll < pair.Value)
                        {
                            return pair.Key;
                        }
                        roll -= pair.Value;
                    }
                }
                return default(T);
            }
        }
    }
}
