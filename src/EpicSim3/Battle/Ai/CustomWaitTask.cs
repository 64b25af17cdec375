/*
 * Waits WaitTime seconds of frame time, then ends with success or failure as FinishStatus says.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace EpicSim3.Battle.Ai
{
    public class CustomWaitTask : ActionTask
    {
        private                         float          _elapsedTime;
        public  BBParameter<float>     WaitTime     = 1f;
        public  CompactStatus          FinishStatus = CompactStatus.Success;

        protected override string info
        {
            get { return "Wait " + WaitTime + " sec."; }
        }

        protected override void OnUpdate()
        {
            _elapsedTime += Time.deltaTime;
            if (_elapsedTime >= WaitTime.value)
            {
                // Resetting lets the next run start from zero: with WaitTime 1 and 0.4-second
                // frames, the task ends on the third update, at 1.2.
                _elapsedTime = 0;
                EndAction(FinishStatus == CompactStatus.Success);
            }
        }
    }
}
