/*
 * Turns Photon's named callbacks into static C# events, so any script can react to connection,
 * lobby and room changes by subscribing, without being a Photon behaviour itself. Each private
 * method has the name of a PUN callback, and Photon calls it by that name on this component. The
 * method checks whether its event has subscribers and then raises it, passing Photon's argument
 * through unchanged. The RequireComponent attributes make Unity add the PhotonView and the other
 * network managers to the same GameObject. The events are static, so subscribers stay attached
 * until they remove themselves.
 */
using ExitGames.Client.Photon;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace My_Network
{
    [RequireComponent(typeof(PhotonView))]
    [RequireComponent(typeof(RoomManager))]
    [RequireComponent(typeof(SyncObjectsController))]
    [RequireComponent(typeof(NetworkInstantiate))]
    [RequireComponent(typeof(RPCManager))]
    public class NetworkManager : Photon.MonoBehaviour
    {
        #region Connection Delegate
        public delegate void PhotonConnected();
        public static event PhotonConnected OnPhotonConnected;
        private void OnConnectedToPhoton()
        {
            // Raising an event that has no subscribers would throw a NullReferenceException, so
            // every relay checks first.
            if (OnPhotonConnected != null)
                OnPhotonConnected();
        }

        public delegate void PhotonDisconnected();
        public static event PhotonDisconnected OnPhotonDisconnected;
        private void OnDisconnectedFromPhoton()
        {
            if (OnPhotonDisconnected != null)
                OnPhotonDisconnected();
        }

        public delegate void PhotonConnectFailed(DisconnectCause cause);
        public static event PhotonConnectFailed OnPhotonConnectFailed;
        /// <summary>
        /// The DisconnectCause from Photon goes to subscribers unchanged, so they can tell one
        /// failure reason from another.
        /// </summary>
        private void OnConnectionFail(DisconnectCause cause)
        {
            if (OnPhotonConnectFailed != null)
                OnPhotonConnectFailed(cause);
        }
        #endregion

        #region Lobby Delegate
        public delegate void JoinedLobby();
        public static event JoinedLobby OnLobbyJoined;
        private void OnJoinedLobby()
        {
            if (OnLobbyJoined != null)
                OnLobbyJoined();
        }

        /// <summary>
        /// The array is Photon's failure payload for a random join and is passed on without being
        /// read here.
        /// </summary>
        public delegate void JoinedRadnomRoomFail(object[] codeAndMsg);
        public static event JoinedRadnomRoomFail OnRandomRoomJoinFail;
        /// <summary>
        /// A random-join request from RoomManager.JoinRandomRoom that finds no matching room ends
        /// up here.
        /// </summary>
        private void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
            if (OnRandomRoomJoinFail != null)
                OnRandomRoomJoinFail(codeAndMsg);
        }

        public delegate void LeftLobby();
        public static event LeftLobby OnLobbyLeft;
        private void OnLeftLobby()
        {
            if (OnLobbyLeft != null)
                OnLobbyLeft();
        }

        public delegate void CreatedRoom();
        public static event CreatedRoom OnRoomCreated;
        private void OnCreatedRoom()
        {
            if (OnRoomCreated != null)
                OnRoomCreated();
        }

        public delegate void JoinedRoom();
        public static event JoinedRoom OnRoomJoined;
        private void OnJoinedRoom()
        {
            if (OnRoomJoined != null)
                OnRoomJoined();
        }

        public delegate void LeftRoom();
        public static event LeftRoom OnRoomLeft;
        private void OnLeftRoom()
        {
            if (OnRoomLeft != null)
                OnRoomLeft();
        }
        #endregion

        #region Room Delegate
        public delegate void PlayerConnected(PhotonPlayer PlayerIn);
        public static event PlayerConnected OnPlayerConnected;
        private void OnPhotonPlayerConnected(PhotonPlayer playerConnected)
        {
            if (OnPlayerConnected != null)
                OnPlayerConnected(playerConnected);
        }

        public delegate void PlayerDisconnected(PhotonPlayer PlayerOut);
        /// <summary>
        /// Subscribers must use the event name exactly as it is spelled here.
        /// </summary>
        public static event PlayerDisconnected OnPlayerDisonnected;
        private void OnPhotonPlayerDisconnected(PhotonPlayer playerDisconnected)
        {
            if (OnPlayerDisonnected != null)
                OnPlayerDisonnected(playerDisconnected);
        }

        public delegate void MasterClientSwitched(PhotonPlayer newMaster);
        public static event MasterClientSwitched OnMasterClientSwitch;
        /// <summary>
        /// The argument is the player who is now master client, which may be the local player;
        /// NetworkMethods.IsMaster will then return true inside a room.
        /// </summary>
        private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            if (OnMasterClientSwitch != null)
                OnMasterClientSwitch(newMasterClient);
        }
        #endregion
    }
}
