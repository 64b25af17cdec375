using System.Collections.Generic;

namespace EpicSim3.Battle
{
    /// <summary>
    /// Describes a buff from one unit's card stats to another's, up to Limit.
    /// </summary>
    public struct StatsBuffData
    {
        public int Limit;
        public Unit Attacker;
        public Unit Receiver;

        /// <summary>
        /// key is the restricted stats that attacker is holding
        /// value is the percentage that will be added to the original official stats from receiver's card card
        /// e.g. 0.2f indicates 20% more Stats of reciever's card
        /// </summary>
        public Dictionary<Stats, float> ModifierMap;

        /// <summary>
        /// Throws if ModifierMap was never set, since a struct left at its default holds null.
        /// </summary>
        public IEnumerable<Stats> BuffedStats { get { return ModifierMap.Keys; } }

        public override string ToString()
        {
            // A buff with either unit missing prints as an empty string.
            if (Attacker == null || Receiver == null)
            {
                return string.Empty;
            }

            return string.Format("{0} buffs {1}", Attacker.name, Receiver.name);
        }
    }
}
