using System.Collections.Generic;
using UnityEngine;

namespace My_Network
{
	// Spawns Resources prefabs through Photon and keeps the name -> object table RPCManager finds RPC targets in.
	public class NetworkInstantiate : MonoBehaviour
	{
		public static NetworkInstantiate Instance;

		readonly Dictionary<string, GameObject> objectsByName = new Dictionary<string, GameObject> ();

		void Awake ()
		{
			Instance = this;
		}

		// newName empty keeps the clone's own name (death effects); scale <= 0 keeps the prefab's scale.
		public GameObject InstantiateAtNet (string resourcesPath, Vector3 position, Quaternion rotation, string newName, float scale)
		{
			GameObject spawned = PhotonNetwork.Instantiate (resourcesPath, position, rotation, 0);
			if (spawned == null)
				return null;
			if (scale > 0f)
				spawned.transform.localScale = Vector3.one * scale;
			if (!string.IsNullOrEmpty (newName)) {
				spawned.name = newName;
				AddObjectAndName (spawned, newName);
			}
			return spawned;
		}

		public void AddObjectAndName (GameObject target, string objectName)
		{
			if (target == null || string.IsNullOrEmpty (objectName))
				return;
			objectsByName [objectName] = target;
		}

		// Null when the name is unknown or its object is gone.
		public GameObject ObjectWithName (string objectName)
		{
			GameObject found;
			if (objectName == null || !objectsByName.TryGetValue (objectName, out found))
				return null;
			if (found == null) {
				objectsByName.Remove (objectName);
				return null;
			}
			return found;
		}
	}
}
