/*
 * Places the shared arena and the active camera for whichever player joins, and shows or hides the
 * first player's area marker around battle setup. Player1Joined and Player2Joined each record this
 * component as Instance, move and rotate ArenaParent from that player's Option, place that
 * player's camera from SpawnManager and switch the other camera off. The 1 and 2 keys call them
 * directly. MainCallManager messages drive the marker: StartBattlePrepare shows AreaPlayer1's
 * renderer and Ready hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaOptions : MonoBehaviour
{
	public static ArenaOptions Instance;
	public GameObject ArenaParent;
	public GameObject AreaPlayer1;

	public Option Player1Options;
	public Option Player2Options;
	public List<Transform> Player1Spawners = new List<Transform>();
	public List<Transform> Player2Spawners = new List<Transform>();

	/// <summary>
	/// Subscribes while enabled; OnDisable and OnDestroy both unsubscribe, and removing a handler
	/// that is no longer attached does nothing.
	/// </summary>
	void OnEnable()
	{
		My_General.MainCallManager.OnCallMethod += Call;
	}

	void OnDisable()
	{
		My_General.MainCallManager.OnCallMethod -= Call;
	}

	void OnDestroy()
	{
		My_General.MainCallManager.OnCallMethod -= Call;
	}

	void Call(My_General.CallValues values)
	{
		if (values.ID == "StartBattlePrepare")
		{
			BattlePrepare();
		}
		if (values.ID == "Ready")
		{
			BattleStart();
		}
	}

	public void BattlePrepare() 
	{
		AreaPlayer1.GetComponent<Renderer>().enabled = true;
	}

	public void BattleStart()
	{
		AreaPlayer1.GetComponent<Renderer>().enabled = false;
	}

	public void Player1Joined()
	{
		Instance = this;
		ArenaParent.transform.position = Player1Options.ArenaPosition;
		ArenaParent.transform.eulerAngles = Player1Options.ArenaRotation;

		SpawnManager.Instance.CameraPlayer1.transform.position = Player1Options.CameraPosition;
		My_General.GeneralCalls.ActivateItem(SpawnManager.Instance.CameraPlayer1);
		My_General.GeneralCalls.DeactivateItem(SpawnManager.Instance.CameraPlayer2);
	}

	public void Player2Joined()
	{
		Instance = this;
		ArenaParent.transform.position = Player2Options.ArenaPosition;
		ArenaParent.transform.eulerAngles = Player2Options.ArenaRotation;

		SpawnManager.Instance.CameraPlayer2.transform.position = Player2Options.CameraPosition;
		My_General.GeneralCalls.ActivateItem(SpawnManager.Instance.CameraPlayer2);
		My_General.GeneralCalls.DeactivateItem(SpawnManager.Instance.CameraPlayer1);
	}

	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
			Player1Joined();

		if (Input.GetKeyDown(KeyCode.Alpha2))
			Player2Joined();
	}
}

/// <summary>
/// Pose data for one player; ArenaRotation is applied as Euler angles in degrees.
/// </summary>
[System.Serializable]
public class Option
{
	public Vector3 ArenaPosition;
	public Vector3 ArenaRotation;
	public Vector3 CameraPosition;
}
