namespace EpicSim3.Battle
{
    // Message ids of MessageKitLite (cast to int); the payload type picks the table.
    public enum Events
    {
        FireProjectile,      // ProjectileAttackData
        UnitMeleeAttack,     // Unit attacker, Unit defender
        UnitRangedAttack,    // Unit attacker, Unit defender
        UnitAbilityAttack,   // AbilityAttackData
        UnitFeatAttack,      // FeatAttackData
        UnitHeal,            // HealCastData
        AttackAnimationEnded,// Unit
        UnitDeath,           // Unit, and Unit + bool selfInflicted
        MinionDeath,         // Minion
        UnitSummoned,        // Unit
        SpawnMinion,         // MinionData
        SpawnMinionOnDeath,  // MinionData
        BuffStats,           // StatsBuffData
        RevertStats          // StatsBuffData
    }
}
