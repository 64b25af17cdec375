/*
 * Heals allies around a target. CanBeCast runs an overlap sphere around the target, stores the hit
 * count and colliders in fields, and reports whether any hit Unit qualifies. Cast then walks that
 * same stored buffer without querying again, so CanBeCast must run first for Cast to see current
 * targets. Each qualifying unit gets a UnitHeal post with the flat configured amount, and the
 * passive effect plays at most once per Cast.
 */
using System;
using UnityEngine;
using Prime31.MessageKitLite;
using System.Globalization;

namespace EpicSim3.Battle
{
    /// <summary>
    /// <p>Heals a single target or a target in an AOE.</p>
    /// </summary>
    public class HealAbility : IAbility
    {
        public Unit Caster { private get; set; }

        private float _amount;
        private float _radius;
        /// <summary>
        /// Shared between CanBeCast and Cast, holding up to 100 hits.
        /// </summary>
        private Collider[] _colliders = new Collider[100];
        private int _raycastTargets;
        private bool _vfxPlayed;

        public string ExtraData
        {
            set
            {
                // Expects "amount|radius". A field that fails TryParse becomes 0.
                var data = value.Split('|');

                float.TryParse(data[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _amount);
                float.TryParse(data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _radius);
            }
        }

        public bool IsBeingCast { get; private set; }

        public bool CanBeCast(Unit target)
        {
            bool anyHealable = false;
            raycastForTargets(target, out _raycastTargets);

            for (int i = 0; i < _raycastTargets; i++)
            {
                if (_colliders[i] == null)
                    continue;

                var unit = _colliders[i].GetComponent<Unit>();

                if (unit == null)
                    continue;

                // Every hit is evaluated rather than stopping at the first healable one.
                anyHealable |= canBeHealed(unit);
            }

            return anyHealable;
        }

        public bool Cast(Unit target)
        {
            IsBeingCast = true;
            bool success = false;
            for (int i = 0; i < _raycastTargets; i++)
            {
                if (_colliders[i] == null)
                    continue;

                var unit = _colliders[i].GetComponent<Unit>();

                if (unit == null)
                    continue;

                success |= heal(unit);
            }

            // Reset here so the next Cast plays the effect again.
            _vfxPlayed = false;
            IsBeingCast = false;
            return success;
        }

        private void raycastForTargets(Unit target, out int size)
        {
            size = Physics.OverlapSphereNonAlloc(target.transform.position, _radius, _colliders);
        }

        private bool heal(Unit target)
        {
            if (!canBeHealed(target))
                return false;

            if (!_vfxPlayed)
            {
                Caster.GetComponent<VisualEffectsController>().PlayAbilityPassive();
                _vfxPlayed = true;
            }
            
            // The caster faces its own Target when one is set, otherwise TargetPosition, which
            // need not be the unit being healed.
            Vector3 posToLook = Caster.Target != null ? Caster.Target.transform.position : Caster.TargetPosition;
            Caster.transform.LookAt(posToLook);
            this.Post(Events.UnitHeal, new HealCastData {Defender = target, Attacker = Caster, Damage = _amount, Overheal = false});

            return true;
        }

        private bool canBeHealed(Unit target)
        {
            if (target.IsFoeOf(Caster))
                return false;
            if (Caster == target)
                return false;
            // A unit within 0.01 of its data maximum health counts as full and is skipped.
            if (Math.Abs(target.Health - target.Data.Health) < 0.01)
                return false;
            // Healer-type units are excluded from healing by this ability.
            if (target.Data.Type == UnitData.UnitTypes.Healer)
                return false;

            return true;
        }
    }
}
