using System;
using System.Collections.Generic;
using System.Linq;

public static class IEnumerableExtensions
{
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// Picks an item with chance in proportion to its weight; for weights 1 and 3, the second item
    /// is picked about 75% of the time.
    /// </summary>
    public static T RandomElementByWeight<T>(this IEnumerable<T> sequence, Func<T, float> weightSelector)
    {
        // The sequence is enumerated twice, so it must yield the same items both times.
        float totalWeight = sequence.Sum(weightSelector);
        // The weight we are after...
        float itemWeightIndex = (float) random.NextDouble() * totalWeight;
        float currentWeightIndex = 0;

        foreach(var item in from weightedItem in sequence select new { Value = weightedItem, Weight = weightSelector(weightedItem) })
        { 
            currentWeightIndex += item.Weight; 

            // If we've hit or passed the weight we are after for this item then it's the one we want....
            if(currentWeightIndex >= itemWeightIndex)
                return item.Value;

        }

        // This is reached only for an empty sequence or when rounding leaves the roll above the
        // total, and it returns null for reference types.
        return default(T);
    }
}
