/*
 * Serializable attack settings: reach, area options, delay, damage and projectile data.
 */
using System;

namespace EpicSim3.Battle
{
    [Serializable]
    public class AttackData
    {
        public float          Range;
        public bool           IsAoe;
        public float          AoeRange;
        public float          Delay;
        public float          Damage;
        public ProjectileData Projectile;
    }
}
