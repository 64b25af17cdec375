/*
 * Serializable ability settings that AbilitiesController.Init copies into its timing fields and
 * the ability instance.
 */
using System;

namespace EpicSim3.Battle
{
    [Serializable]
    public class AbilityData
    {
        public AbilityTypes Type;
        public bool Passive;
        public float ActivationTime;
        public float CastingTime;
        public float CooldownTime;
        public string ExtraData;
    }
}
