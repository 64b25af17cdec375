/*
 * Marks a spot tied to one soldier and hides it once that soldier arrives. Each frame it measures
 * the soldier's distance. If the soldier is the local player's, has a NavMeshAgent and is within
 * 1.5 units, it broadcasts DisableIt to AllB. It destroys itself when the soldier is gone or the
 * room is left, and hides its renderer on Ready.
 */
using UnityEngine;

public class BaseOfSoldier : MonoBehaviour {

	public Transform Soldier;
	[SerializeField]
	private double Distance;
	[SerializeField]
	private double DistanceToCheck;
	[SerializeField]
	private bool Disabled;

	void OnEnable()
	{
		Disabled = false;
		My_Network.NetworkManager.OnRoomLeft += LeftRoom;
		My_General.MainCallManager.OnCallMethod += Call;
	}

	void OnDisable()
	{
		My_Network.NetworkManager.OnRoomLeft -= LeftRoom;
		My_General.MainCallManager.OnCallMethod -= Call;
	}

	void OnDestroy()
	{
		My_Network.NetworkManager.OnRoomLeft -= LeftRoom;
		My_General.MainCallManager.OnCallMethod -= Call;
	}

	void LeftRoom()
	{
		Destroy(gameObject);
	}

	void Call(My_General.CallValues values)
	{
		if (values.ID == "Ready")
		{
			GetComponent<Renderer>().enabled = false;
		}
	}

	void Update()
	{
		Distance = My_General.GeneralCalls.RetDistance(Soldier, transform);
		if (Soldier == null)
		{
			Destroy(gameObject);
		}
		else
		{
			if ((int)Soldier.GetComponent<EpicSim3.Battle.Unit>().Data.Alliance == NetworkCalls.PlayerId)
			{
				DistanceToCheck = 1.5f;
				if (Soldier.GetComponent<UnityEngine.AI.NavMeshAgent>() && Distance <= DistanceToCheck && !Disabled)
				{
					My_Network.RPCManager.Instance.AddCall(transform.name, "DisableIt", "AllB");
				}
			}
		}
	}

	public void DisableIt()
	{
		// The flag makes repeated DisableIt calls end the AreaSet animation once; OnEnable clears
		// it.
		if (Disabled)
			return;
		Disabled = true;
		GetComponent<AreaSet>().EndAnimation();
	}
}
