using Prime31.MessageKitLite;
using UnityEngine;

namespace EpicSim3.Battle
{
    /// <summary>
    /// Payload posted with UnitAbilityAttack; also the base type for heal data.
    /// </summary>
    public class AbilityAttackData
    {
        public Unit Attacker;
        public Unit Defender;
        public float Damage;

        public override string ToString()
        {
            return string.Format("AbilityData: {0}->{1}:{2}", Attacker.name, Defender.name, Damage);
        }
    }
}
