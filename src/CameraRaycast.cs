/*
 * Handles mouse placement of the selected spawn card while in a network room. Each frame it casts
 * a ray from the mouse onto the grid layer. If that lands on a Grid-tagged object other than
 * Grid2, it casts four lines from this camera to the corners of a square around the hit point,
 * sized by the card's base scale. A click spawns only when the centre and all four corners hit,
 * handing the point to a GridPartScript or to SpawnManager.
 */
using EpicSim3;
using My_Network;
using UnityEngine;

public class CameraRaycast : MonoBehaviour
{
    public static CameraRaycast Instance;

    public bool UseGrid;

    public bool useDebug;
    public bool TestSpawn;

    private void Awake()
    {
        Instance = this;

        TestSpawn = false;
    }

    private void Update()
    {
        if (!NetworkMethods.IsInRoom())
        {
            return;
        }

        // Editor-only toggle: entering test mode starts a replay recording and leaving it stops
        // one.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Alpha0))
        {
            TestSpawn = !TestSpawn;

            if (TestSpawn)
            {
                ReplayManager.Instance.StartRecordingReplay();
            }
            else
            {
                ReplayManager.Instance.StopRecordingReplay();
            }
        }

        if (SpawnManager.Instance == null)
        {
            return;
        }

        if (SpawnManager.Instance.SelectedCard == null)
        {
            return;
        }

        if (SpawnManager.Instance.SelectedCard.Card == null)
        {
            return;
        }

        if (SpawnManager.Instance.SelectedCard.Card.ResourceObject == null)
        {
            return;
        }

        // Half of the card's "Base Scale" (default 1), so a scale of 2 puts the corners 1 unit out
        // on x and z.
        var size = SpawnManager.Instance.SelectedCard.Card.DataValueNum("Base Scale", 1f) / 2f;
        
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit, hit1 = new RaycastHit(), hit2 = new RaycastHit(), hit3 = new RaycastHit(), hit4 = new RaycastHit();

        var rayHit = 0;
        // The casts hit only layer 8.
        var gridMask = 1 << 8;

        if (Physics.Raycast(ray, out hit, 100, gridMask) && hit.collider.tag == "Grid" && hit.collider.gameObject.name != "Grid2")
        {
            rayHit++;
            
            // A corner counts only if the line from the camera first meets a Grid-tagged collider
            // on the grid layer other than Grid2, so a corner beyond the grid's edge fails.
            if (Physics.Linecast(transform.position, hit.point + new Vector3(size, -0.1f, size), out hit1, gridMask) &&
                hit1.collider.tag == "Grid" && hit1.collider.gameObject.name != "Grid2")
            {
                rayHit++;
            }

            if (Physics.Linecast(transform.position, hit.point + new Vector3(size, -0.1f, -size), out hit2, gridMask) &&
                hit2.collider.tag == "Grid" && hit2.collider.gameObject.name != "Grid2")
            {
                rayHit++;
            }

            if (Physics.Linecast(transform.position, hit.point + new Vector3(-size, -0.1f, size), out hit3, gridMask) &&
                hit3.collider.tag == "Grid" && hit3.collider.gameObject.name != "Grid2")
            {
                rayHit++;
            }

            if (Physics.Linecast(transform.position, hit.point + new Vector3(-size, -0.1f, -size), out hit4, gridMask) &&
                hit4.collider.tag == "Grid" && hit4.collider.gameObject.name != "Grid2")
            {
                rayHit++;
            }
        }

        // Casts that missed or never ran leave their RaycastHit at its default, so those lines are
        // drawn to the world origin.
        if (Application.isEditor)
        {
            Debug.DrawLine(transform.position, hit.point);
            Debug.DrawLine(transform.position, hit1.point, Color.grey);
            Debug.DrawLine(transform.position, hit2.point, Color.blue);
            Debug.DrawLine(transform.position, hit3.point, Color.yellow);
            Debug.DrawLine(transform.position, hit4.point, Color.red);
        }

        // 5 means the centre ray and all four corners hit valid grid, so the whole footprint lies
        // on the grid.
        if (Input.GetMouseButtonDown(0) && rayHit == 5)
        {
            if (UseGrid)
            {
                if (hit.collider.gameObject.GetComponent<GridPartScript>())
                {
                    hit.collider.gameObject.GetComponent<GridPartScript>().SpawnSoldier();
                }
            }
            else
            {
                if (Timer.battleStarted)
                {
                    Debug.Log("Battle Has Started");
                    return;
                }

                // Test mode skips SpawnManager.CheckIfSpawn but not the battle-started check
                // above.
                if (!TestSpawn && !SpawnManager.CheckIfSpawn())
                {
                    return;
                }

                if (hit.collider.gameObject.name == "Grid2")
                {
                    Audio_Manager.Instance.SpawnFail();
                    Debug.Log("Wrong Grid");
                    return;
                }
                
                SpawnManager.Instance.Spawn(hit.point);
            }
        }
    }
}
