/*
 * Core battle unit component tying together its required controllers. Awake caches the health,
 * stats, abilities, AI, effects and blackboard components and copies the serialized unit data into
 * Data. Init later resets Data and reinitialises health and stats, and abilities only offline or
 * on the master client. Damage, defense and attack range come from the stats controller, while AoE
 * and projectile values come from Data.Attack.
 */
using EpicSim3;
using EpicSim3.Battle;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.AI;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(HealthController))]
    [RequireComponent(typeof(VisualEffectsController))]
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Blackboard))]
    [RequireComponent(typeof(StatsController))]
    [RequireComponent(typeof(AiController))]
    [RequireComponent(typeof(AbilitiesController))]
    public class Unit : MonoBehaviour
    {
        [SerializeField] private UnitData _data;

        // Controllers
        protected HealthController HealthController;
        private StatsController _statsController;
        private AbilitiesController _abilitiesController;

        // Blackboard
        private Blackboard _blackboard;

        // Other
        private AiController _aiController;
        private VisualEffectsController _vfxController;

        public UnitData Data { get; set; }

        public float Health => HealthController.Health;

        public float Damage => _statsController.Damage;

        public float Defense => _statsController.Defense;

        public bool IsAttackAoe => Data.Attack.IsAoe;

        public float AoeAttackRange => Data.Attack.AoeRange;

        public float ProjectileTravelSpeed => Data.Attack.Projectile.TravelSpeed;

        public float AttackRange => _statsController.AttackRange;

        public Vector3 TargetPosition => _aiController.TargetPosition;

        /// <summary>
        /// Kept in the blackboard under "target" so every reader of that blackboard sees the same
        /// target.
        /// </summary>
        public Unit Target
        {
            get { return _blackboard.GetValue<Unit>("target"); }
            set { _blackboard.SetValue("target", value); }
        }

        public AbilitiesController AbilitiesController => _abilitiesController;

        private void Awake()
        {
            HealthController = GetComponent<HealthController>();
            _statsController = GetComponent<StatsController>();
            _abilitiesController = GetComponent<AbilitiesController>();

            _blackboard = GetComponent<Blackboard>();

            _aiController = GetComponent<AiController>();
            _vfxController = GetComponent<VisualEffectsController>();

            Data = _data;
        }

        private void Start()
        {
        }

        public void Init()
        {
            // Unity's overloaded equality makes a destroyed unit compare equal to null, so Init
            // does nothing on one.
            if (this == null)
            {
                return;
            }

            Data = _data;

            HealthController.Init();
            _statsController.Init();

            if (!PhotonNetwork.inRoom || PhotonNetwork.isMasterClient)
            {
                _abilitiesController.Init();
            }

            // Lets any component on this GameObject react through a GetValues method after health
            // and stats are initialised; no error if none has one.
            SendMessage("GetValues", SendMessageOptions.DontRequireReceiver);

            if (_vfxController)
            {
                _vfxController.StopAbilityCasting();
            }
        }
    }

    public static class UnitExtensions
    {
        public static bool IsFriendWith(this Unit unit, Unit otherUnit)
        {
            // Equal alliance means friends, so a unit is always a friend of itself and never its
            // own foe.
            return unit.Data.Alliance == otherUnit.Data.Alliance;
        }

        public static bool IsFoeOf(this Unit unit, Unit otherUnit)
        {
            return !unit.IsFriendWith(otherUnit);
        }
    }
}
