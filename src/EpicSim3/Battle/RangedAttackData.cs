/*
 * Holds one ranged hit: attacker, defender and damage. ToString reads both names, so both units
 * must be set before logging.
 */
using JetBrains.Annotations;
using Object = UnityEngine.Object;

namespace EpicSim3.Battle
{
    public class RangedAttackData
    {
        [NotNull] public Unit  Attacker;
        [NotNull] public Unit  Defender;
        public float           Damage;

        public override string ToString()
        {
            return string.Format("RangedAttackData: {0}->{1}:{2}",Attacker.name, Defender.name, Damage);
        }
    }
}
