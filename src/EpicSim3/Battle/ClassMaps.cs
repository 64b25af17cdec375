/*
 * Maps ability and feat enum values to their implementing classes. AbilitiesController.Init and
 * HealthController.applyFeats create an instance per use with Activator.CreateInstance, so each
 * mapped type needs a public parameterless constructor. An unmapped value throws
 * KeyNotFoundException at lookup.
 */
using System;
using System.Collections.Generic;

namespace EpicSim3.Battle
{
    public static class ClassMaps
    {
        public static readonly Dictionary<AbilityTypes, Type> AbilitiesMap =
            new Dictionary<AbilityTypes, Type>
            {
                { AbilityTypes.Summon, typeof(SummonAbility) },
                { AbilityTypes.Heal, typeof(HealAbility) },
                { AbilityTypes.FireBreath, typeof(FireBreathAbility) },
                { AbilityTypes.IncreaseStats, typeof(IncreaseStatsAbility) },
                { AbilityTypes.Rage, typeof(RageAbility) },
                { AbilityTypes.SpawnOnDeath, typeof(SpawnOnDeathAbility) },
                { AbilityTypes.DamageOnDeath, typeof(DamageOnDeathAbility) },
                { AbilityTypes.LiquidFire, typeof(LiquidFireAbility) },
            };

        /// <summary>
        /// Feats are instantiated afresh on each successful chance roll.
        /// </summary>
        public static readonly Dictionary<FeatTypes, Type> FeatsMap = new Dictionary<FeatTypes, Type>
        {
            { FeatTypes.Stun, typeof(StunFeat) },
            { FeatTypes.Knockback, typeof(KnockbackFeat) },
            { FeatTypes.Charge, typeof(ChargeFeat) },
            { FeatTypes.Suicide, typeof(SuicideFeat) }
        };
    }
}
