/*
 * A grid tile that gates soldier placement: its collider is on only when the camera raycaster uses
 * the grid, and SpawnSoldier checks the selection, tile owner, timer, energy and spawn limit
 * before it marks the tile as taken.
 */
using UnityEngine;

public class GridPartScript : MonoBehaviour
{
    public int PlayerId;
    bool isOccupied;

    void Start()
    {
        GetComponent<BoxCollider>().enabled = CameraRaycast.Instance.UseGrid;
    }


    public void SpawnSoldier()
    {
        if (SpawnManager.Instance.SelectedSoldier == null)
            return;
        if (isOccupied)
            return;

        if (NetworkCalls.PlayerId != PlayerId)
            return;

        if (!Timer.CanSpawn)
            return;

        if (!EnergyManager.energyManager.CheckRemoveCost(SpawnManager.Instance.SelectedSoldier.GetComponent<AiSpawnController>().EnergyCost))
            return;

        if (!SpawnManager.Instance.CheckAddCurSpawn()) return;

        isOccupied = true;
    }
}
