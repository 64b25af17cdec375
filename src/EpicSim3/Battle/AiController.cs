/*
 * Owns a unit's behaviour tree and resets its targeting when the targeted unit dies. Awake caches
 * the Blackboard and BehaviourTreeOwner and subscribes to UnitDeath. Start keeps the owner's
 * embedded tree unless _useEmbedded is false; in that case it assembles a tree from the three tree
 * fields.
 */
using System.Collections;
using EpicSim3.Battle.Ai;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using Prime31.MessageKitLite;
using UnityEngine;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(BehaviourTreeOwner))]
    [RequireComponent(typeof(Blackboard))]
    public class AiController : MonoBehaviour, IMessageReceiver<Unit>
    {
        BehaviourTree          _enemySelectionBehaviourTree;
        BehaviourTree          _seekTargetBehaviourTree;
        BehaviourTree          _attackBehaviourTree;
        BehaviourTreeOwner     _behaviourTreeOwner;
        Blackboard             _blackboard;
        bool                   _useEmbedded = true;

        public  Vector3        TargetPosition { get; private set; }

        void Awake()
        {
            _blackboard = GetComponent<Blackboard>();
            _behaviourTreeOwner = GetComponent<BehaviourTreeOwner>();
            this.AddObserver(Events.UnitDeath);
        }

        void OnDestroy()
        {
            this.RemoveObserver(Events.UnitDeath);
        }

        void Start()
        {
            if (!_useEmbedded)
            {
                _behaviourTreeOwner.behaviour = BehaviourTreeAssembler.Assemble(name + " behaviour", _blackboard, _enemySelectionBehaviourTree, _seekTargetBehaviourTree, _attackBehaviourTree);
            }
        }

        /// <summary>
        /// Acts only when the dead unit is the blackboard's target. It records the unit's last
        /// position, pauses the tree, clears target and target_locked, and restarts a frame later,
        /// so the tree reruns from fresh blackboard values.
        /// </summary>
        IEnumerator clearTargetIfDead(Unit unit)
        {
            if (_blackboard.GetValue<Unit>("target") == unit)
            {
                TargetPosition = unit.transform.position;
                _behaviourTreeOwner.PauseBehaviour();
                _blackboard.SetValue("target", null);
                _blackboard.SetValue("target_locked", false);
                yield return new WaitForEndOfFrame();
                _behaviourTreeOwner.StartBehaviour();
            }
        }

        public void onMessageReceived(int messageType, Unit payload)
        {
            if (messageType == (int)Events.UnitDeath)
            {
                // Coroutines cannot start on an inactive object, so inactive units skip the reset.
                if (this.gameObject.activeInHierarchy)
                    StartCoroutine(clearTargetIfDead(payload));
            }
        }
    }
}
