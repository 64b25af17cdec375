/*
 * An Animator state behaviour that, once the state has looped a random number of times, fires one
 * randomly chosen trigger per entry into the state.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace EpicSim3
{
    public class IdleMovementController : StateMachineBehaviour
    {
        [SerializeField] private List<string> triggerNames;
        [SerializeField] private Vector2 loopRange = new Vector2(1, 5);
        private int _counter;

        private bool _newLoop;

        private void Awake()
        {
            // Int Random.Range excludes its maximum, so the default (1, 5) gives 1 to 4 loops; the
            // count is drawn once, not on each entry.
            _counter = Random.Range((int)loopRange.x, (int)loopRange.y);
        }
        public override void OnStateEnter (Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex) {
            _newLoop = true;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // normalizedTime counts completed loops plus the current fraction, so 3.0 means three
            // loops are done.
            if (stateInfo.normalizedTime < _counter || !_newLoop) return;
            
            animator.SetTrigger(triggerNames.Random());
            
            _newLoop = false;
        }
    }
}
