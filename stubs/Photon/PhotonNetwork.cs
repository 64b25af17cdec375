// Stand-in for Photon PUN classic's PhotonNetwork: an in-process game server with one local client; not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    enum St { Disconnected, Connecting, Connected, Joining, Joined, Leaving, Disconnecting }
    static St state;
    static int epoch, lastSceneViewId;
    static bool offline, lobby;
    static Room current;
    static readonly List<Room> rooms = new List<Room>();
    static readonly List<GameObject> instantiated = new List<GameObject>();
    static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
    internal static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    public static bool UsePrefabCache = true;
    public static bool autoCleanUpPlayerObjects { get; set; } = true;
    public static bool autoJoinLobby { get; set; } = true;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool connected { get { return offline || state == St.Connected || state == St.Joining || state == St.Joined || state == St.Leaving; } }
    public static ConnectionState connectionState
    {
        get
        {
            if (offline) return ConnectionState.Connected;
            switch (state)
            {
                case St.Disconnected: return ConnectionState.Disconnected;
                case St.Connecting: return ConnectionState.Connecting;
                case St.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }
    public static bool insideLobby { get { return lobby; } }
    public static bool inRoom { get { return current != null && state == St.Joined; } }
    public static Room room { get { return current; } }
    public static bool isMasterClient { get { return offline || (current != null && current.master == player); } }
    public static PhotonPlayer masterClient { get { return offline ? player : current?.master; } }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && state != St.Disconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            epoch++; offline = value; lobby = false;
            if (current != null) { current = null; player.ID = -1; }
            state = value ? St.Connected : St.Disconnected;
            if (value) Send("OnConnectedToMaster");
        }
    }

    internal static void Later(Action a) { int e = epoch; Engine.Later(() => { if (e == epoch) a(); }); }

    internal static void Send(string name, object arg = null, bool hasArg = false)
    {
        foreach (var b in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (b == null || !b.isActiveAndEnabled) continue;
            var m = Photon.PunReflect.Find(b.GetType(), name, false, hasArg ? 1 : 0) ?? (hasArg ? Photon.PunReflect.Find(b.GetType(), name, false, 0) : null);
            if (m == null) continue;
            var ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) continue;
            try { m.Invoke(b, ps.Length == 0 ? null : new[] { arg }); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    static float Now { get { return Time.realtimeSinceStartup; } }

    /// <summary>
    /// No server is contacted and gameVersion is ignored: the callbacks run through Later. Rooms
    /// that are listed, created or joined afterwards exist only in this process, unlike Photon,
    /// where they live on the server and are shared with other clients.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline) { Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline."); offlineMode = false; }
        if (state != St.Disconnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state); return false; }
        state = St.Connecting;
        Later(() => { state = St.Connected; Send("OnConnectedToPhoton"); ToMaster(); });
        return true;
    }

    static void ToMaster()
    {
        if (autoJoinLobby) Later(() => { lobby = true; Send("OnJoinedLobby"); });
        else Send("OnConnectedToMaster");
    }

    public static void Disconnect()
    {
        if (offline)
        {
            offline = false; lobby = false; epoch++;
            LeftRoom(); state = St.Disconnected; Send("OnDisconnectedFromPhoton");
            return;
        }
        if (state == St.Disconnected || state == St.Disconnecting) return;
        epoch++; state = St.Disconnecting; lobby = false;
        Later(() => { LeftRoom(); state = St.Disconnected; Send("OnDisconnectedFromPhoton"); });
    }

    /// <summary>
    /// becomeInactive is ignored and the player is always removed from the room, whereas Photon
    /// keeps an inactive player in a room with a PlayerTtl so that it can rejoin.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (offline)
        {
            if (current == null) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room."); return false; }
            LeftRoom(); Send("OnConnectedToMaster");
            return true;
        }
        if (state != St.Joined) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room (state: " + state + ")."); return false; }
        state = St.Leaving;
        Later(() => { LeftRoom(); state = St.Connected; ToMaster(); });
        return true;
    }

    static void LeftRoom()
    {
        var r = current;
        if (r == null) return;
        current = null;
        r.players.Remove(player); r.Elect();
        if (r.players.Count == 0) r.emptySince = Now;
        player.ID = -1;
        if (autoCleanUpPlayerObjects) foreach (var go in instantiated) if (go != null) Object.Destroy(go);
        instantiated.Clear();
        Send("OnLeftRoom");
    }

    static void Purge() { rooms.RemoveAll(r => r.players.Count == 0 && Now - r.emptySince >= r.emptyTtl / 1000f); }
    static Room Find(string name) { Purge(); return rooms.FirstOrDefault(r => r.Name == name); }

    static void Enter(Room r, bool created)
    {
        if (created && !offline) rooms.Add(r);
        player.ID = r.nextActor++;
        r.players.Add(player); r.Elect();
        current = r; state = St.Joined; lobby = false;
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    static void Fail(string callback, short code, string message)
    {
        state = St.Connected;
        Send(callback, new object[] { code, message }, true);
    }

    static void Join(Room r)
    {
        if (!r.open) Fail("OnPhotonJoinRoomFailed", 32764, "Game closed");
        else if (r.Full) Fail("OnPhotonJoinRoomFailed", 32765, "Game full");
        else Enter(r, false);
    }

    static bool Op(string op, string name, RoomOptions options, bool createsOffline, Action work)
    {
        if (offline)
        {
            if (current != null) { Debug.LogError("PhotonNetwork." + op + " failed: already in a room."); return false; }
            Enter(new Room(name ?? "offline room", options), createsOffline);
            return true;
        }
        if (state != St.Connected) { Debug.LogError("PhotonNetwork." + op + " failed: the client must be connected and outside a room (state: " + state + ")."); return false; }
        state = St.Joining;
        Later(work);
        return true;
    }

    /// <summary>
    /// typedLobby is ignored, so every room goes into one list, whereas Photon keeps rooms per
    /// lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        roomName = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        return Op("CreateRoom", roomName, roomOptions, true, () =>
        {
            if (Find(roomName) != null) Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
            else Enter(new Room(roomName, roomOptions), true);
        });
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Op("JoinOrCreateRoom", roomName, roomOptions, true, () =>
        {
            var r = Find(roomName);
            if (r == null) Enter(new Room(roomName, roomOptions), true); else Join(r);
        });
    }

    public static bool JoinRoom(string roomName)
    {
        return Op("JoinRoom", roomName, null, false, () =>
        {
            var r = Find(roomName);
            if (r == null) Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist"); else Join(r);
        });
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return Op("JoinRandomRoom", null, null, true, () =>
        {
            Purge();
            var r = rooms.FirstOrDefault(x => x.open && x.visible && !x.Full && (expectedMaxPlayers == 0 || x.max == expectedMaxPlayers) && x.Matches(expectedCustomRoomProperties));
            if (r == null) Fail("OnPhotonRandomJoinFailed", 32760, "No match found"); else Enter(r, false);
        });
    }

    public static RoomInfo[] GetRoomList()
    {
        if (!lobby) return new RoomInfo[0];
        Purge();
        return rooms.Where(r => r.visible).Select(r => r.Listing()).ToArray();
    }

    internal static int AllocateSceneViewID() { while (views.ContainsKey(++lastSceneViewId)) { } return lastSceneViewId; }

    public static int AllocateViewID()
    {
        for (int i = 1; i < 1000; i++)
        {
            int id = player.ID * 1000 + i;
            if (!views.ContainsKey(id)) return id;
        }
        throw new Exception("AllocateViewID() failed. User " + player.ID + " is out of view ids, as all viewIDs are used.");
    }

    /// <summary>
    /// Creates the object only in this process, with no instantiate event sent to other clients as
    /// Photon does. Every view id and owner comes from the local player.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        if (!inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
        GameObject prefab;
        if (!UsePrefabCache || !prefabCache.TryGetValue(prefabName, out prefab))
        {
            prefab = Resources.Load<GameObject>(prefabName);
            if (UsePrefabCache && prefab != null) prefabCache[prefabName] = prefab;
        }
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
        if (prefab.GetComponent<PhotonView>() == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component."); return null; }
        GameObject go;
        PhotonView.instantiating = true;
        try { go = Object.Instantiate(prefab, position, rotation); }
        finally { PhotonView.instantiating = false; }
        foreach (var v in go.GetComponentsInChildren<PhotonView>(true))
        {
            v.viewID = AllocateViewID(); v.ownerId = player.ID; v.group = group; v.instantiationData = data;
        }
        instantiated.Add(go);
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null) { Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null."); return; }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Destroy(targetGo) failed, cause targetGo is null."); return; }
        var v = targetGo.GetComponent<PhotonView>();
        if (inRoom && v != null && !v.isMine && !isMasterClient) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient: " + targetGo.name); return; }
        instantiated.Remove(targetGo);
        Object.Destroy(targetGo);
    }

    internal static void ResetAll()
    {
        epoch++; state = St.Disconnected; offline = lobby = false; current = null; lastSceneViewId = 0;
        rooms.Clear(); instantiated.Clear(); prefabCache.Clear(); views.Clear();
        player = new PhotonPlayer(true, -1, "");
        UsePrefabCache = true; autoCleanUpPlayerObjects = true; autoJoinLobby = true;
    }
}

namespace Photon
{
    public static class StandIn
    {
        public static void Reset() { PhotonNetwork.ResetAll(); }
    }
}
