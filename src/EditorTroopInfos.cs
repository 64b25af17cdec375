/*
 * Holds troop spawn settings on a scene marker and, in the editor only, scales the marker to match
 * its selected type.
 */
#pragma warning disable 168
#pragma warning disable 219
using UnityEngine;
[System.Serializable]
public class EditorTroopInfos:MonoBehaviour {
	public TroopsToSpawnInfos Infos;

	public void ChangeTypeSize()
	{
		if (Application.isEditor) {
			// Any type other than Small gets the wider 2.5 by 2.5 footprint.
			if (Infos.SelectedType == "Small") {
				transform.localScale = new Vector3 (1, 1, 1);
			} else {
				transform.localScale = new Vector3 (2.5f, 1, 2.5f);
			}
		}
	}
}
