/*
 * Heal payload for UnitHeal, adding an Overheal flag.
 */
using Prime31.MessageKitLite;

namespace EpicSim3.Battle
{
    public class HealCastData : AbilityAttackData
    {
        public bool Overheal;
    }
}
