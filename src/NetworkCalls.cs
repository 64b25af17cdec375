using System;
using System.Collections;
using ExitGames.Client.Photon;
using My_General;
using My_Network;
using My_Playfab;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkCalls : Photon.MonoBehaviour
{
    public static NetworkCalls Instance;
    public bool AutoConnect;

    public bool AutoJoinMakeRoom;

    //Online
    public static int PlayerId;

    public static bool PlayerReady;
    private bool Loaded;

    public bool IsOnline;
    public bool isLocal;
    private bool Started;

    private void Start()
    {
        Instance = this;
        if (AutoConnect)
        {
            var myId = SystemInfo.deviceUniqueIdentifier;
#if UNITY_EDITOR
            myId += "Editor";
#endif
            NetworkMethods.ConnectOnPhoton(Application.version, myId);
        }

        if (!Loaded && !isLocal)
        {
            SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1, LoadSceneMode.Additive);
            Loaded = true;
        }
    }

    private void Update()
    {
        IsOnline = NetworkMethods.IsOnline();
    }

    private void OnEnable()
    {
        NetworkManager.OnLobbyJoined += LobbyJoined;
        NetworkManager.OnRoomJoined += RoomJoined;
        NetworkManager.OnRandomRoomJoinFail += RandomRoomJoinFail;
        MainCallManager.OnCallMethod += Call;
    }

    private void OnDisable()
    {
        NetworkManager.OnLobbyJoined -= LobbyJoined;
        NetworkManager.OnRoomJoined -= RoomJoined;
        NetworkManager.OnRandomRoomJoinFail -= RandomRoomJoinFail;
        MainCallManager.OnCallMethod -= Call;
    }

    private void OnDestroy()
    {
        NetworkManager.OnLobbyJoined -= LobbyJoined;
        NetworkManager.OnRoomJoined -= RoomJoined;
        NetworkManager.OnRandomRoomJoinFail -= RandomRoomJoinFail;
        MainCallManager.OnCallMethod -= Call;
    }

    private void Call(CallValues values)
    {
        if (values.ID == "LookForRoom")
        {
            Ui_Manager.Instance.SetArenaParentSearchingUI();
            var SendValues = new CallValues();
            SendValues.ID = "EnableWindow";
            SendValues.values.Integers.Add(6);
            MainCallManager.Instance.CallTheMethod(SendValues);
            StopCoroutine("LookForRoom");

            StartCoroutine("LookForRoom");
        }

        if (values.ID == "CancelRoom")
        {
            if (Started)
            {
                Started = false;
                StopCoroutine("LookForRoom");
                Ui_Manager.Instance.SetArenaParentBattleUI();
                Ui_Manager.Instance.SetInGameCanvas(false);
                Ui_Manager.Instance.SetMainCanvas(true);
                var SendValues = new CallValues();
                SendValues.ID = "DisableWindow";
                SendValues.values.Integers.Add(6);
                MainCallManager.Instance.CallTheMethod(SendValues);
            }

            Debug.Log(Started);
        }

        if (values.ID == "MakeTutorialRoom")
            StartCoroutine("MakeTutorialRoom");
    }

    private IEnumerator MakeTutorialRoom()
    {
        var sendValues = new MessageValues();
        PlayfabManager.Instance.AddCall("ConnectAtNet", PlayfabEnums.PlayfabCallTypes.ConnectNet, sendValues, true);
        yield return new WaitForSeconds(1.5f);
        yield return new WaitUntil(() => NetworkMethods.IsOnlineAndNotInRoom());
        yield return new WaitForSeconds(0.5f);
        yield return new WaitUntil(() => PhotonNetwork.insideLobby);
        yield return new WaitUntil(() => PlayerInfos.Instance.MyDeck.AllDecks.Count > 0);

        // Creates a room for tutorial
        var customRoomPropertiesInLobby = new[] {"Arena_Trophy"};
        var trophy = "0";
        var customRoomProperties = new Hashtable {{"Arena_Trophy", trophy}};
        var isOpen = false;
        var isVisible = false;
        var MaxClients = 1;
        var roomName = PhotonNetwork.playerName + "_Tutorial_Room_" + System.DateTime.UtcNow;
#if UNITY_EDITOR
        Debug.Log(roomName);
#endif
        RoomManager.CreateRoom(customRoomPropertiesInLobby, customRoomProperties, isOpen, isVisible,
            MaxClients, roomName);

        yield return new WaitUntil(() => NetworkMethods.IsInRoom());
        sendValues = new MessageValues();
        sendValues.Integers.Add(100);
        PlayfabManager.Instance.AddCall("SetLoadingSlider", PlayfabEnums.PlayfabCallTypes.LoadingMessage,
            sendValues, false);
    }

    private void RefreshCards()
    {
        //Get final cards
        var sendValues = new MessageValues();
        PlayfabManager.Instance.AddCall("GetCatalogItems", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);
        PlayfabManager.Instance.AddCall("GetTitleData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

        sendValues = new MessageValues();
        sendValues.Strings.Add("Abilities");
        PlayfabManager.Instance.AddCall("GetCatalogItems", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues,
            false, false);

        sendValues = new MessageValues();
        sendValues.Strings.Add("Feats");
        PlayfabManager.Instance.AddCall("GetCatalogItems", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues,
            false, false);

        sendValues = new MessageValues();
        sendValues.Strings.Add("Summons");
        PlayfabManager.Instance.AddCall("GetCatalogItems", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues,
            false, false);

        sendValues = new MessageValues();
        PlayfabManager.Instance.AddCall("GetUserInventory", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);
    }

    private IEnumerator LookForRoom()
    {
        Started = true;
        //Make sure everything is fully loaded
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0);
        PlayerInfos.Instance.GotReward = false;
        PlayerInfos.Instance.GotCrownReward = false;
        PlayerInfos.Instance.SaveDeck(PlayerInfos.Instance.MyDeck.SelectedDeck);
        var sendValues = new MessageValues();
        sendValues.Strings.Add("SelectedDeck");
        sendValues.Strings.Add(PlayerInfos.Instance.MyDeck.SelectedDeck.ToString());
        PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);
        RefreshCards();
        sendValues = new MessageValues();
        ConnectionManager.Instance.Rejoining = false;
#if UNITY_EDITOR
        Debug.Log("Set to waiting");
#endif
        Timer.Instance.LastCheckGameState = PublicEnums.GameState.Waiting;
        Timer.Instance.ThisGameState = PublicEnums.GameState.Waiting;
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0 &&
                                         PlayfabManager.Instance.CallsNameNoWatiting.Count == 0);
        PlayfabManager.Instance.AddCall("ConnectAtNet", PlayfabEnums.PlayfabCallTypes.ConnectNet, sendValues, true);
        yield return new WaitForSeconds(1.5f);
        yield return new WaitUntil(() => NetworkMethods.IsOnlineAndNotInRoom());
        yield return new WaitForSeconds(0.5f);
        yield return new WaitUntil(() => PhotonNetwork.insideLobby);
        yield return new WaitUntil(() => PlayerInfos.Instance.MyDeck.AllDecks.Count > 0);

        //Look for room
        var Found = false;
        SpawnManager.Instance.TrophiesLost = 0;

        var curTries = PlayerInfos.Instance.MyGeneralStats.RetValueNum("TriesLookingForRoom", 24);
        do
        {
            var AvailableRooms = RoomManager.Instance.RetRoomsWithProperty("Arena_Trophy",
                PlayerInfos.Instance.MyStats.TrophyPoints -
                PlayerInfos.Instance.MyGeneralStats.RetValueNum("Trophies_Max_Difference", 100),
                PlayerInfos.Instance.MyStats.TrophyPoints +
                PlayerInfos.Instance.MyGeneralStats.RetValueNum("Trophies_Max_Difference", 100));

            if (Application.isEditor)
                if (Input.GetKey(KeyCode.Space))
                    break;

            if (AvailableRooms.Count > 0)
            {
                var RoomName = AvailableRooms[0].Name;
                var DifTrophy = PlayerInfos.Instance.MyGeneralStats.RetValueNum("Trophies_Max_Difference", 100) + 10;
                var FoundTrophy = AvailableRooms[0].CustomProperties["Arena_Trophy"].ToString();
                for (var I = 0; I < AvailableRooms.Count; I++)
                    if (Mathf.Abs(
                            PlayerInfos.Instance.MyStats.TrophyPoints -
                            int.Parse(AvailableRooms[I].CustomProperties["Arena_Trophy"].ToString())) < DifTrophy &&
                        AvailableRooms[I].PlayerCount < AvailableRooms[I].MaxPlayers &&
                        AvailableRooms[I].CustomProperties["IsOpen"].ToString() == "1")
                    {
                        RoomName = AvailableRooms[I].Name;
                        FoundTrophy = AvailableRooms[I].CustomProperties["Arena_Trophy"].ToString();
                        Found = true;
                    }

                if (Found)
                {
                    var customRoomPropertiesInLobby = new[] {"Arena_Trophy", "IsOpen"};
                    var customRoomProperties = new Hashtable {{"Arena_Trophy", FoundTrophy}, {"IsOpen", "1"}};
                    var isOpen = true;
                    var isVisible = true;
                    var MaxClients = 2;
                    var roomName = RoomName;
                    RoomManager.JoinCreateRoom(customRoomPropertiesInLobby, customRoomProperties, isOpen, isVisible,
                        MaxClients, roomName);
                }

                break;
            }

            yield return new WaitForSeconds(0.25f);
            curTries--;
        } while (curTries > 0 || !Started);

        if (!Found)
        {
            CreateRoom();
        }
        else
        {
            yield return new WaitForSeconds(2f);
            if (!NetworkMethods.IsInRoom())
                CreateRoom();
        }

        Started = false;
    }

    //Creates a room that matches the ranking Id and creates an Id in the instance
    public void CreateRoom()
    {
        var customRoomPropertiesInLobby = new[] {"Arena_Trophy", "IsOpen"};
        var trophy = PlayerInfos.Instance.MyStats.TrophyPoints.ToString();
        var customRoomProperties = new Hashtable {{"Arena_Trophy", trophy}, {"IsOpen", "1"}};
        var isOpen = true;
        var isVisible = true;
        var MaxClients = 2;
        var roomName = PhotonNetwork.playerName + "_Room_"
                                                + DateTime.UtcNow.Day + DateTime.UtcNow.Month + DateTime.UtcNow.Year
                                                +
                                                DateTime.UtcNow.Hour + DateTime.UtcNow.Minute + DateTime.UtcNow.Second;
#if UNITY_EDITOR
        Debug.Log(roomName);
#endif
        RoomManager.CreateRoom(customRoomPropertiesInLobby, customRoomProperties, isOpen, isVisible,
            MaxClients, roomName);
    }

    private void RandomRoomJoinFail(object[] codeAndMsg)
    {
        var customRoomPropertiesInLobby = new[] {"Arena_Id"};
        var customRoomProperties = new Hashtable {{"Arena_Id", "1"}};
        var isOpen = true;
        var isVisible = true;
        var MaxClients = 2;
        var roomName = PhotonNetwork.playerName + "_Room_" + DateTime.UtcNow;
        RoomManager.CreateRoom(customRoomPropertiesInLobby, customRoomProperties, isOpen, isVisible,
            MaxClients, roomName);
    }

    private void LobbyJoined()
    {
        if (AutoJoinMakeRoom)
        {
            var customRoomPropertiesInLobby = new[] {"Arena_Id"};
            var customRoomProperties = new Hashtable {{"Arena_Id", "1"}};
            var isOpen = true;
            var isVisible = true;
            var MaxClients = 2;
            var roomName = PhotonNetwork.playerName + "_Room_" + DateTime.UtcNow;
            RoomManager.JoinCreateRoom(customRoomPropertiesInLobby, customRoomProperties, isOpen, isVisible,
                MaxClients, roomName);
        }
    }

    [PunRPC]
    private void AskForId(PhotonPlayer player)
    {
        var values = new MessageValues();
        if (PlayerId == 0)
            values.Integers.Add(1);
        else
            values.Integers.Add(0);
        RPCManager.Instance.AddCall(transform.name, "GetId", player, values);
    }

    private void GetId(MessageValues values)
    {
        if (values.Integers.Count > 0)
        {
            PlayerId = values.Integers[0];

            CallValues SendValues;
            if (PlayerId == 0)
            {
                SendValues = new CallValues();
                SendValues.ID = "Player1Joined";
                MainCallManager.Instance.CallTheMethod(SendValues);
            }
            else
            {
                SendValues = new CallValues();
                SendValues.ID = "Player2Joined";
                MainCallManager.Instance.CallTheMethod(SendValues);
            }

            PlayerReady = true;
        }
    }

    private void RoomJoined()
    {
        PlayerReady = false;
        if (PhotonNetwork.isMasterClient)
        {
            PlayerId = 0;
            PlayerReady = true;

            CallValues SendValues;
            if (PlayerId == 0)
            {
                SendValues = new CallValues();
                SendValues.ID = "Player1Joined";
                MainCallManager.Instance.CallTheMethod(SendValues);
            }
            else
            {
                SendValues = new CallValues();
                SendValues.ID = "Player2Joined";
                MainCallManager.Instance.CallTheMethod(SendValues);
            }
        }
        else
        {
            photonView.RPC("AskForId", PhotonTargets.MasterClient, PhotonNetwork.player);
        }
    }
}
