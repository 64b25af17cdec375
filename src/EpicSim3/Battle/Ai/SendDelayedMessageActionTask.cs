using System.Collections;
using NodeCanvas.Framework;
using UnityEngine;

namespace EpicSim3.Battle.Ai
{
    public class SendDelayedMessageActionTask : ActionTask
    {
        public float delay;

        /// <summary>
        /// The task ends immediately. SendRangedAttack follows after delay seconds, on a coroutine
        /// that halts if the unit's object is deactivated.
        /// </summary>
        protected override void OnExecute()
        {
            agent.GetComponent<Unit>().StartCoroutine(sendMessage());
            EndAction();
        }

        IEnumerator sendMessage()
        {
            yield return new WaitForSeconds(delay);
            agent.SendMessage("SendRangedAttack");
        }
    }
}
