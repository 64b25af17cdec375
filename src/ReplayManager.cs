/*
 * Records a timeline of object spawns and position, rotation and scale changes during a networked
 * match. Recording starts when a join fills the room and stops on any disconnect, and Update
 * advances the clock only while recording. The Add*Step methods each append a Step stamped with
 * the current time and one payload, and do nothing while recording is off. Replay.SaveReplay
 * writes the collected steps as XML to a single file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Xml.Serialization;
using My_Network;

public class ReplayManager : MonoBehaviour {

    public static ReplayManager Instance;

    public Replay curReplay;

    /// <summary>
    /// Seconds since the current recording started, taken from unscaled frame time. It is stamped
    /// onto every step and reset to 0 on both start and stop.
    /// </summary>
    float time = 0;

    /// <summary>
    /// Gate for every Add*Step method: while false they return without touching curReplay.
    /// </summary>
    bool Recording = false;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        NetworkManager.OnPlayerConnected += PlayerConnected;
        NetworkManager.OnPlayerDisonnected += PlayerDisconnected;
    }
    private void OnDisable()
    {
        NetworkManager.OnPlayerConnected -= PlayerConnected;
        NetworkManager.OnPlayerDisonnected -= PlayerDisconnected;
    }
    private void OnDestroy()
    {
        NetworkManager.OnPlayerConnected -= PlayerConnected;
        NetworkManager.OnPlayerDisonnected -= PlayerDisconnected;
    }

    public void PlayerConnected(PhotonPlayer player)
    {
        // Recording starts when a join fills the room; in a two-player room the second join gives
        // 2 == 2. Each start replaces curReplay and discards any steps recorded before.
        if (PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers)
        {
            StartRecordingReplay();
        }
    }
    public void PlayerDisconnected(PhotonPlayer player)
    {
        // Any disconnect stops recording, but curReplay keeps its steps, so they can still be
        // saved afterwards.
        StopRecordingReplay();
    }


    public void AddInstantiateStep(string objPath, Vector3 position, Quaternion rotation, string newName)
    {
        if (!Recording)
            return;
        // Each Add*Step method fills exactly one payload field of its Step and leaves the others
        // null, so a reader has to check which one is set.
        Step NewStep = new Step();
        InstantiateObj newObj = new InstantiateObj();
        newObj.objectPrefabPath = objPath;
        newObj.objectStartPos = position;
        newObj.objectstartRotation = rotation;
        newObj.objName = newName;

        NewStep.time = time;
        NewStep.InstantiateObj = newObj;
        curReplay.AllSteps.Add(NewStep);
    }

    public void AddSyncPosStep(string objName, Vector3 position)
    {
        if (!Recording)
            return;
        Step NewStep = new Step();
        SyncPos NewObj = new SyncPos();

        NewObj.ObjectName = objName;
        NewObj.newPos = position;
        NewStep.time = time;
        NewStep.updatePostion = NewObj;
        curReplay.AllSteps.Add(NewStep);
    }

    public void AddSyncRotStep(string objName, Vector3 rotation)
    {
        if (!Recording)
            return;
        Step NewStep = new Step();
        SyncRot NewObj = new SyncRot();

        NewObj.ObjectName = objName;
        NewObj.newRot = rotation;
        NewStep.time = time;
        NewStep.updateRotation = NewObj;
        curReplay.AllSteps.Add(NewStep);
    }

    public void AddSyncScaleStep(string objName, Vector3 scale)
    {
        if (!Recording)
            return;
        Step NewStep = new Step();
        SyncScale NewObj = new SyncScale();

        NewObj.ObjectName = objName;
        NewObj.newScale = scale;
        NewStep.time = time;
        NewStep.updateScale = NewObj;
        curReplay.AllSteps.Add(NewStep);
    }


    public void StartRecordingReplay()
    {
        time = 0;

        curReplay = new Replay();

        Recording = true;
    }
    public void StopRecordingReplay()
    {
        time = 0;

        Recording = false;
    }

    private void Update()
    {
        if (Recording)
        {
            // Unscaled time keeps advancing when Time.timeScale is 0 or changed, so step times
            // follow real time.
            time += Time.unscaledDeltaTime;
        }
    }
}

/// <summary>
/// Steps are kept in the order they were added, and within one recording their times never decrease
/// because the clock only grows.
/// </summary>
[Serializable]
public class Replay
{
    [SerializeField]
    public List<Step> AllSteps = new List<Step>();

    public void SaveReplay()
    {
        // Always writes the same file name under Application.dataPath, and the StreamWriter opened
        // with append false overwrites any earlier replay.
        string strPath = Path.Combine(Application.dataPath, "Replay.xml");

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(Replay));
        Encoding encoding = Encoding.GetEncoding("UTF-8");
        using (StreamWriter streamWriter = new StreamWriter(strPath, false, encoding))
        {
            xmlSerializer.Serialize(streamWriter, this);
        }
    }
}

[Serializable]
public class Step
{
    /// <summary>
    /// Seconds from the start of the recording, not from the start of the game.
    /// </summary>
    public float time;
    public InstantiateObj InstantiateObj;
    public SyncPos updatePostion;
    public SyncRot updateRotation;
    public SyncScale updateScale;
}

[Serializable]
public class InstantiateObj
{
    public string objectPrefabPath;
    public string objName;
    public Vector3 objectStartPos;
    public Quaternion objectstartRotation;
}

[Serializable]
public class SyncPos
{
    public string ObjectName;
    public Vector3 newPos;
}
[Serializable]
public class SyncRot
{
    public string ObjectName;
    /// <summary>
    /// Held as a Vector3, unlike the Quaternion start rotation in InstantiateObj.
    /// </summary>
    public Vector3 newRot;
}
[Serializable]
public class SyncScale
{
    public string ObjectName;
    public Vector3 newScale;
}
