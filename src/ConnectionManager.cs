/*
 * Keeps a networked match going across an app pause and brings returning players up to date. On
 * pause inside a room it either freezes an AI match or leaves the room while remembering its name,
 * and on resume ReJoinRoomEnum rejoins that room. When a player connects mid-match, the master
 * client sends its timer value and game state to the others, and RecieveInfos adopts them.
 * GamePaused, RoomName and the Timer state are shared across these paths.
 */
using UnityEngine;
using System.Collections;
using My_General;
using PlayFab;
using My_Playfab;
using My_Network;
using UnityEngine.SceneManagement;


public class ConnectionManager : MonoBehaviour
{

    public static ConnectionManager Instance;

    /// <summary>
    /// When false, a pause inside a room leaves it and loads scene 0.
    /// </summary>
    public bool RejoinFuction;

    [HideInInspector]
    public bool GamePaused = false;

    [HideInInspector]
    public bool Rejoining;

    string RoomName = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        NetworkManager.OnPlayerConnected += PlayerConnected;
    }

    void OnDisable()
    {
        NetworkManager.OnPlayerConnected -= PlayerConnected;
    }

    void PlayerConnected(PhotonPlayer PlayerIn)
    {
        if (Application.isEditor)
        {
            Debug.Log("PlayerConnected " + PlayerIn.NickName + " " + Timer.Instance.ThisGameState);
        }
        // Both conditions must hold: the state is not Waiting and this client is the master.
        if(Timer.Instance.ThisGameState != PublicEnums.GameState.Waiting)
        if (PhotonNetwork.isMasterClient)
        {
            AskInfos();
        }
    }

    void AskInfos()
    {
        if (Application.isEditor)
        {
            Debug.Log("AskInfos");
        }

        MessageValues values = new MessageValues();
        // This order sets the indexes RecieveInfos reads: Floats[0] is the time and Integers[0]
        // the state.
        values.Floats.Add(Timer.Instance.curTime);
        values.Integers.Add((int)Timer.Instance.ThisGameState);
        RPCManager.Instance.AddCall(this.transform.name, "RecieveInfos", values, "Others");

    }

    void RecieveInfos(MessageValues values)
    {
        if (Application.isEditor)
        {
            Debug.Log("AskInfos");
        }

        Ui_Manager.Instance.SetInGameCanvas(true);
        Ui_Manager.Instance.SetMainCanvas(false);

        // Timer routines start only when the state changes, so a client already in the sender's
        // state keeps its running routine.
        if ((int)Timer.Instance.ThisGameState != values.Integers[0])
        {
            Timer.Instance.ThisGameState = (PublicEnums.GameState)values.Integers[0];

            if (Timer.Instance.ThisGameState == PublicEnums.GameState.ArmySpawning)
            {
                Timer.Instance.TimerRoutine();
            }
            else if (Timer.Instance.ThisGameState == PublicEnums.GameState.Battle)
            {
                // A client arriving in Battle also sends FinishedTimer to the master before
                // starting the battle timer.
                Timer.Instance.gameObject.GetComponent<PhotonView>().RPC("FinishedTimer", PhotonTargets.MasterClient, new object[0]);
                Timer.Instance.BattleTimerRoutine();
            }
            else if (Timer.Instance.ThisGameState == PublicEnums.GameState.GameOver)
            {
            }
        }

        Timer.Instance.curTime = values.Floats[0];

        CallValues SendCallValues = new CallValues { ID = "DeactivateSecLoading"};
        MainCallManager.Instance.CallTheMethod(SendCallValues);

        // Rejoined is cleared half a second later through SendRejoined.
        Invoke("SendRejoined", 0.5f);
    }

    void SendRejoined()
    {
        Timer.Instance.Rejoined = false;
    }

    public IEnumerator ReJoinRoomEnum(string RoomName)
    {
        Rejoining = true;

        Timer.Instance.LastCheckGameState = PublicEnums.GameState.Waiting;
        Timer.Instance.Rejoined = true;




        CallValues SendCallValues = new CallValues {ID = "ActivateSecLoading"};
        MainCallManager.Instance.CallTheMethod(SendCallValues);

        My_General.MessageValues sendValues = new My_General.MessageValues();
        PlayfabManager.Instance.AddCall("ConnectAtNet", PlayfabEnums.PlayfabCallTypes.ConnectNet, sendValues, true, true);

        // Waits for the reconnect to come online outside a room, then for the lobby, before
        // reading the room list.
        yield return new WaitUntil(() => NetworkMethods.IsOnlineAndNotInRoom());

        yield return new WaitUntil(() => PhotonNetwork.insideLobby);


        bool Found = false;
        // Joins only a room still listed under that name; if it is gone, the player is sent back
        // to the main canvas and the loading screen is hidden.
        foreach (RoomInfo roomObj in PhotonNetwork.GetRoomList())
        {
            if (roomObj.Name == RoomName)
            {
                PhotonNetwork.JoinRoom(RoomName);
                Found = true;
                break;
            }
        }

        if (!Found)
        {
            Ui_Manager.Instance.SetInGameCanvas(false);
            Ui_Manager.Instance.SetMainCanvas(true);

            SendCallValues = new CallValues { ID = "DeactivateSecLoading" };
            MainCallManager.Instance.CallTheMethod(SendCallValues);
        }
    }

    void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.F11))
            {
                // In the editor, F11 simulates a pause or resume, chosen by GamePaused.
                OnApplicationPause(!GamePaused);
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (PhotonNetwork.inRoom)
            {
                if (RejoinFuction)
                {
                    // Against an AI army the match is frozen with timeScale 0 and stays in the
                    // room.
                    if (ArenaManager.Instance.isAiArmy)
                    {
                        CallValues SendCallValues = new CallValues { ID = "ActivateSecLoading" };
                        MainCallManager.Instance.CallTheMethod(SendCallValues);
                        GamePaused = true;
                        Time.timeScale = 0f;

                    }
                    else
                    {
                        Timer.Instance.ThisGameState = PublicEnums.GameState.Waiting;
                        GamePaused = true;

                        // StopCoroutine by name stops only a coroutine started by name, which is
                        // how ReJoinRoomEnum is started on resume.
                        StopCoroutine("ReJoinRoomEnum");
                        RoomName = PhotonNetwork.room.Name;
                        PhotonNetwork.LeaveRoom(true);

                        // Sends the leave right away rather than waiting for the next regular
                        // dispatch.
                        PhotonNetwork.networkingPeer.SendOutgoingCommands();
                    }
                    
                   
                }
                else
                {
                    PhotonNetwork.LeaveRoom(true);
                    PhotonNetwork.networkingPeer.SendOutgoingCommands();
                    SceneManager.LoadScene(0);
                }
            }
        }
        else
        {
            if (RejoinFuction)
            {
                // A stored room name marks a pause that left the room; an empty one means no room
                // was left, and any AI-match freeze is undone.
                if (RoomName != string.Empty)
                {
                    StartCoroutine("ReJoinRoomEnum", RoomName);
                    GamePaused = false;
                }
                else
                {
                    Time.timeScale = 1f;

                    CallValues SendCallValues = new CallValues { ID = "DeactivateSecLoading" };
                    MainCallManager.Instance.CallTheMethod(SendCallValues);


                    GamePaused = false;
                }



                

               

                // Cleared so a later resume does not rejoin the same room again.
                RoomName = string.Empty;

            }
        }
    }
}
