/*
 * A pooled Unit spawned for an owner. The minionData setter copies the owner, target, owner's
 * alliance and link flag. Start runs Init once. Park and Unpark hide and show the minion, and the
 * master relays both to other clients through Photon RPCs. A linked minion dies when a MinionDeath
 * event names its owner.
 */
using Prime31.MessageKitLite;
using NodeCanvas.Framework;
using UnityEngine;
using Photon;
using My_Network;

namespace EpicSim3.Battle
{
    [RequireComponent(typeof(Blackboard))]
    public class Minion : Unit, IMessageReceiver<Unit>, IPoolable
    {
        public int Id { get { return Data.Id; } }

        private Unit _owner;
        private bool _isLinkedToOwner;
        GameObject IPoolable.gameObject { get { return gameObject; } }

        public MinionData minionData
        {
            set
            {
                _owner = value.Owner;
                Target = value.Target;
                Data.Alliance = _owner.Data.Alliance;
                _isLinkedToOwner = value.LinkToOwner;
                gameObject.SendMessage("ResetHealthBar", SendMessageOptions.DontRequireReceiver);
            }
        }

        void Start()
        {
            Init();
        }

        [PunRPC]
        public void Park()
        {
            // show dead on everyone else
            if (NetworkMethods.IsMaster())
            {
                // Remote copies run this RPC with IsMaster false, so the call is not relayed back
                // again.
                gameObject.GetPhotonView().RPC("Park", PhotonTargets.Others);
            }

            // park on local
            GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StopBehaviour(true);
            Target = null;
            gameObject.SendMessage("AttackAnimEnded", SendMessageOptions.DontRequireReceiver);
            GetComponent<Animator>().SetBool("AttackBool", false);
            gameObject.SetActive(false);
            StopAllCoroutines();
        }

        [PunRPC]
        public void Unpark()
        {
            if (NetworkMethods.IsMaster())
            {
                gameObject.GetPhotonView().RPC("Unpark", PhotonTargets.Others);
            }
            // Start does not run again on reactivation, so Init is not repeated here.
            gameObject.SetActive(true);
        }

        public void onMessageReceived(int messageType, Unit payload)
        {
            if (messageType != (int)Events.MinionDeath)
            {
                return;
            }
            // Minions that are not linked outlive their owner.
            if (!_isLinkedToOwner)
            {
                return;
            }
            if (payload != _owner)
            {
                return;
            }
            HealthController.Die();
        }
    }
}
