/*
 * A Wait variant that ends once elapsed time reaches TotalWaitTime minus waitTime, reporting
 * finishStatus; with 2 and 0.5, it finishes after 1.5 seconds.
 */
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using ParadoxNotion.Design;

namespace EpicSim3.Battle.Ai
{
    public class RangedDelayTask : Wait
    {
        public NodeCanvas.Framework.BBParameter<float> TotalWaitTime = 1.0f;

        protected override string info
        {
            get { return "Wait " + TotalWaitTime + " - " + waitTime + " sec."; }
        }

        protected override void OnUpdate()
        {
            if (elapsedTime >= TotalWaitTime.value - waitTime.value)
            {
                EndAction(finishStatus == ParadoxNotion.CompactStatus.Success);
            }
        }
    }
}
