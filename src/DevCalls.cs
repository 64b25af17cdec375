/*
 * Gives a scene object one method that makes the player leave the current network room.
 */
#pragma warning disable 168
#pragma warning disable 219
using UnityEngine;

public class DevCalls:MonoBehaviour {
	public void RestartApplication()
	{
		My_Network.NetworkMethods.LeaveRoom ();
	}
}
