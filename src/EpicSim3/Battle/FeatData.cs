/*
 * Serializable feat entry: a FeatTypes value with a chance and a modifier.
 */
using System;

namespace EpicSim3.Battle
{
    [Serializable]
    public class FeatData
    {
        public FeatTypes Type;
        public float     Chance;
        public float     Modifier;
    }
}
