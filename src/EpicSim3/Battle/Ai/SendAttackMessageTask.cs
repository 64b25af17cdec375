/*
 * Posts the chosen attack event from an attacker, either to the target or, for area attacks, to
 * every unit near it, then succeeds. With no target it fails at once. The attacker is the agent's
 * own Unit when UseSelf is set, and the blackboard Attacker otherwise.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    public class SendAttackMessageTask : ActionTask
    {
        private bool            _isAoe => IsAoe.value;
        public  Events          AttackMessage;
        public  BBParameter<bool> IsAoe;

        [ShowIf("_isAoe", 1)]
        public BBParameter<float> AoeRange;

        public bool UseSelf;

        [ShowIf("UseSelf", 0)]
        public BBParameter<Unit> Attacker;

        [BlackboardOnly]
        public BBParameter<Unit> Target;

        /// <summary>
        /// Reused buffer for the overlap query; at most 100 colliders are reported per area attack
        /// and extras are ignored.
        /// </summary>
        Collider[] colliders = new Collider[100];

        protected override string info
        {
            get { return $"Send {AttackMessage} Message"; }
        }

        protected override void OnExecute()
        {
            if (Target.value == null)
            {
                EndAction(false);
                return;
            }
            Unit attacker;
            if (UseSelf)
            {
                attacker = agent.GetComponent<Unit>();
            }
            else
            {
                attacker = Attacker.value;
            }

            if (IsAoe.value)
            {
                var targetCount = Physics.OverlapSphereNonAlloc(Target.value.transform.position, AoeRange.value, colliders);

                for (int i = 0; i < targetCount; i++)
                {
                    // Each collider is checked on its own, so any Unit reached, whatever its
                    // alliance, gets the message once for each of its colliders inside the sphere.
                    var unit = colliders[i].gameObject.GetComponent<Unit>();
                    if (unit != null)
                        this.Post(AttackMessage, attacker, unit);
                }
            }
            else
            {
                this.Post(AttackMessage, attacker, Target.value);
            }

            EndAction(true);
        }
    }
}
