/*
 * Sets the agent's Charge or Run animator bool to setTo and finishes in the same call.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    public class AnimateRunStateTask : ActionTask<Animator>
    {
        private readonly int CHARGE_HASH_ID = Animator.StringToHash("Charge");
        private readonly int RUN_HASH_ID    = Animator.StringToHash("Run");

        public BBParameter<bool> setTo;

        protected override string info
        {
            get { return string.Format("Set Run/Charge to {0}", setTo); }
        }

        protected override void OnExecute()
        {
            var unit = agent.GetComponent<Unit>();
            // Charge is chosen when any feat has Type Charge and a Modifier above zero; a Charge
            // feat with Modifier 0 falls back to Run.
            var animationTrigger = unit.Data.Feats.Exists((x) => x.Type == FeatTypes.Charge && x.Modifier > 0) ? CHARGE_HASH_ID : RUN_HASH_ID;
            agent.SetBool(animationTrigger, setTo.value);
            EndAction();
        }
    }
}
