using ExitGames.Client.Photon;
using System;


/// <summary>
/// Used to store info about a friend's online state and in which room he/she is.
/// </summary>
public class FriendInfo
{
    /// <summary>A name set by your game server.</summary>
    /// <remarks>
    /// This value is accessed by UserId.
    /// This name is not available (null or empty) when, for example, no authentication was used.
    /// </remarks>
    [Obsolete("Use UserId.")]
    public string Name { get { return this.UserId;  } }

    /// <summary>A userId set by your game server in PhotonNetwork.AuthValues.</summary>
    /// <remarks>This is https://doc.photonengine.com/en/realtime/current/connection-and-authentification/authentication-values and they are passed to the custom endpoint to get the friend list.</remarks>
    public string UserId { get; protected internal set; }

    /// <summary>Friend's online state. False means offline, true otherwise.</summary>
    public bool IsOnline { get; protected internal set; }

    /// <summary>The name of the room a friend is currently in. Null or empty if not in a room.</summary>
    public string Room { get; protected internal set; }

    /// <summary>True if the friend is online and currently in a room.</summary>
    public bool IsInRoom { get { return this.IsOnline && !string.IsNullOrEmpty(this.Room); } }

    /// <summary>
    /// Online friends read "playing" when in a room and "on master" otherwise.
    /// </summary>
    public override string ToString()
    {
        // Offline friends always read "offline" whatever Room holds. A tab separates the id from
        // the state.
        return string.Format("{0}\t is: {1}", UserId, this.IsOnline?(this.IsInRoom?"playing":"on master"):"offline");
    }
}
