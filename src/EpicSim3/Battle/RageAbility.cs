/*
 * Toggles a self-buff based on the caster's health. The first Cast builds a StatsBuffData aimed at
 * the caster and starts applyRage. applyRage waits frame by frame until health falls to or below
 * the threshold fraction of max health, posts BuffStats, then hands off to removeRage. removeRage
 * waits until health rises above the threshold, posts RevertStats with the same data object, then
 * restarts applyRage. The two coroutines alternate for as long as they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.MessageKitLite;
using UnityEngine;
using System.Globalization;

namespace EpicSim3.Battle
{
    public class RageAbility : IAbility
    {
        public Unit Caster { private get; set; }

        private float _statsModifier;
        private float _healthModifier;
        private StatsBuffData _statsBuffData;
        private bool _isInitialized;

        private readonly Dictionary<Stats, float> _buffMap = new Dictionary<Stats, float>();

        public string ExtraData
        {
            set
            {
                // Format is "threshold|Stat=value|...". The threshold is a fraction of max health;
                // for example, 0.3 with max 200 triggers at 60 or below. A failed threshold parse
                // gives 0.
                var data = value.Split('|');

                float.TryParse(data[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _healthModifier);

                for (int i = 1; i < data.Length; i++)
                {
                    string[] sub = data[i].Split('=');
                    _buffMap.Add((Stats) Enum.Parse(typeof(Stats), sub[0], false), float.Parse(sub[1], CultureInfo.InvariantCulture));
                }
            }
        }

        public bool IsBeingCast
        {
            get { return false; }
        }

        bool IAbility.CanBeCast(Unit target)
        {
            return true;
        }

        public bool Cast(Unit target)
        {
            // Only the first Cast starts the loop; later calls return false.
            if (_isInitialized)
                return false;

            _isInitialized = true;

            // One object is reused for every buff and revert, so both posts carry identical
            // modifiers.
            _statsBuffData = new StatsBuffData
            {
                Limit = 1,
                Attacker = Caster,
                ModifierMap = _buffMap,
                Receiver = Caster
            };

            Caster.StartCoroutine(applyRage(Caster));
            return true;
        }

        private IEnumerator applyRage(Unit attacker)
        {
            do
            {
                // The do-while means at least one frame passes before health is checked.
                yield return new WaitForEndOfFrame();
            } while (attacker.Health > _healthModifier * attacker.Data.Health);

            this.Post(Events.BuffStats, _statsBuffData);
            attacker.StartCoroutine(removeRage(attacker));
        }

        private IEnumerator removeRage(Unit attacker)
        {
            do
            {
                yield return new WaitForEndOfFrame();
            } while (attacker.Health <= _healthModifier * attacker.Data.Health);

            this.Post(Events.RevertStats, _statsBuffData);
            attacker.StartCoroutine(applyRage(attacker));
        }
    }
}
