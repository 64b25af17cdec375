/*
 * Serializable settings for a projectile: its type, its detail flags marked as a bitmask so
 * several can combine, and its travel speed.
 */
using System;
using JetBrains.Annotations;
using Object = UnityEngine.Object;

namespace EpicSim3.Battle
{
    [Serializable]
    public class ProjectileData
    {
        public ProjectileTypes     Type;
        [BitMask(typeof(ProjectileDetails))]
        public ProjectileDetails   Details;
        public float               TravelSpeed;
    }
}
