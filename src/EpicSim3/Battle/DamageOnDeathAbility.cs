/*
 * Arms a one-shot death trigger. Cast subscribes to UnitDeath, and when the caster's own death
 * arrives the observer is removed. Every Unit found within the configured range then gets a
 * UnitAbilityAttack post carrying the flat configured damage. Allies are skipped unless the third
 * config field allows them, but the caster itself always passes that filter.
 */
using Prime31.MessageKitLite;
using UnityEngine;
using System.Globalization;

namespace EpicSim3.Battle
{
    /// <summary>
    /// Damages everything that is in the radius when the unit dies.
    /// </summary>
    public class DamageOnDeathAbility : IAbility, IMessageReceiver<Unit>
    {
        public Unit Caster { private get; set; }

        private float _range;
        private float _damage;
        private bool _canTargetAllies;

        /// <summary>
        /// Reused buffer for the overlap query, so at most 100 colliders are examined per trigger.
        /// </summary>
        private readonly Collider[] colliders = new Collider[100];

        public string ExtraData
        {
            set
            {
                // Expects "range|damage|canTargetAllies". A field that fails TryParse becomes 0 or
                // false.
                var split = value.Split('|');

                float.TryParse(split[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _range);
                float.TryParse(split[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _damage);
                bool.TryParse(split[2], out _canTargetAllies);
            }
        }

        public bool IsBeingCast
        {
            get { return false; }
        }

        public bool CanBeCast(Unit target)
        {
            return true;
        }

        public bool Cast(Unit target)
        {
            this.AddObserver<Unit>(Events.UnitDeath);
            return true;
        }

        public void onMessageReceived(int messageType, Unit payload)
        {
            if (messageType != (int) Events.UnitDeath || payload != Caster)
                return;

            // Unsubscribing before dealing damage stops any later UnitDeath message from firing
            // the blast a second time.
            this.RemoveObserver<Unit>(Events.UnitDeath);
            int size = Physics.OverlapSphereNonAlloc(Caster.transform.position, _range, colliders);

            for (int i = 0; i < size; i++)
            {
                var unit = colliders[i].gameObject.GetComponent<Unit>();

                if (unit == null)
                    continue;

                // The unit != Caster test means the caster never takes this skip, so it is posted
                // as a defender too.
                if (unit != Caster && Caster.IsFriendWith(unit) && !_canTargetAllies)
                    continue;

                this.Post(Events.UnitAbilityAttack, new AbilityAttackData {Attacker = Caster, Defender = unit, Damage = _damage});
            }
        }
    }
}
