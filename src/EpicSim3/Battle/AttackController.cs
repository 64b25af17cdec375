/*
 * Turns attack animation moments into battle events. SendRangedAttack runs only offline or on the
 * master client. It notifies optional sibling receivers, briefly hides a configured object, and
 * tracks the target in the blackboard's target_locked flag. It then posts FireProjectile with
 * launch point, aim point and speed. SendMeleeAttack posts UnitMeleeAttack against the target, or
 * for area attacks against every foe found around it; HealthController handles those events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using My_Network;
using NodeCanvas.Framework;
using My_General;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(Unit)), RequireComponent(typeof(Blackboard))]
    public class AttackController : MonoBehaviour
    {
        [SerializeField, FormerlySerializedAs("_bow")]
        private Transform bow;
        [SerializeField]
        private GameObject toDeactivate;

        [SerializeField]
        private float deactivationDuration;

        private Unit _unit;
        private Blackboard _blackboard;
        private Unit _oldTarget;
        /// <summary>
        /// Reused buffer for OverlapSphereNonAlloc; hits beyond 100 colliders are not returned.
        /// </summary>
        private Collider[] _colliders = new Collider[100];

        void Awake()
        {
            _unit = GetComponent<Unit>();
            _blackboard = GetComponent<Blackboard>();
        }

        public void SendRangedAttack()
        {
            if (PhotonNetwork.offlineMode == false && NetworkMethods.IsMaster() == false)
                return;

            gameObject.SendMessage("CallAttackPriority", SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("PlayAttackAudio", SendMessageOptions.DontRequireReceiver);

            if (toDeactivate != null)
            {
                StartCoroutine(deactivateProjectileGameObject());
            }
            // target_locked is set true only when the target changes to a non-null unit;
            // SendMeleeAttack can set it false.
            if (_unit.Target != _oldTarget)
            {
                _oldTarget = _unit.Target;
                if (_oldTarget != null)
                    _blackboard.SetValue("target_locked", true);
            }
            // The end point is 0.75 units above the target's pivot, or the unit's TargetPosition
            // when there is no target.
            this.Post(Events.FireProjectile, new ProjectileAttackData
            {
                ProjectileType = _unit.Data.Attack.Projectile.Type,
                Details = _unit.Data.Attack.Projectile.Details,
                Attacker = _unit,
                Defender = _unit.Target,
                StartPosition = bow.position,
                EndPosition = _unit.Target != null
                    ? _unit.Target.transform.position + new Vector3(0, .75f, 0)
                    : _unit.TargetPosition,
                TravelSpeed = _unit.ProjectileTravelSpeed
            });
        }

        /// <summary>
        /// Hides toDeactivate for deactivationDuration seconds, then shows it again; overlapping
        /// calls run separate coroutines, and the first to finish reactivates it.
        /// </summary>
        IEnumerator deactivateProjectileGameObject()
        {
            toDeactivate.SetActive(false);
            yield return new WaitForSeconds(deactivationDuration);
            toDeactivate.SetActive(true);
        }

        public void SendMeleeAttack()
        {
            gameObject.SendMessage("PlayAttackAudio", SendMessageOptions.DontRequireReceiver);
            if (_unit.Target == null)
            {
                _blackboard.SetValue("target_locked", false);
                return;
            }
            _blackboard.SetValue("target_locked", true);
            if (_unit.IsAttackAoe)
            {
                // The sphere is centred on the target, not on this unit, with radius
                // AoeAttackRange.
                var size = Physics.OverlapSphereNonAlloc(_unit.Target.transform.position, _unit.AoeAttackRange, _colliders);
                for (int i = 0; i < size; i++)
                {
                    var unit = _colliders[i].gameObject.GetComponent<Unit>();
                    // Skips colliders without a Unit, this unit itself and non-foes, posting one
                    // event per remaining hit.
                    if (unit != null && unit != _unit && unit.IsFoeOf(_unit))
                        this.Post(Events.UnitMeleeAttack, _unit, unit);
                }
            }
            else
                this.Post(Events.UnitMeleeAttack, _unit, _unit.Target);
        }

        public void AttackAnimEnded()
        {
            this.Post(Events.AttackAnimationEnded, _unit);
        }
    }
}
