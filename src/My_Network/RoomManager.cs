/*
 * Reads room custom properties, creates or joins rooms with shared options, and filters the
 * lobby's room list. The static readers treat a null property entry as absent and turn present
 * values into strings with ToString, so all value comparisons are string or parsed-int
 * comparisons. JoinCreateRoom and CreateRoom build the same RoomOptions; RetAllRooms and the
 * RetRoomsWithProperty overloads keep only rooms that are both open and visible.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;

namespace My_Network
{
    public class RoomManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the list methods are instance methods, so callers reach them through this
        /// field.
        /// </summary>
        public static RoomManager Instance;

        private void Awake()
        {
            Instance = this;
        }

        #region Properties
        /// <summary>
        /// Outside a room this returns false without touching PhotonNetwork.room.
        /// </summary>
        public static bool RoomHasProperty(string propertyName)
        {
            if (!PhotonNetwork.inRoom)
                return false;
            if (PhotonNetwork.room.CustomProperties[propertyName] == null)
                return false;

            return true;
        }
        /// <summary>
        /// The room comes from the lobby list, so only properties exposed to the lobby can be found
        /// here.
        /// </summary>
        public static bool RoomHasProperty(RoomInfo room, string propertyName)
        {
            if (room.CustomProperties[propertyName] == null)
                return false;

            return true;
        }
        public static string ReturnPropertyValue(string propertyName, string defaultValue)
        {
            if (!PhotonNetwork.inRoom)
                return defaultValue;
            if (PhotonNetwork.room.CustomProperties[propertyName] == null)
                return defaultValue;
            
            // Values are stringified, so an int property 5 comes back as "5".
            return PhotonNetwork.room.CustomProperties[propertyName].ToString();
        }
        public static string ReturnPropertyValue(RoomInfo room, string propertyName, string defaultValue)
        {
            if (room.CustomProperties[propertyName] == null)
                return defaultValue;

            return room.CustomProperties[propertyName].ToString();
        }
        #endregion

        #region Define Room
        public static void JoinCreateRoom(string[] customRoomPropertiesInLobby, Hashtable customRoomProperties, 
            bool isOpen, bool isVisible, int MaxClients, string roomName)
        {
            // Only the keys named in customRoomPropertiesInLobby are shown in lobby room listings,
            // so only those keys can be matched by the RetRoomsWithProperty methods.
            RoomOptions roomOptions = new RoomOptions()
            {
                CustomRoomProperties = customRoomProperties,
                CustomRoomPropertiesForLobby = customRoomPropertiesInLobby
            };
            // With both TTLs at zero, a leaving player is removed at once and an empty room closes
            // at once.
            roomOptions.PlayerTtl = 0;
            roomOptions.EmptyRoomTtl = 0;
            roomOptions.IsOpen = isOpen;
            roomOptions.IsVisible = isVisible;
            // The byte cast wraps values above 255: for example, 256 becomes 0, and 300 becomes
            // 44.
            roomOptions.MaxPlayers = (byte)MaxClients;

            // The options apply only if this call creates the room; joining an existing room keeps
            // that room's settings.
            PhotonNetwork.JoinOrCreateRoom(roomName, roomOptions, TypedLobby.Default);
        }

        public static void JoinRandomRoom(Hashtable customRoomProperties, int MaxClients)
        {
            // A room matches only if its lobby properties equal every entry in the filter; when no
            // room matches, NetworkManager.OnRandomRoomJoinFail is raised.
            PhotonNetwork.JoinRandomRoom(customRoomProperties, (byte)MaxClients);
        }

        public static void CreateRoom(string[] customRoomPropertiesInLobby, Hashtable customRoomProperties, 
            bool isOpen, bool isVisible, int MaxClients, string roomName)
        {
            RoomOptions roomOptions = new RoomOptions()
            {
                CustomRoomProperties = customRoomProperties,
                CustomRoomPropertiesForLobby = customRoomPropertiesInLobby
            };
            roomOptions.PlayerTtl = 0;
            roomOptions.EmptyRoomTtl = 0;
            roomOptions.IsOpen = isOpen;
            roomOptions.IsVisible = isVisible;
            roomOptions.MaxPlayers = (byte)MaxClients;

            PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
        }
        #endregion

        #region Return Rooms
        /// <summary>
        /// GetRoomList returns the lobby's current listing, so the result is empty unless the
        /// client is in the lobby and has received a room list.
        /// </summary>
        public List<RoomInfo> RetAllRooms()
        {
            List<RoomInfo> allValidRooms = new List<RoomInfo>();

            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                if (!room.IsOpen || !room.IsVisible)
                    continue;

                allValidRooms.Add(room);
            }

            return allValidRooms;
        }

        public List<RoomInfo> RetRoomsWithProperty(string propertyName)
        {
            List<RoomInfo> validRoomsWithProperty = new List<RoomInfo>();

            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                if (RoomHasProperty(room, propertyName))
                {
                    if (!room.IsOpen || !room.IsVisible)
                        continue;

                    validRoomsWithProperty.Add(room);
                }
            }

            return validRoomsWithProperty;
        }
        public List<RoomInfo> RetRoomsWithProperty(string propertyName, string certainValue)
        {
            List<RoomInfo> validRoomsWithCertainLevel = new List<RoomInfo>();

            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                if (RoomHasProperty(room, propertyName))
                {
                    if (!room.IsOpen || !room.IsVisible)
                        continue;

                    // The match is exact string equality on the stringified value, so "5" matches
                    // but "05" does not.
                    if (ReturnPropertyValue(room, propertyName, string.Empty) == certainValue)
                        validRoomsWithCertainLevel.Add(room);
                }
            }

            return validRoomsWithCertainLevel;
        }
        /// <summary>
        /// Both limits are exclusive: with downlimit 1 and uplimit 5, the values 2, 3 and 4 pass,
        /// while 1, 5 and any value that is not an integer are skipped.
        /// </summary>
        public List<RoomInfo> RetRoomsWithProperty(string propertyName, int downlimit, int uplimit)
        {
            List<RoomInfo> validRoomsWithCertainLevel = new List<RoomInfo>();

            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                if (!room.IsOpen || !room.IsVisible)
                    continue;

                int parsedInt;

                if (RoomHasProperty(room, propertyName))
                    if (int.TryParse(ReturnPropertyValue(room, propertyName, string.Empty), out parsedInt))
                        if (parsedInt > downlimit && parsedInt < uplimit)
                            validRoomsWithCertainLevel.Add(room);
            }

            return validRoomsWithCertainLevel;
        }
        #endregion
    }
}
