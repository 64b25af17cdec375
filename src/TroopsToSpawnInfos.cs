/*
 * Serializable spawn point data: a position, a size type defaulting to Small, and troop ids with
 * weights defaulting to 1.
 */
#pragma warning disable 168
#pragma warning disable 219
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TroopsToSpawnInfos {
	public Vector3 Position;
	public string SelectedType = "Small";
	public List<TroopsToSpawn> Troops = new List<TroopsToSpawn>();
}

[System.Serializable]
public class TroopsToSpawn
{
	public string TroopId;
	public int Weight = 1;
}
