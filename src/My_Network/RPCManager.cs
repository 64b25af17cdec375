/*
 * Runs named methods on GameObjects across the network. A sender calls AddCall with a holder
 * object's name, a method name, a target and an optional payload. Inside a room, AddCall sends one
 * of three PunRPCs through this object's PhotonView. Each receiver then finds the holder with
 * FindTarget and calls the method with SendMessage, which does nothing if the method is missing.
 * Outside a room, the string-target overloads run the method locally only when the target includes
 * the master client, while the player-target overloads do nothing. MessageValues payloads travel
 * as parallel type and value string arrays and are rebuilt on arrival.
 */
using My_General;
using System.Collections.Generic;
using UnityEngine;

namespace My_Network
{
    public class RPCManager : Photon.MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to the last RPCManager to wake.
        /// </summary>
        public static RPCManager Instance;

        /// <summary>
        /// This list runs parallel to HoldersNameHistory: the object at index i was cached under
        /// the name at index i, and FindTarget adds and removes entries from both lists together.
        /// </summary>
        private List<GameObject> HoldersHistory = new List<GameObject>();
        private List<string> HoldersNameHistory = new List<string>();
        public bool debuging = false;

        private void Awake()
        {
            // Debug logging is forced off outside the editor, whatever the inspector value.
            if (!Application.isEditor)
                debuging = false;

            Instance = this;
        }

        #region none values
        /// <summary>
        /// Sends to a single player. There is no local fallback, so outside a room the call is
        /// dropped.
        /// </summary>
        public void AddCall(string HolderName, string HolderMethod, PhotonPlayer playerTarget)
        {
            if (!NetworkMethods.IsInRoom())
                return;

            if (debuging)
                Debug.Log(HolderName + "|1|" + HolderMethod);

            photonView.RPC("RPC_Call", playerTarget, HolderName, HolderMethod);
        }
        #endregion

        #region classic values
        public void AddCall(string HolderName, string HolderMethod, PhotonPlayer playerTarget, MessageValues sendingValues)
        {
            if (!NetworkMethods.IsInRoom())
                return;

            if (debuging)
                Debug.Log(HolderName + "|2|" + HolderMethod);

            string[] Values, Types;
            // The payload is flattened into two string arrays of equal order because the RPC sends
            // those arrays rather than the MessageValues object.
            MessageValues.ValuesToLists(sendingValues, out Types, out Values);

            photonView.RPC("RPC_CallWithValues", playerTarget, HolderName, HolderMethod, Types, Values);
        }

        /// <summary>
        /// Accepted targets are "All", "AllB", "Master" and "OthersB"; RetTarget maps any other
        /// string to Others.
        /// </summary>
        public void AddCall(string HolderName, string HolderMethod, string Target = "Others")
        {
            if (!NetworkMethods.IsInRoom())
            {
                // Outside a room the local client stands in for the master and for all players.
                // "Others" and "OthersB" have no receiver, so nothing runs for them.
                if (Target == "Master" || Target == "All" || Target == "AllB")
                {
                    GameObject targetObject = FindTarget(HolderName);
                    if (targetObject != null)
                        targetObject.SendMessage(HolderMethod, SendMessageOptions.DontRequireReceiver);
                }
                return;
            }

            if (debuging)
                Debug.Log(HolderName + "|3|" + HolderMethod);

            PhotonTargets targetPhoton = RetTarget(Target);

            photonView.RPC("RPC_Call", targetPhoton, HolderName, HolderMethod);
        }

        /// <summary>
        /// In the local path the MessageValues object itself is passed to SendMessage. The
        /// networked path converts it to string arrays, which RPC_CallWithValues turns back into a
        /// MessageValues before calling the method.
        /// </summary>
        public void AddCall(string HolderName, string HolderMethod, MessageValues sendingValues, string Target = "Others")
        {
            if (!NetworkMethods.IsInRoom())
            {
                if (Target == "Master" || Target == "All" || Target == "AllB")
                {
                    GameObject targetObject = FindTarget(HolderName);
                    if (targetObject != null)
                        targetObject.SendMessage(HolderMethod, sendingValues, SendMessageOptions.DontRequireReceiver);
                }
                return;
            }

            if (debuging)
                Debug.Log(HolderName + "|4|" + HolderMethod);

            string[] Values, Types;
            MessageValues.ValuesToLists(sendingValues, out Types, out Values);

            PhotonTargets targetPhoton = RetTarget(Target);

            photonView.RPC("RPC_CallWithValues", targetPhoton, HolderName, HolderMethod, Types, Values);
        }

        public void AddCall(string HolderName, string HolderMethod, int sendingValues, string Target = "Others")
        {
            if (!NetworkMethods.IsInRoom())
            {
                if (Target == "Master" || Target == "All" || Target == "AllB")
                {
                    GameObject targetObject = FindTarget(HolderName);
                    if (targetObject != null)
                        targetObject.SendMessage(HolderMethod, sendingValues, SendMessageOptions.DontRequireReceiver);
                }
                return;
            }

            if (debuging)
                Debug.Log(HolderName + "|5|" + HolderMethod);

            PhotonTargets targetPhoton = RetTarget(Target);

            // The int goes over the wire as is, with no string conversion.
            photonView.RPC("RPC_CallWithIntValues", targetPhoton, HolderName, HolderMethod, sendingValues);
        }
        #endregion

        #region Transmiter
        /// <summary>
        /// The comparison is exact and case-sensitive, so "all" or "master" falls through to
        /// Others.
        /// </summary>
        private PhotonTargets RetTarget(string Targets)
        {
            if (Targets == "All")
                return PhotonTargets.All;
            else if (Targets == "AllB")
                return PhotonTargets.AllBuffered;
            else if (Targets == "Master")
                return PhotonTargets.MasterClient;
            else if (Targets == "OthersB")
                return PhotonTargets.OthersBuffered;

            return PhotonTargets.Others;
        }

        /// <summary>
        /// The object registry from NetworkInstantiate is checked first. Next, cached entries whose
        /// objects Unity has destroyed (they compare equal to null) are removed from both lists; i
        /// is stepped back so the entry that moves into the freed index is checked. If the registry
        /// has no match, the name cache is tried and then GameObject.Find, and a newly found object
        /// is cached. The cache key is the found object's own name. If Holder is a path such as
        /// "Parent/Child", the key is "Child", so later calls with the same path miss the cache and
        /// search again.
        /// </summary>
        private GameObject FindTarget(string Holder)
        {
            GameObject targetObject = NetworkInstantiate.Instance.ObjectWithName(Holder);

            for (int i = 0; i < HoldersHistory.Count; i++)
            {
                if (HoldersHistory[i] == null)
                {
                    HoldersHistory.RemoveAt(i);
                    HoldersNameHistory.RemoveAt(i);
                    i--;
                }
            }

            if (targetObject == null)
            {
                if (HoldersNameHistory.Contains(Holder))
                {
                    int index = HoldersNameHistory.IndexOf(Holder);
                    targetObject = HoldersHistory[index];
                }
                else
                {
                    targetObject = GameObject.Find(Holder);
                    if (targetObject == null)
                        return null;

                    HoldersHistory.Add(targetObject);
                    HoldersNameHistory.Add(targetObject.name);
                }
            }

            return targetObject;
        }
        #endregion

        #region RPC
        /// <summary>
        /// RPC_Call has no payload. FindTarget resolves the holder on each receiving client, so an
        /// object must have the same name on every client to be reached.
        /// </summary>
        [PunRPC]
        void RPC_Call(string Holder, string Method)
        {
            if (debuging)
                Debug.Log(Method);

            GameObject targetObject = FindTarget(Holder);

            if (targetObject != null)
                targetObject.SendMessage(Method, SendMessageOptions.DontRequireReceiver);
        }

        [PunRPC]
        void RPC_CallWithValues(string Holder, string Method, string[] Types, string[] Values)
        {
            if (debuging)
                Debug.Log(Method);

            GameObject targetObject = FindTarget(Holder);

            if (targetObject != null)
            {
                MessageValues messageValue = MessageValues.ListsToValue(Types, Values);
                targetObject.SendMessage(Method, messageValue, SendMessageOptions.DontRequireReceiver);
            }
        }

        [PunRPC]
        void RPC_CallWithIntValues(string Holder, string Method, int value)
        {
            if (debuging)
                Debug.Log(Method);

            GameObject targetObject = FindTarget(Holder);

            if (targetObject != null)
                targetObject.SendMessage(Method, value, SendMessageOptions.DontRequireReceiver);
        }
        #endregion
    }
}
