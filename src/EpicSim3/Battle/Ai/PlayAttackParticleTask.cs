/*
 * Triggers the agent's attack effect through VisualEffectsController.PlayAttack and succeeds at
 * once; the agent must carry that component.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace EpicSim3.Battle.Ai
{
    public class PlayAttackParticleTask : ActionTask
    {
        public BBParameter<List<ParticleSystem>> particles;

        protected override void OnExecute()
        {
            agent.GetComponent<VisualEffectsController>().PlayAttack();
            EndAction(true);
        }
    }
}
