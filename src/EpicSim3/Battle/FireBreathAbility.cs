/*
 * Channels a cone of fire in front of the caster. Cast starts a coroutine on the caster that
 * freezes its NavMeshAgent, then repeatedly cone-casts along the caster's facing. Each
 * non-friendly Unit hit gets a UnitAbilityAttack post, with damage proportional to the time
 * elapsed, so the scaled total is spread over the configured duration. Afterwards the agent's
 * speed is restored and IsBeingCast clears. The Caster setter must run before Cast, because it
 * caches the agent and the level damage multiplier.
 */
using System.Collections;
using Prime31.MessageKitLite;
using UnityEngine;
using UnityEngine.AI;
using System.Globalization;

namespace EpicSim3.Battle
{
    public class FireBreathAbility : IAbility
    {
        private Unit _caster;
        public Unit Caster
        {
            set
            {
                _caster = value;
                _navMeshAgent = _caster.GetComponent<NavMeshAgent>();

                if (PlayerInfos.Instance)
                {
                    // Level scaling is the configured multiplier (default 1.1) raised to level
                    // minus one. For example, level 3 gives 1.1² = 1.21, and level 1 always gives
                    // 1.
                    _dmgMod = Mathf.Pow( PlayerInfos.Instance.MyGeneralStats.RetValueNum ( "LevelUpDamageMod", 1.1f ), _caster.GetComponent<AiSpawnController>().Level - 1 );
                }
                else
                {
                    _dmgMod = 1.0f;
                }
            }
        }
        
        private float _dmgMod;
        private float _damage;
        private float _duration;
        private float _range;
        private float _angle;

        private float _timePassed;
        private float _previousTime;
        
        public bool IsBeingCast { get; private set; }

        public string ExtraData
        {
            set
            {
                // Expects "damage|duration|range|angle". float.Parse throws on a malformed or
                // missing field instead of defaulting.
                var data = value.Split('|');

                _damage = float.Parse(data[0], CultureInfo.InvariantCulture);
                _duration = float.Parse(data[1], CultureInfo.InvariantCulture);
                _range = float.Parse(data[2], CultureInfo.InvariantCulture);
                _angle = float.Parse(data[3], CultureInfo.InvariantCulture);
            }
        }

		private NavMeshAgent _navMeshAgent;

        private readonly Collider[] _colliders = new Collider[100];
        
        
	    public bool CanBeCast(Unit target)
	    {
			// Only distance is checked here. Direction is handled by the cone during the cast.
			return Vector3.Distance(_caster.gameObject.transform.position, target.gameObject.transform.position) <= _range;
	    }

        public bool Cast(Unit target)
        {
            _caster.StartCoroutine(dealDamagePerSecond(_caster));

            return true;
        }

        private IEnumerator dealDamagePerSecond(Unit caster)
        {
            IsBeingCast = true;

            float oldSpeed = _navMeshAgent.speed;
            _navMeshAgent.speed = 0f;

            _timePassed = 0f;
            // Example: damage 50, modifier 1.21 and duration 5 give 12.1 damage per second.
            float dps = (_damage * _dmgMod) / _duration;

            do
            {
                // The timestamp is taken before the two-frame wait, so deltaTime covers that wait
                // and the hits are scaled by it.
                _previousTime = Time.time;
                
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                // The configured angle is the full cone width, so half of it is passed as the
                // spread on each side.
                int size = PhysicsExtensions.ConeCastAllNonAlloc(caster.transform.position, _range, caster.transform.forward, _colliders, _angle / 2);

                // Deal damage to all the units that were found inside the cone.
                float deltaTime = Time.time - _previousTime;
                for (int i = 0; i < size; i++)
                {
                    Unit target = _colliders[i].GetComponent<Unit>();
                    if (target == null || target == caster)
                    {
                        continue;
                    }

                    damage(caster, target, dps * deltaTime);
                }

                // The loop is a do-while, so at least one damage tick happens even with a zero
                // duration.
                _timePassed += deltaTime;
            }
            while (_timePassed < _duration);

            _navMeshAgent.speed = oldSpeed;
            IsBeingCast = false;
        }

        private void damage(Unit caster, Unit target, float damage)
        {
            if (target.IsFriendWith(caster))
                return;

            this.Post(Events.UnitAbilityAttack, new AbilityAttackData {Attacker = caster, Defender = target, Damage = damage});
        }
    }
}
