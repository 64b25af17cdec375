/*
 * Gives arrays a List-style ForEach by delegating to Array.ForEach.
 */
using System;

namespace EpicSim3
{
    public static class ArrayExtensions
    {
        public static void ForEach<T>(this T[] array, Action<T> callback)
        {
            Array.ForEach(array, callback);
        }
    }
}
