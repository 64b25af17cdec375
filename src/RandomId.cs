using UnityEngine;
using My_General;
 
 /// <summary>
 /// Host only: sets a random animator float on each entry, sends CallMethod once per timed pass and
 /// sends CallExitMethod on exit.
 /// </summary>
 public class RandomId : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public Vector2 FirstTimeLimits;
    public Vector2 Limits;
    public string ValueChanging;
    public string CallMethod;
    public string CallExitMethod;
    public float Modifier = 1; 
    private bool notFirstTime=false;  
    /// <summary>
    /// Starts true so the first entry resets the timer. If the state is left before the call fires,
    /// the elapsed time carries into the next entry.
    /// </summary>
    private bool didCall = true;
    private float CurTime;
    private float limit = 0.1f;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (My_Network.NetworkMethods.IsMaster() )
        {   
          
            float val = 0;
            if (notFirstTime)
            {
                val = Random.Range(Limits.x, Limits.y);
            }
            else
            {
                val = Random.Range(FirstTimeLimits.x, FirstTimeLimits.y);
                notFirstTime = true;
            }
            animator.SetFloat(ValueChanging, val);
            // For example, a 2 s clip with Modifier 1.5 waits 3 s before CallMethod is sent.
            limit = stateInfo.length*Modifier;
            if (didCall)
            {
                CurTime = 0;
                didCall = false;
            }
        }
      
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (My_Network.NetworkMethods.IsMaster())
        {
            // Follows animator speed but ignores Time.timeScale. At speed 0.5 the wait takes twice
            // as long in real time.
            CurTime += animator.speed * Time.unscaledDeltaTime;
            if (CurTime >= limit && !didCall && CallMethod != string.Empty)
            {
          
                didCall = true;
                if (MainCallManager.Instance)
                {
                    CallValues values = new CallValues();
                    values.values = new MessageValues();
                    values.ID = CallMethod;
                    values.values.Strings.Add(animator.gameObject.name); // so we know what our calling;
                    MainCallManager.Instance.CallTheMethod(values);
                }
                
            }

        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (My_Network.NetworkMethods.IsMaster()&& MainCallManager.Instance &&CallExitMethod!=string.Empty)
        {
 
            CallValues values = new CallValues();
            values.values = new MessageValues();
            values.ID = CallExitMethod;
            values.values.Strings.Add(animator.gameObject.name); // so we know what our calling;
            MainCallManager.Instance.CallTheMethod(values);
        }
    }

}
