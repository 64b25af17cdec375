using System;

namespace EpicSim3.Battle
{
    // (int)Alliance is compared with NetworkCalls.PlayerId.
    public enum Alliances { Player1 = 0, Player2 = 1 }

    // Names of StatsController's float properties (set by reflection).
    public enum Stats { Damage, MovementSpeed, AttackRange, Defense, AttackSpeed, AttackDelay }

    public enum AbilityTypes { Nothing, Summon, Heal, FireBreath, IncreaseStats, Rage, SpawnOnDeath, DamageOnDeath, LiquidFire }

    public enum FeatTypes { Stun, Knockback, Charge, Suicide }

    // Values come from the card's "Projectile_Type"; each keys one projectile pool.
    public enum ProjectileTypes { }

    // Card "Projectile_Details" bits.
    [Flags]
    public enum ProjectileDetails { Sticky = 1, Aoe = 2 }
}
