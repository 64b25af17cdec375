/*
 * Runs a passive aura that buffs units near the caster. Cast starts a coroutine on the caster
 * that, every five frames, sweeps a sphere around it and filters the hits by id list, side and
 * self rules. Newly covered units get a BuffStats post and units that left get RevertStats.
 * _buffed records who currently holds the buff, so each unit is buffed once while inside. A
 * UnitDeath observer forgets dead units, and on the caster's own death reverts every buff still
 * held and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31.MessageKitLite;
using UnityEngine;
using System.Globalization;

namespace EpicSim3.Battle
{
    public class IncreaseStatsAbility : IAbility, IMessageReceiver<Unit>
    {
        private int _limit;
        private float _radius;
        private string _target;
        private bool _targetSelf;
        /// <summary>
        /// Null means any unit id qualifies.
        /// </summary>
        private List<int> _targetIds;
        private bool _isAuraEnabled;
        private bool _isBeingCast;

        /// <summary>
        /// The same dictionary instance is sent in every buff and revert post.
        /// </summary>
        private readonly Dictionary<Stats, float> _buffMap = new Dictionary<Stats, float>();

        private readonly List<Unit> _buffed = new List<Unit>();

        public Unit Caster { private get; set; }

        public string ExtraData
        {
            set
            {
                // Format is "limit|radius|target|ids|targetSelf|Stat=value|...". Ids are
                // comma-separated, or empty for any id, and each trailing pair maps a Stats name
                // to a modifier. Parse calls throw on malformed fields, and Dictionary.Add throws
                // on a repeated stat name.
                string[] data = value.Split('|');

                _limit = int.Parse(data[0]);
                _radius = float.Parse(data[1], CultureInfo.InvariantCulture);
                _target = data[2];
                _targetIds = string.IsNullOrEmpty(data[3])
                    ? null
                    : data[3].Split(',').Select(int.Parse).ToList();

                _targetSelf = bool.Parse(data[4]);
                for (int i = 5; i < data.Length; i++)
                {
                    string[] sub = data[i].Split('=');
                    // ignoreCase is false, so stat names must match the enum's casing exactly.
                    _buffMap.Add((Stats) Enum.Parse(typeof(Stats), sub[0], false), float.Parse(sub[1], CultureInfo.InvariantCulture));
                }
            }
        }

        public bool IsBeingCast
        {
            get { return false; }
        }

        /// <summary>
        /// <para>Public method. Checks whether the Ability can be cast or not.</para>
        /// </summary>
        /// <param name="target">Target to be checked.</param>
        /// <returns>It's mandatory for all IAbilities to implement this, but in this case it'll always return true, since this ability is a passive one.</returns>
        public bool CanBeCast(Unit target)
        {
            return true;
        }

        /// <summary>
        /// <para>Public method. Enables the aura around the caster.</para>
        /// </summary>
        /// <param name="target">Not used; the aura affects the units around the caster.</param>
        /// <returns>False if the aura is already enabled, true otherwise.</returns>
        public bool Cast(Unit target)
        {
            // Prevents a second Cast from starting another pulse coroutine or observer.
            if (_isAuraEnabled)
                return false;

            _isAuraEnabled = true;
            
            Caster.GetComponent<VisualEffectsController>().PlayAbilityPassive();
            Caster.StartCoroutine(loopAuraPulse());
            this.AddObserver<Unit>(Events.UnitDeath);

            return true;
        }

        private IEnumerator<WaitForEndOfFrame> loopAuraPulse()
        {
            while (true)
            {
                // The sphere starts one radius behind the caster and sweeps forward one radius
                // along the caster's facing.
                RaycastHit[] hits = Physics.SphereCastAll(Caster.transform.position - Caster.transform.forward * _radius, _radius, Caster.transform.forward, _radius);
                List<Unit> unitsHit = filterAndConvertHits(Caster, hits).ToList();

                // Set difference. Example: hits {A,B} with _buffed {B,C} buffs A, giving {B,C,A},
                // and the next step unbuffs C, leaving {B,A}.
                List<Unit> unitsToBuff = new List<Unit>(unitsHit.Except(_buffed));
                foreach (Unit unit in unitsToBuff)
                {
                    buff(Caster, unit);
                    _buffed.Add(unit);
                }

                // Computed after the new units are added, which is harmless because those units
                // are in unitsHit.
                List<Unit> unitsToUnbuff = new List<Unit>(_buffed.Except(unitsHit));
                foreach (Unit unit in unitsToUnbuff)
                {
                    unbuff(Caster, unit);
                    _buffed.Remove(unit);
                }

                // Five end-of-frame waits space the pulses five frames apart.
                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();

                yield return new WaitForEndOfFrame();
            }
        }

        private void unbuff(Unit caster, Unit unit)
        {
            this.Post(Events.RevertStats, new StatsBuffData
            {
                Limit = _limit,
                Attacker = caster,
                Receiver = unit,
                ModifierMap = _buffMap
            });
        }

        private void buff(Unit caster, Unit unit)
        {
            this.Post(Events.BuffStats, new StatsBuffData
            {
                Limit = _limit,
                Attacker = caster,
                Receiver = unit,
                ModifierMap = _buffMap
            });
        }

        private IEnumerable<Unit> filterAndConvertHits(Unit caster, IEnumerable<RaycastHit> hits)
        {
            // Colliders without a Unit component are dropped before filtering.
            IEnumerable<Unit> results = hits
                .Select(hit => hit.transform.GetComponent<Unit>())
                .Where(unit => unit != null);

            return results
                .Where(target => _targetIds == null || _targetIds.Contains(target.Data.Id))
                .Where(target => !"Friend".Equals(_target) || target.IsFriendWith(caster))
                .Where(target => !"Foe".Equals(_target) || target.IsFoeOf(caster))
                .Where(target => _targetSelf || target != caster)
                .ToList();
        }

        public void onMessageReceived(int messageType, Unit payload)
        {
            if (messageType != (int) Events.UnitDeath)
                return;

            if (payload == Caster)
            {
                // Posts a revert for each unit still buffed when the caster dies.
                _buffed.ForEach(x => unbuff(Caster, x));
                this.RemoveObserver<Unit>(Events.UnitDeath);
            } 
            else {
                // Another unit's death only removes it from tracking, without posting a revert.
                _buffed.Remove(payload);
            }
        }
    }
}
