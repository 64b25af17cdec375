/*
 * Describes one projectile shot for the FireProjectile event: its type, detail flags, attacker and
 * defender with their positions, and travel speed.
 */
using UnityEngine;

namespace EpicSim3.Battle
{
    public struct ProjectileAttackData
    {
        public ProjectileTypes   ProjectileType;
        public ProjectileDetails Details;
        public Unit              Attacker;
        public Vector3           StartPosition;
        public Unit              Defender;
        public Vector3           EndPosition;
        public float             TravelSpeed;

        /// <summary>
        /// A null attacker or defender prints as an empty name, so logging a partly filled value
        /// does not throw.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ProjectileAttackData: {0}->{1}:{2} \ndetails:{3} \nTravel Time:{4}",
                Attacker == null ? string.Empty : Attacker.name, Defender == null ? string.Empty : Defender.name,
                ProjectileType, Details, TravelSpeed);
        }
    }
}
