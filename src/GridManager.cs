/*
 * Editor context-menu tools that lay out a two-player tile grid and keep the tile names numbered,
 * plus a static Instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridManager : MonoBehaviour
{

    public static GridManager Instance;

    public Vector2 GridDimensions;
    public Material GridPlayer1, GridPlayer2;
    public GameObject GridPart;

    public List<GameObject> GridParts1 = new List<GameObject>();
    public List<GameObject> GridParts2 = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Numbers the active tiles on each side from 0; inactive tiles keep their names and take no
    /// number, so active, inactive, active become _0, unchanged, _1.
    /// </summary>
    [ContextMenu("RenameGrid")]
    void RenameGridParts()
    {
        int index = 0;
        for (int a = 0; a < GridParts1.Count; a++)
        {
            if (GridParts1[a].activeSelf)
            {
                GridParts1[a].name = "GridPart_1_" + index;
                index += 1;
            }
        }

        index = 0;
       
        for (int a = 0; a < GridParts2.Count; a++)
        {
            if (GridParts2[a].activeSelf)
            {
                GridParts2[a].name = "GridPart_2_" + index;
                index += 1;
            }
        }
    }

    [ContextMenu("MakeNewGrid")]
    void NewGrid()
    {
        // Removes the tiles from the previous build with DestroyImmediate, which also works in
        // edit mode from the context menu.
        for (int a = 0; a < GridParts1.Count; a++)
        {
            DestroyImmediate(GridParts1[a]);
        }

        for (int a = 0; a < GridParts2.Count; a++)
        {
            DestroyImmediate(GridParts2[a]);
        }

        GridParts1 = new List<GameObject>();
        GridParts2 = new List<GameObject>();

        for (int y = 0; y < GridDimensions.y; y++)
        {
            for (int x = 0; x < GridDimensions.x; x++)
            {
                GameObject gridObj = Instantiate(GridPart, new Vector3(x, 0, y), Quaternion.identity);
                // Rows below half the height go to player 0; for height 8 that is rows 0-3 against
                // 4-7, and for height 7 it is rows 0-3 against 4-6.
                if (y < GridDimensions.y / 2)
                {
                    gridObj.GetComponent<GridPartScript>().PlayerId = 0;
                    gridObj.GetComponent<Renderer>().sharedMaterial = GridPlayer1;
                    GridParts1.Add(gridObj);
                }
                else
                {
                    gridObj.GetComponent<GridPartScript>().PlayerId = 1;
                    gridObj.GetComponent<Renderer>().sharedMaterial = GridPlayer2;
                    GridParts2.Add(gridObj);
                }
                    // worldPositionStays true keeps each tile at its (x, 0, y) world position
                    // under this object.
                    gridObj.transform.SetParent(transform, true);
            }
        }
    }
}
