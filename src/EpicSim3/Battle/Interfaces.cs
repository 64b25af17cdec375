/*
 * Contracts for battle abilities, feats, pooled objects and projectiles.
 */
using System;
using UnityEngine;

namespace EpicSim3.Battle
{
    public interface IAbility
    {
        /// <summary>
        /// Caster and ExtraData are write-only, so an implementation must keep them itself.
        /// </summary>
        Unit Caster { set; }
        string ExtraData { set; }
        bool IsBeingCast { get; }
        bool CanBeCast(Unit target);
        bool Cast(Unit target);
    }

    public interface IFeat
    {
        void Apply(Unit attacker, Unit receiver, FeatData data);
    }

    public interface IPoolable
    {
        /// <summary>
        /// Matches MonoBehaviour's own gameObject property, so a component implements it with no
        /// extra code.
        /// </summary>
        GameObject gameObject { get; }
        void Park();
        void Unpark();
    }

    public interface IProjectile
    {
        event Action OnTargetReached;
        float DestroyAfter { get; }
        Transform Transform { get; }
        void Trigger(ProjectileAttackData attackData);
    }
}
