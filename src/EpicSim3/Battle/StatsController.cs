/*
 * Holds a unit's live combat stats. Init copies them from the unit's data, and the setters push
 * speed and stopping distance to the NavMeshAgent and attack speed to the Animator. BuffStats and
 * RevertStats events addressed to this unit multiply or restore stats found by reflection. Each
 * Stats name used must therefore match a float property here and a field or property on UnitData.
 * Buffs are counted per attacker Id up to the event's Limit, and the buff visual lasts from an
 * Id's first buff until its count returns to 0.
 */
using Prime31.MessageKitLite;
using NodeCanvas.Framework;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(VisualEffectsController))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Unit))]
    public class StatsController : MonoBehaviour, IMessageReceiver<StatsBuffData>
    {
        public float Damage { get; private set; }

        float _speed;

        public float MovementSpeed
        {
            get
            {
                return _speed;
            }
            private set
            {
                _speed = value;
                if (_navMeshAgent)
                {
                    _navMeshAgent.speed = _speed;
                }
            }
        }

        VisualEffectsController _vfxController;
        float _attackRange;

        public float AttackRange
        {
            get
            {
                return _attackRange;
            }
            private set
            {
                _attackRange = value;
                if (_navMeshAgent)
                {
                    // The agent stops once it is within attack range of its destination.
                    _navMeshAgent.stoppingDistance = _attackRange;
                }
            }
        }

        public float Defense { get; private set; }
        float _attackSpeed;
        /// <summary>
        /// Buffs currently applied per attacker Data.Id; attackers with the same Id share one
        /// count.
        /// </summary>
        readonly Dictionary<int, int> _appliedBuffsCount = new Dictionary<int, int>();
        /// <summary>
        /// One entry per accepted buff, so an attacker can appear several times; revertStats
        /// removes one entry per call.
        /// </summary>
        readonly List<Unit> _appliedBuffsFrom = new List<Unit>();

        public float AttackDelay { get; set; }

        public float AttackSpeed
        {
            get
            {
                return _attackSpeed;
            }
            private set
            {
                // Scales the delay by old speed / new speed: doubling speed halves the delay and
                // going back restores it. Init sets AttackSpeed before AttackDelay, so the first
                // set scales the old delay.
                AttackDelay *= _attackSpeed / value;
                _attackSpeed = value;
                if (_animator)
                {
                    _animator.SetFloat("AttackAnimSpeed", value);
                }
            }
        }

        private Unit _unit;
        private NavMeshAgent _navMeshAgent;
        private Animator _animator;

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _unit = GetComponent<Unit>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _vfxController = GetComponent<VisualEffectsController>();
            this.AddObserver<StatsBuffData>(this, Events.BuffStats, Events.RevertStats);
        }

        void OnDestroy()
        {
            this.RemoveObserver<StatsBuffData>(this, Events.BuffStats, Events.RevertStats);
        }

        public void Init()
        {
            Damage = _unit.Data.Damage;
            Defense = _unit.Data.Defense;
            MovementSpeed = _unit.Data.MovementSpeed;
            AttackRange = _unit.Data.AttackRange;
            AttackSpeed = _unit.Data.AttackSpeed;
            AttackDelay = _unit.Data.Attack.Delay;
        }

        void modifyStats(StatsBuffData buffData)
        {
            int attackerId = buffData.Attacker.Data.Id;
            if (!_appliedBuffsCount.ContainsKey(attackerId))
            {
                _appliedBuffsCount.Add(attackerId, 0);
            }
            // Limit 2 admits two buffs from an Id and refuses the third; Limit 0 admits none.
            if (_appliedBuffsCount[attackerId] == buffData.Limit)
            {
                return;
            }
            foreach (KeyValuePair<Stats, float> modifier in buffData.ModifierMap)
            {
                PropertyInfo prop = GetType().GetProperty(modifier.Key.ToString());
                // Multiplicative: Damage 10 with modifier 1.5 becomes 15, and a second such buff
                // makes it 22.5.
                prop.SetValue(this, (float)prop.GetValue(this, null) * modifier.Value, null);
            }
            _appliedBuffsCount[attackerId]++;
            _appliedBuffsFrom.Add(buffData.Attacker);

            if (_appliedBuffsCount[attackerId] == 1)
                _vfxController.PlayBuffReceived(attackerId);
        }

        void revertStats(StatsBuffData buffData)
        {
            int attackerId = buffData.Attacker.Data.Id;
            // A revert whose buff was refused at the limit has nothing to undo.
            if (!_appliedBuffsFrom.Remove(buffData.Attacker))
                return;
            foreach (Stats stat in buffData.BuffedStats)
            {
                // Resets the stat to its base value from UnitData rather than dividing this buff
                // out: in the example above, the first revert returns Damage from 22.5 straight to
                // 10.
                PropertyInfo prop = GetType().GetProperty(stat.ToString());
                FieldInfo field = typeof(UnitData).GetField(stat.ToString());
                if (field == null)
                {
                    PropertyInfo unitProp = typeof(UnitData).GetProperty(stat.ToString());
                    prop.SetValue(this, (float)unitProp.GetValue(_unit.Data, null), null);
                }
                else
                {
                    prop.SetValue(this, (float)field.GetValue(_unit.Data), null);
                }
            }
            _appliedBuffsCount[attackerId]--;
            // Unity's destroyed-object checks let a revert that arrives during teardown skip the
            // visual call.
            if (_appliedBuffsCount[attackerId] == 0 && this != null && gameObject != null && _vfxController != null)
                _vfxController.StopBuffReceived(attackerId);
        }

        public void onMessageReceived(int messageType, StatsBuffData payload)
        {
            if (payload.Receiver != _unit)
            {
                return;
            }

            // Other event types are ignored.
            switch ((Events)messageType)
            {
                case Events.BuffStats:
                    modifyStats(payload);
                    break;
                case Events.RevertStats:
                    revertStats(payload);
                    break;
            }
        }
    }
}
