/*
 * Keeps a list of transforms whose position, rotation and scale are shared across the networked
 * room. Each frame, the master client compares every entry with the values it last recorded and
 * batches the moved ones into a single "UpdateSyncObjects" call sent to the other clients. On
 * those clients, UpdateSyncObjects stores the received values as targets, and Update then eases
 * each object toward them. Children are tracked in local space and root objects in world space.
 * Entries whose transform is gone or has no PhotonView are dropped while the list is walked.
 */
using My_General;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace My_Network
{
    public class SyncObjectsController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one other code reaches.
        /// </summary>
        public static SyncObjectsController Instance;

        public float minDistance = 1f;
        public float minAngle = 5f;

        [SerializeField] private List<SyncObject> AllSyncObjects = new List<SyncObject>();

        private void Awake()
        {
            // Awake overwrites any serialized or inspector value of minDistance with 0.25 before
            // the first Update reads it.
            minDistance = 0.25f;
            Instance = this;
        }

        /// <summary>
        /// Registers a transform or, if it is already listed, updates its flags in place, so the
        /// list never holds the same transform twice.
        /// </summary>
        public void AddObjectToSync(Transform syncObj, bool syncPosition, bool syncRotation, bool syncScale)
        {
            int index = AllSyncObjects.FindIndex(obj => obj.objectToSync == syncObj);

            if (index == -1)
            {
                // The Last* values of a new entry start at zero, so on the master ObjectMoved
                // reports a move, and the entry is sent, as soon as the object sits away from the
                // origin by more than the thresholds.
                SyncObject newSyncObject = new SyncObject()
                {
                    objectToSync = syncObj
                };

                if (syncObj.transform.parent != null)
                    newSyncObject.isChild = true;

                newSyncObject.Position = syncPosition;
                newSyncObject.Rotation = syncRotation;
                newSyncObject.Scale = syncScale;

                AllSyncObjects.Add(newSyncObject);
            }
            else
            {
                // On an existing entry, isChild is only set here, never cleared, so it stays true
                // once an entry has been seen with a parent.
                if (syncObj.transform.parent != null)
                    AllSyncObjects[index].isChild = true;

                AllSyncObjects[index].Position = syncPosition;
                AllSyncObjects[index].Rotation = syncRotation;
                AllSyncObjects[index].Scale = syncScale;
            }
        }

        private void Update()
        {
            //pause game
            if (Input.GetKeyDown(KeyCode.P))
            {
                // The P key toggles the global time scale between 0 and 1; while it is 0,
                // Time.deltaTime is 0 and the interpolation factors below stay at zero, so
                // followers stop moving.
                if (Time.timeScale == 0)
                {
                    Time.timeScale = 1;
                }
                else Time.timeScale = 0;
            }
            
            if(NetworkMethods.IsInRoom())
            {
                bool moved = false;
                // Names and vectors are collected in parallel, three vectors per name, and sent
                // once after the loop rather than once per object.
                MessageValues syncObjs = new MessageValues();

                //For each object to sync
                for (int i = 0; i < AllSyncObjects.Count; i++)
                {
                    if (AllSyncObjects[i].objectToSync && AllSyncObjects[i].objectToSync.GetComponent<PhotonView>())
                    {
                        //if user is master
                        if (NetworkMethods.IsMaster())
                        {
                            //if we moved the object
                            moved = ObjectMoved(AllSyncObjects[i].objectToSync);

                            if (moved)
                            {
                                if (AllSyncObjects[i].isChild)
                                {
                                    AllSyncObjects[i].LastPosition = AllSyncObjects[i].objectToSync.localPosition;
                                    AllSyncObjects[i].LastRotation = AllSyncObjects[i].objectToSync.localEulerAngles;
                                }
                                else
                                {
                                    // Recording the sent values on the master resets the baseline,
                                    // so the next send needs a fresh move past minDistance or
                                    // minAngle.
                                    AllSyncObjects[i].LastPosition = AllSyncObjects[i].objectToSync.position;
                                    AllSyncObjects[i].LastRotation = AllSyncObjects[i].objectToSync.eulerAngles;
                                }

                                AllSyncObjects[i].LastScale = AllSyncObjects[i].objectToSync.localScale;

                                syncObjs.Strings.Add(AllSyncObjects[i].objectToSync.name);
                                // All three vectors are added whatever the entry's flags are,
                                // keeping the fixed stride of three that UpdateSyncObjects relies
                                // on.
                                syncObjs.Vector3s.Add(AllSyncObjects[i].LastPosition);
                                syncObjs.Vector3s.Add(AllSyncObjects[i].LastRotation);
                                syncObjs.Vector3s.Add(AllSyncObjects[i].LastScale);
                            }
                        }
                        else//If we are not master make it update its target's values
                        if (ObjectMoved(AllSyncObjects[i].objectToSync) && AllSyncObjects[i].Assigned)
                        {
                            //Update position
                            if (AllSyncObjects[i].isChild)
                            {
                                if (AllSyncObjects[i].Position)
                                {
                                    // A gap over 5 units snaps the object straight to its target;
                                    // smaller gaps are eased, with a factor of 6 * deltaTime,
                                    // which at 60 fps is about 0.1, closing roughly a tenth of the
                                    // gap each frame.
                                    if (Vector3.Distance(AllSyncObjects[i].objectToSync.localPosition, AllSyncObjects[i].LastPosition) > 5)
                                    {
                                        AllSyncObjects[i].objectToSync.localPosition = AllSyncObjects[i].LastPosition;
                                    }
                                    else
                                        AllSyncObjects[i].objectToSync.localPosition = Vector3.Lerp(AllSyncObjects[i].objectToSync.localPosition, AllSyncObjects[i].LastPosition, 6 * Time.deltaTime);
                                }

                                if (AllSyncObjects[i].Rotation)
                                {
                                    AllSyncObjects[i].objectToSync.localEulerAngles = GeneralCalls.AngleLerp(AllSyncObjects[i].objectToSync.localEulerAngles, AllSyncObjects[i].LastRotation, 6 * Time.deltaTime);
                                }
                            }
                            else //Update position
                            {
                                if (AllSyncObjects[i].Position)
                                {
                                    if (Vector3.Distance(AllSyncObjects[i].objectToSync.localPosition, AllSyncObjects[i].LastPosition) > 5)
                                    {
                                        AllSyncObjects[i].objectToSync.position = AllSyncObjects[i].LastPosition;
                                    }
                                    else
                                        AllSyncObjects[i].objectToSync.position = Vector3.Lerp(AllSyncObjects[i].objectToSync.position, AllSyncObjects[i].LastPosition, 6 * Time.deltaTime);
                                }

                                if (AllSyncObjects[i].Rotation)
                                {
                                    AllSyncObjects[i].objectToSync.eulerAngles = GeneralCalls.AngleLerp(AllSyncObjects[i].objectToSync.eulerAngles, AllSyncObjects[i].LastRotation, 6 * Time.deltaTime);
                                }
                            }

                            if (AllSyncObjects[i].Scale)
                            {
                                AllSyncObjects[i].objectToSync.localScale = Vector3.Lerp(AllSyncObjects[i].objectToSync.localScale, AllSyncObjects[i].LastScale, 6 * Time.deltaTime);
                            }
                        }
                    }
                    else//Remove if missing
                    {
                        // Decrementing i after RemoveAt keeps the element that slid into this slot
                        // from being skipped.
                        AllSyncObjects.RemoveAt(i);
                        i--;
                    }
                }

                if (NetworkMethods.IsMaster())
                {
                    // The call is sent only when at least one object moved this frame, with
                    // "Others" as its target.
                    if (syncObjs.Strings.Count > 0)
                        RPCManager.Instance.AddCall(transform.name, "UpdateSyncObjects", syncObjs, "Others");
                }
            }
        }

        /// <summary>
        /// Entries are matched by object name, taking the first match. The vectors for the name at
        /// i sit at 3i, 3i+1 and 3i+2. For example, the second name (i = 1) reads indices 3, 4 and
        /// 5.
        /// </summary>
        private void UpdateSyncObjects(MessageValues values)
        {
            for (int i = 0; i < values.Strings.Count; i++)
            {
                int index = AllSyncObjects.FindIndex(syncObj => syncObj.objectToSync.name == values.Strings[i]);

                if (index != -1)
                {
                    if (AllSyncObjects[index].objectToSync.name == values.Strings[i])
                    {
                        // Only the components the entry syncs are overwritten; the other targets
                        // keep their previous values.
                        if (AllSyncObjects[index].Position)
                        {
                            AllSyncObjects[index].LastPosition = values.Vector3s[i * 3];
                        }

                        if (AllSyncObjects[index].Rotation)
                        {
                            AllSyncObjects[index].LastRotation = values.Vector3s[i * 3 + 1];
                        }

                        if (AllSyncObjects[index].Scale)
                        {
                            AllSyncObjects[index].LastScale = values.Vector3s[i * 3 + 2];
                        }

                        // Marking the entry as assigned lets the follower branch in Update start
                        // easing it.
                        AllSyncObjects[index].Assigned = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first tracked component whose gap from its recorded value passes the
        /// threshold. A transform that is not in the list returns false. For example, a position
        /// change from (0,0,0) to (0,0.3,0) gives a distance of 0.3, which passes the 0.25
        /// minDistance.
        /// </summary>
        public bool ObjectMoved(Transform obj)
        {
            int index = AllSyncObjects.FindIndex(syncObj => syncObj.objectToSync == obj);

            if (index != -1)
            {
                if (AllSyncObjects[index].isChild)
                {
                    if (AllSyncObjects[index].Position && Vector3.Distance(AllSyncObjects[index].objectToSync.localPosition, AllSyncObjects[index].LastPosition) > minDistance)
                    {
                        return true;
                    }

                    // Rotation is compared as the distance between Euler-angle vectors, measured
                    // against minAngle in degrees.
                    if (AllSyncObjects[index].Rotation && Vector3.Distance(AllSyncObjects[index].objectToSync.localEulerAngles, AllSyncObjects[index].LastRotation) > minAngle)
                    {
                        return true;
                    }
                }
                else
                {
                    if (AllSyncObjects[index].Position && Vector3.Distance(AllSyncObjects[index].objectToSync.position, AllSyncObjects[index].LastPosition) > minDistance)
                    {
                        return true;
                    }

                    if (AllSyncObjects[index].Rotation && Vector3.Distance(AllSyncObjects[index].objectToSync.eulerAngles, AllSyncObjects[index].LastRotation) > minAngle)
                    {
                        return true;
                    }
                }

                // Scale uses the same minDistance threshold as position, and is always read in
                // local space.
                if (AllSyncObjects[index].Scale && Vector3.Distance(AllSyncObjects[index].objectToSync.localScale, AllSyncObjects[index].LastScale) > minDistance)
                {
                    return true;
                }
            }

            return false;
        }
    }

    [Serializable]
    public class SyncObject
    {
        /// <summary>
        /// The transform that is synced; Update removes the entry once this reference is gone.
        /// </summary>
        public Transform objectToSync;

        public bool Position;
        public bool Rotation;
        public bool Scale;

        /// <summary>
        /// On the master these hold the last sent values; on other clients they hold the targets
        /// received from the master.
        /// </summary>
        public Vector3 LastPosition;
        public Vector3 LastRotation;
        public Vector3 LastScale;
        public Quaternion LastQuatRotation;

        /// <summary>
        /// When true, local position and rotation are compared and applied; when false, world
        /// values are used.
        /// </summary>
        public bool isChild;
        public bool Assigned;
    }
}
