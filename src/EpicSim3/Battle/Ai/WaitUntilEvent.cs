/*
 * Holds a behaviour tree branch until evt is posted with this agent's own Unit as payload, then
 * succeeds.
 */
using Prime31.MessageKitLite;
using NodeCanvas.Framework;

namespace EpicSim3.Battle.Ai
{
    public class WaitUntilEvent : ActionTask, IMessageReceiver<Unit>
    {
        public Events evt;
        Unit _unit;

        protected override string info
        {
            get { return "Wait until '" + evt + "' is received"; }
        }

        protected override string OnInit()
        {
            _unit = agent.GetComponent<Unit>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // The subscription lasts only while the task runs, because OnStop removes it, so
            // events sent before execution are missed.
            this.AddObserver(evt);
        }

        protected override void OnStop()
        {
            this.RemoveObserver(evt);
        }

        public void onMessageReceived(int messageType, Unit payload)
        {
            if (messageType == (int)evt && payload == _unit)
            {
                EndAction(true);
            }
        }
    }
}
