/*
 * Static helpers that wrap PhotonNetwork state checks and the calls for connecting, leaving a room
 * and disconnecting. Offline mode counts as not being in a room and not being master, so IsMaster,
 * IsInRoom and LeaveRoom act as if no room exists.
 */
using ExitGames.Client.Photon;
using UnityEngine;

namespace My_Network
{
    public static class NetworkMethods
    {
        /// <summary>
        /// Nothing happens unless the client is fully disconnected, so a call made while connecting
        /// or already connected is ignored.
        /// </summary>
        public static void ConnectOnPhoton(string gameVersion, string certainPhotonName = "", bool useInstantiateCache = true, bool autoCleanUp = false)
        {
            if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
                return;            

            // An empty name keeps the current PhotonNetwork.playerName, which MyNetId later
            // reports as the nickname.
            if (certainPhotonName != string.Empty)
                PhotonNetwork.playerName = certainPhotonName;

            PhotonNetwork.UsePrefabCache = useInstantiateCache;
            PhotonNetwork.autoCleanUpPlayerObjects = autoCleanUp;

            PhotonNetwork.ConnectUsingSettings(gameVersion);
        }

        public static void LeaveRoom()
        {
            if (IsInRoom())
                PhotonNetwork.LeaveRoom(true);
        }

        public static void LeavePhoton()
        {
            if (IsOnline())
                PhotonNetwork.Disconnect();
        }

        public static bool IsOnline()
        {
            return PhotonNetwork.connected;
        }

        public static bool IsOnlineAndNotInRoom()
        {
            // This is true only when the client is connected and outside any room, including the
            // moment after leaving one.
            if (PhotonNetwork.inRoom)
                return false;

            return PhotonNetwork.connected;
        }

        /// <summary>
        /// Outside a room no master client exists, so this returns false there as well as in
        /// offline mode.
        /// </summary>
        public static bool IsMaster()
        {
            if (PhotonNetwork.offlineMode)
                return false;

            if (!PhotonNetwork.inRoom)
                return false;

            return PhotonNetwork.isMasterClient;
        }

        public static bool IsInRoom()
        {
            if (PhotonNetwork.offlineMode)
                return false;

            return PhotonNetwork.inRoom;
        }

        public static string MyNetId()
        {
            return PhotonNetwork.player.NickName;
        }
    }
}
