/*
 * Channels a cone of fire at a specific target. Cast starts a coroutine on the caster that plays
 * the casting effect and halts its NavMeshAgent. Every five frames it re-aims the caster if it has
 * drifted out of a 10-degree facing window, then cone-casts forward and posts UnitAbilityAttack to
 * non-friendly Units, with damage proportional to the elapsed time. The channel ends when the
 * accumulated time reaches the duration, or when a re-aim finds the target out of range or gone.
 * Then the effect stops and speed is restored. The Caster setter must run first, because it caches
 * components and the level multiplier.
 */
using System.Collections;
using Prime31.MessageKitLite;
using UnityEngine;
using UnityEngine.AI;
using System.Globalization;

namespace EpicSim3.Battle
{
    public class LiquidFireAbility : IAbility
    {
        private Unit _caster;
        private float _dmgMod;

        public Unit Caster
        {
            private get { return _caster; }
            set
            {
                _caster = value;
                _vfxController = value.GetComponent<VisualEffectsController>();
                _navMeshAgent = _caster.GetComponent<NavMeshAgent>();

                if (PlayerInfos.Instance)
                {
                    // The multiplier from general stats (default 1.1) is raised to level minus
                    // one. For example, level 2 gives 1.1.
                    _dmgMod = Mathf.Pow( PlayerInfos.Instance.MyGeneralStats.RetValueNum ( "LevelUpDamageMod", 1.1f ), _caster.GetComponent<AiSpawnController>().Level - 1 );
                }
                else
                {
                    _dmgMod = 1.0f;
                }
            }
        }

        private float _damage;
        private float _duration;
        private float _range;
        private float _angle;

        private float _timePassed;
        private float _previousTime;
        
        private VisualEffectsController _vfxController;
        private NavMeshAgent _navMeshAgent;

        private readonly Collider[] _colliders = new Collider[100];

        public bool IsBeingCast { get; private set; }

        public string ExtraData
        {
            set
            {
                var data = value.Split('|');

                // Format is "damage|duration|range|angle". float.Parse throws on a malformed or
                // missing field.
                _damage = float.Parse(data[0], CultureInfo.InvariantCulture);
                _duration = float.Parse(data[1], CultureInfo.InvariantCulture);
                _range = float.Parse(data[2], CultureInfo.InvariantCulture);
                _angle = float.Parse(data[3], CultureInfo.InvariantCulture);
            }
        }

        public bool CanBeCast(Unit target)
        {
            // A missing caster or target makes the ability uncastable instead of throwing.
            if (Caster == null || target == null)
                return false;

            return Vector3.Distance(_caster.gameObject.transform.position, target.gameObject.transform.position) <= _range;
        }

        public bool Cast(Unit target)
        {
            Caster.StartCoroutine(dealDamagePerSecond(Caster, target));

            return true;
        }

        private IEnumerator dealDamagePerSecond(Unit caster, Unit target)
        {
            IsBeingCast = true;

            _vfxController.PlayAbilityCasting();

            _timePassed = 0f;
            // Set once before the loop and then reset after each measurement, so every deltaTime
            // spans one five-frame wait.
            _previousTime = Time.time;

            float oldSpeed = _navMeshAgent.speed;
            _navMeshAgent.speed = 0f;

            float dps = (_damage * _dmgMod) / _duration;

            do
            {
                if (!isLookingAtTarget(caster, target))
                {
                    // Turns toward caster.Target if set, otherwise TargetPosition, which need not
                    // be the target passed to Cast.
                    Vector3 posToLook = caster.Target != null ? caster.Target.transform.position : caster.TargetPosition;
                    caster.transform.LookAt(posToLook);

                    // Range is only rechecked after a re-aim, so a target that stays in front is
                    // not range-checked here.
                    if (!CanBeCast(target))
                    {
                        // Breaking skips this tick's damage but still runs the cleanup after the
                        // loop.
                        break;
                    }
                }

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                // Half of the configured angle is passed, making _angle the full cone width.
                int size = PhysicsExtensions.ConeCastAllNonAlloc(caster.transform.position, _range, caster.transform.forward, _colliders, _angle / 2);

                // Deal damage to all the units that were found inside the cone.
                float deltaTime = Time.time - _previousTime;
                _previousTime = Time.time;

                for (int i = 0; i < size; i++)
                {
                    Unit other = _colliders[i].GetComponent<Unit>();
                    if (other == null || other == caster)
                    {
                        continue;
                    }

                    // Example: dps 10 over a tick of 0.08 s deals 0.8 to each enemy in the cone.
                    damage(caster, other, dps * deltaTime);
                }

                _timePassed += deltaTime;
            }
            while (_timePassed < _duration);

            _vfxController.StopAbilityCasting();
            IsBeingCast = false;
            _navMeshAgent.speed = oldSpeed;
        }

        private static bool isLookingAtTarget(Component caster, Component target)
        {
            if (caster == null || target == null)
                return false;

            Vector3 directionToTarget = target.transform.position - caster.transform.position;
            const float tolerance = 10.0f;
            // Signed angle about the up axis between the direction to the target and the caster's
            // facing. For example, a target 15 degrees to the side gives 15, which is not under
            // 10, so it counts as not looking.
            float angle = Vector3.SignedAngle(directionToTarget, caster.transform.forward, Vector3.up);
            
            return Mathf.Abs(angle) < tolerance;
        }

        private void damage(Unit caster, Unit target, float damage)
        {
            // Friendly units are filtered here rather than in the cone loop.
            if (target.IsFriendWith(caster))
                return;

            this.Post(Events.UnitAbilityAttack, new AbilityAttackData {Attacker = caster, Defender = target, Damage = damage});
        }
    }
}
