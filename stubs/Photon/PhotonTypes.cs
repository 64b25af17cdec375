// Stand-in for Photon PUN classic data types (rooms, players, options, enums); not the real library.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum DisconnectCause { ExceptionOnConnect, SecurityExceptionOnConnect, DisconnectByServerTimeout, DisconnectByClientTimeout, DisconnectByServerLogic, Exception, InvalidAuthentication, MaxCcuReached, InvalidRegion }

public class PunRPC : System.Attribute { }

public class NetworkingPeer
{
    // Operations reach the in-process server at once; nothing stays queued.
    public bool SendOutgoingCommands() { return false; }
}

public class TypedLobby
{
    public string Name = string.Empty;
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public byte MaxPlayers;
    public int PlayerTtl, EmptyRoomTtl;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int id, string name) { IsLocal = isLocal; ID = id; NickName = name; }
    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsLocal { get; }
    public Hashtable CustomProperties { get; } = new Hashtable();
    public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

public class RoomInfo
{
    internal bool open = true, visible = true;
    internal int max, count;
    public string Name { get; internal set; }
    public bool IsOpen { get { return open; } }
    public bool IsVisible { get { return visible; } }
    public int MaxPlayers { get { return max; } }
    public virtual int PlayerCount { get { return count; } }
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();
    public override string ToString() { return "Room: '" + Name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + PlayerCount + "/" + max + " players."; }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    internal string[] lobbyProps;
    internal int emptyTtl, playerTtl, nextActor = 1;
    internal float emptySince;

    internal Room(string name, RoomOptions o)
    {
        o = o ?? new RoomOptions();
        Name = name; open = o.IsOpen; visible = o.IsVisible; max = o.MaxPlayers;
        lobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0];
        emptyTtl = o.EmptyRoomTtl; playerTtl = o.PlayerTtl;
        if (o.CustomRoomProperties != null) foreach (var kv in o.CustomRoomProperties) if (kv.Value != null) CustomProperties[kv.Key] = kv.Value;
    }

    public new bool IsOpen { get { return open; } set { open = value; } }
    public new bool IsVisible { get { return visible; } set { visible = value; } }
    public new int MaxPlayers { get { return max; } set { max = value; } }
    public override int PlayerCount { get { return players.Count; } }
    internal bool Full { get { return max > 0 && players.Count >= max; } }

    /// <summary>
    /// webForward is ignored. expectedValues is compared here at once, and a mismatch only logs a
    /// warning, whereas Photon sends both to the server, which checks them. The change callback
    /// reaches only this client.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null || propertiesToSet.Count == 0) return;
        if (expectedValues != null && expectedValues.Any(kv => !Equals(CustomProperties[kv.Key], kv.Value)))
        {
            UnityEngine.Debug.LogWarning("SetCustomProperties refused: expected values do not match the room's properties.");
            return;
        }
        var changed = new Hashtable();
        foreach (var kv in propertiesToSet)
        {
            if (kv.Value == null) CustomProperties.Remove(kv.Key); else CustomProperties[kv.Key] = kv.Value;
            changed[kv.Key] = kv.Value;
        }
        PhotonNetwork.Later(() => { if (PhotonNetwork.room == this) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed, true); });
    }

    internal void Elect() { if (master == null || !players.Contains(master)) master = players.OrderBy(p => p.ID).FirstOrDefault(); }

    internal bool Matches(Hashtable expected)
    {
        return expected == null || expected.All(kv => lobbyProps.Contains(kv.Key as string) && Equals(CustomProperties[kv.Key], kv.Value));
    }

    internal RoomInfo Listing()
    {
        var info = new RoomInfo { Name = Name, open = open, visible = visible, max = max, count = players.Count };
        foreach (var k in lobbyProps) if (k != null && CustomProperties.ContainsKey(k)) info.CustomProperties[k] = CustomProperties[k];
        return info;
    }
}
