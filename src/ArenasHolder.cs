/*
 * Holds an inspector-assigned list of arena objects and has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenasHolder : MonoBehaviour
{
	public List<GameObject> Arenas = new List<GameObject>();
}
