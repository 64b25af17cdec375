using My_Network;
using UnityEngine;

/// <summary>
/// Registers this transform with the sync controller once, in Awake; if the controller does not
/// exist yet, the object is never registered.
/// </summary>
public class SyncObject : MonoBehaviour
{
    public bool SyncPos;
    public bool SyncRot;
    public bool SyncScale;

    void Awake()
    {
        //WE JUST NEED THE CONTROLLER IN THE START
        if (SyncObjectsController.Instance)
            SyncObjectsController.Instance.AddObjectToSync(transform, SyncPos, SyncRot, SyncScale);
    }
}
