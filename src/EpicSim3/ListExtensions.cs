/*
 * Picks a random element; on an empty list index 0 is out of range and the indexer throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EpicSim3
{
    public static class ListExtensions
    {
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
