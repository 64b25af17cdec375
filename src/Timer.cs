/*
 * Runs a networked match through waiting, army spawning, battle and game over, and counts down the
 * two timed phases each frame. When a second player joins, the master client hides the room and
 * broadcasts SendStartTimer. Each StartTimer call is counted, and once the count reaches the
 * room's player count, TimerRoutine deducts trophies and enters ArmySpawning. When placing time
 * runs out, players outside the tutorial RPC FinishedTimer to the master. The master waits for
 * every player and for units to stop moving, then broadcasts CallReady to start Battle.
 * Disconnecting, leaving, and the BattleFinished call reset the shared counters and static flags.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using My_General;
using My_Network;
using EpicSim3.Battle.Ai;

public class Timer : Photon.MonoBehaviour
{
    /// <summary>
    /// Set to whichever instance ran Awake last; other code reaches the timer through this field.
    /// </summary>
    public static Timer Instance;
    /// <summary>
    /// Static, so shared by every instance; set true each frame while placing time remains and
    /// cleared by the reset handlers, battle end and the placing timeout.
    /// </summary>
    public static bool CanSpawn = false;
    /// <summary>
    /// Set true only in BattleTimerRoutine; MasterSwitched reads it to decide whether a new local
    /// master must take over the unit AI.
    /// </summary>
    public static bool battleStarted = false;

	/// <summary>
	/// Reused by two handshakes, the StartTimer count at match start and the FinishedTimer count
	/// after placing, so each path that starts a handshake resets it to 0 first.
	/// </summary>
	private int PlayersReady = 0;

    public Color Player1Text;
    public Color Player2Text;

    public PublicEnums.GameState ThisGameState;

    public InGame_Gui GameUI;
    public InGameDeck_Gui DeckUI;
    public GameOver_Gui GameOverUI;

    /// <summary>
    /// Update compares this with ThisGameState so that each state's entry actions run once, on the
    /// first frame after a change.
    /// </summary>
    [HideInInspector]
    public PublicEnums.GameState LastCheckGameState;
    /// <summary>
    /// Seconds left in the current timed phase; it keeps falling below zero, which the spawning
    /// timeout relies on.
    /// </summary>
    public float curTime;
    public bool Rejoined;

    /// <summary>
    /// Needs Ui_Manager.Instance to exist already, because the three UI panels are copied from it
    /// here.
    /// </summary>
    void Awake()
    {
        Instance = this;
        GameUI = Ui_Manager.Instance.inGame_Gui;
        DeckUI = Ui_Manager.Instance.inGameDeck_Gui;
        GameOverUI = Ui_Manager.Instance.gameOver_Gui;
    }

    /// <summary>
    /// Every subscription here is undone in both OnDisable and OnDestroy; removing a handler that
    /// is not subscribed leaves a C# event unchanged, so the second removal does nothing.
    /// </summary>
    void OnEnable()
    {
        NetworkManager.OnPlayerConnected += PlayerConnected;
        NetworkManager.OnMasterClientSwitch += MasterSwitched;
        NetworkManager.OnRoomLeft += LeftTheRoom;
        NetworkManager.OnPlayerDisonnected += PlayerDisconnect;
        NetworkManager.OnPhotonDisconnected += PhotonDisconnected;
        My_General.MainCallManager.OnCallMethod += Call;
    }

    void OnDisable()
    {
        NetworkManager.OnPlayerConnected -= PlayerConnected;
        NetworkManager.OnMasterClientSwitch -= MasterSwitched;
        NetworkManager.OnRoomLeft -= LeftTheRoom;
        NetworkManager.OnPlayerDisonnected -= PlayerDisconnect;
        NetworkManager.OnPhotonDisconnected -= PhotonDisconnected;
        MainCallManager.OnCallMethod -= Call;
    }

    void OnDestroy()
    {
        NetworkManager.OnPlayerConnected -= PlayerConnected;
        NetworkManager.OnMasterClientSwitch -= MasterSwitched;
        NetworkManager.OnRoomLeft -= LeftTheRoom;
        NetworkManager.OnPlayerDisonnected -= PlayerDisconnect;
        NetworkManager.OnPhotonDisconnected -= PhotonDisconnected;
        MainCallManager.OnCallMethod -= Call;
    }

    /// <summary>
    /// Does the same reset as LeftTheRoom: it returns to Waiting with counters and flags cleared,
    /// hides all three panels and resumes the menu music.
    /// </summary>
    void PhotonDisconnected()
    {
        battleStarted = false;
        PlayersReady = 0;
        CanSpawn = false;
        curTime = 0;
        GeneralCalls.DeactivateItem(DeckUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameOverUI.thisCanvasGroup.gameObject);
        ThisGameState = PublicEnums.GameState.Waiting;

        this.StopCoroutine("BattleTimerRoutine");
        this.StopCoroutine("FinishedTimerEnum");

        if (Audio_Manager.Instance)
            Audio_Manager.Instance.PlayMenuMusic();
    }

    void PlayerDisconnect(PhotonPlayer PlayerOut)
    {
        if (Application.isEditor)
            Debug.Log("Player " + PlayerOut.NickName + " disconnected");
    }

    void LeftTheRoom()
    {
        if (Application.isEditor)
            Debug.Log("LeftTheRoom");
        battleStarted = false;
        PlayersReady = 0;
        CanSpawn = false;
        curTime = 0;
        GeneralCalls.DeactivateItem(DeckUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameOverUI.thisCanvasGroup.gameObject);
        ThisGameState = PublicEnums.GameState.Waiting;

        this.StopCoroutine("BattleTimerRoutine");
        this.StopCoroutine("FinishedTimerEnum");

        if (Audio_Manager.Instance)
            Audio_Manager.Instance.PlayMenuMusic();
    }

    /// <summary>
    /// Queues the inventory request, waits until its name leaves the pending call list, then waits
    /// for the main canvas that LeaveRoom enables. It raises the loading slider to 100, so this
    /// final step follows LeaveRoom's 0 and 50 steps.
    /// </summary>
    IEnumerator GetUserInventory()
    {
        MessageValues sendValues = new MessageValues();
        My_Playfab.PlayfabManager.Instance.AddCall("GetUserInventory", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, true, true);

        yield return new WaitUntil(() => !My_Playfab.PlayfabManager.Instance.CallsName.Contains("GetUserInventory"));

        //THEN WAIT FOR THE MAIN CANVAS TO BE ACTIVATED
        yield return new WaitUntil(() => Ui_Manager.Instance.mainCanvas.enabled == true);

        yield return new WaitForSeconds(0.5f);
        //THEN WAIT THE ANIMATIONS
        sendValues = new MessageValues();
        sendValues.Integers.Add(100);
        sendValues.Booleans.Add(true);
        My_Playfab.PlayfabManager.Instance.AddCall("SetLoadingSlider", PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false, true);
    }

    /// <summary>
    /// Dispatches on the call's ID; any ID other than the two handled here is ignored.
    /// </summary>
    void Call(CallValues values)
    {

        if (values.ID == "BattleFinished")
        {
            if (Application.isEditor)
                Debug.Log("Set to game over");
            ThisGameState = PublicEnums.GameState.GameOver;

            // Every client runs this loop, but only the master clears the animation bools and
            // stops the behaviour trees, because the master drives the unit AI.
            List<EpicSim3.Battle.Unit> AliveUnits = FindObjectsOfType<EpicSim3.Battle.Unit>().ToList();
            AliveUnits.ForEach(unit =>
            {
                if (NetworkMethods.IsMaster())
                {
                    GeneralCalls.SetAnimBool(unit.GetComponent<Animator>(), "AttackBool", false);
                    GeneralCalls.SetAnimBool(unit.GetComponent<Animator>(), "Run", false);
                    GeneralCalls.SetAnimBool(unit.GetComponent<Animator>(), "Charge", false);
                    unit.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StopBehaviour(true);
                }
            });

            // ThisGameState stays GameOver, so Update's GameOver entry branch hides the deck and
            // game panels on the next frame.
            battleStarted = false;
            PlayersReady = 0;
            CanSpawn = false;
            curTime = 0;

            StopCoroutine("BattleTimerRoutine");
        }

        if (values.ID == "LeaveTheRoom")
        {
            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                TutorialManager.Instance.GoToNextStep();
            }
            StartCoroutine("LeaveRoom");
        }
    }

    /// <summary>
    /// Lets a client that becomes master during a battle take over the AI: it re-sends Ready
    /// locally and rebuilds AiManager's unit list. It then restarts each unit's behaviour tree and
    /// abilities and renumbers battle priorities.
    /// </summary>
    void MasterSwitched(PhotonPlayer newMaster)
    {
        if (Application.isEditor)
            Debug.Log("MasterSwitched to " + newMaster.NickName);
        if (newMaster.IsLocal && battleStarted)
        {
            CallValues sendCallValues = new CallValues
            {
                ID = "Ready",
                values = new MessageValues()
            };

            MainCallManager.Instance.CallTheMethod(sendCallValues);

            List<EpicSim3.Battle.Unit> AliveUnits = FindObjectsOfType<EpicSim3.Battle.Unit>().ToList();

            EpicSim3.Battle.Ai.AiManager.Instance.AllUnits = AliveUnits;

            // Priorities follow FindObjectsOfType order and start at 1; three units get 1, 2 and
            // 3.
            int id = 1;
            AliveUnits.ForEach(unit =>
            {
                unit.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StartBehaviour();
                unit.AbilitiesController.Init();
                unit.SendMessage("SetBattlePriorityInt", id, SendMessageOptions.DontRequireReceiver);
                id++;
            });
        }
    }

    /// <summary>
    /// Sets the loading slider to 0 and waits for the loading screen. It swaps the main and in-game
    /// canvases, moves the slider to 50, leaves the room, waits until the room is really left, then
    /// disconnects from Photon.
    /// </summary>
    IEnumerator LeaveRoom()
    {
        StartCoroutine("GetUserInventory");

        CallValues sendCallValues = new CallValues
        {
            ID = "SetLoadingSlider",
            values = new MessageValues()
        };
        sendCallValues.values.Integers.Add(0);
        sendCallValues.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(sendCallValues);

        yield return new WaitUntil(() => LoadingController.Instance.Loading.activeSelf == true);

        //THEN WAIT FOR THE MAIN SPINNER TO END
        yield return new WaitForSeconds(0.5f);
        Ui_Manager.Instance.SetMainCanvas(true);
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            // During the tutorial, mainGR is left disabled after the canvas swap.
            Ui_Manager.Instance.mainGR.enabled = false;
        }
        Ui_Manager.Instance.SetInGameCanvas(false);
        
        sendCallValues = new CallValues
        {
            ID = "SetLoadingSlider",
            values = new MessageValues()
        };
        sendCallValues.values.Integers.Add(50);
        sendCallValues.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(sendCallValues);

        yield return new WaitForSeconds(0.5f);
        NetworkMethods.LeaveRoom();

        // Disconnecting is held back until PhotonNetwork reports it is out of the room, so the
        // leave is not cut short.
        yield return new WaitUntil(() => PhotonNetwork.inRoom == false);

        NetworkMethods.LeavePhoton();
    }

    /// <summary>
    /// this will be called when a player joins the room
    /// </summary>
    /// <param name="player"></param>
    public void PlayerConnected(PhotonPlayer player)
    {
        // Runs once per match. Only the master acts, only when the room is full at two players,
        // and setting IsVisible false below stops later joins from passing this check again.
        if (PhotonNetwork.room.IsVisible && PhotonNetwork.room.PlayerCount == 2 && NetworkMethods.IsMaster())
        {
            ExitGames.Client.Photon.Hashtable Properties = new ExitGames.Client.Photon.Hashtable();
            {Properties.Add("Arena_Trophy", RoomManager.ReturnPropertyValue("Arena_Trophy", "0"));}
            {Properties.Add("IsOpen", "0");}

            // Keeps the room's Arena_Trophy value (defaulting to "0") and marks IsOpen as "0".
            PhotonNetwork.room.SetCustomProperties(Properties);

            PhotonNetwork.room.IsVisible = false;

            //ONLY THE MASTER CLIENT CAN SEND THIS
            if (ThisGameState == PublicEnums.GameState.Waiting)
                RPCManager.Instance.AddCall(transform.name, "SendStartTimer", "All");
        }
    }

    void OnApplicationQuit()
    {
        NetworkMethods.LeaveRoom();
    }

    /// <summary>
    /// Shows the deck panel for the placing phase. After the main canvas is actually disabled and
    /// half a second passes, it sends DisableWindow with the integer 6.
    /// </summary>
    IEnumerator DisableWindowOnTimer()
    {
        Ui_Manager.Instance.SetInGameCanvas(true);
        Ui_Manager.Instance.SetMainCanvas(false);

        GeneralCalls.ActivateItem(DeckUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameUI.thisCanvasGroup.gameObject);

        yield return new WaitUntil(() => !Ui_Manager.Instance.mainCanvas.enabled);
        yield return new WaitForSeconds(0.5f);

        CallValues sendCallValues = new CallValues
        {
            ID = "DisableWindow"
        };
        sendCallValues.values.Integers.Add(6);
        MainCallManager.Instance.CallTheMethod(sendCallValues);
    }

    void Update()
    {
        // All timer work is skipped while not in a room, so curTime freezes until the next join.
        if (PhotonNetwork.inRoom)
        {
            if (LastCheckGameState != ThisGameState)
            {
                if (ThisGameState == PublicEnums.GameState.ArmySpawning)
                {
                    StartCoroutine("DisableWindowOnTimer");
                    // Placing time comes from the ArmyAssignTime stat, 30 if absent; float.Parse
                    // throws on a non-numeric value.
                    curTime = float.Parse(PlayerInfos.Instance.MyGeneralStats.RetValue("ArmyAssignTime", "30"));
                }

                if (ThisGameState == PublicEnums.GameState.Battle)
                {
                    Ui_Manager.Instance.SetInGameCanvas(true);
                    Ui_Manager.Instance.SetMainCanvas(false);

                    GeneralCalls.DeactivateItem(DeckUI.thisCanvasGroup.gameObject);
                    GeneralCalls.ActivateItem(GameUI.thisCanvasGroup.gameObject);

                    // Battle length comes from the MatchTimeLimit stat, 60 if absent.
                    curTime = float.Parse(PlayerInfos.Instance.MyGeneralStats.RetValue("MatchTimeLimit", "60"));
                }

                if (ThisGameState == PublicEnums.GameState.GameOver)
                {
                    Ui_Manager.Instance.SetInGameCanvas(true);
                    Ui_Manager.Instance.SetMainCanvas(false);

                    GeneralCalls.DeactivateItem(DeckUI.thisCanvasGroup.gameObject);
                    GeneralCalls.DeactivateItem(GameUI.thisCanvasGroup.gameObject);
                }
                LastCheckGameState = ThisGameState;
            }
            else if (ThisGameState == PublicEnums.GameState.ArmySpawning)
            {
                curTime -= 1f * Time.deltaTime;

                if (curTime > 0)
                {
                    // For example, curTime 75.4 gives 1 minute and 15 seconds, shown as "01:15".
                    float TimerMinutes = Mathf.Floor(curTime / 60);
                    float TimerSeconds = Mathf.Floor(curTime % 60);
                    DeckUI.timeLeft_Txt.text = "Time Left : " + TimerMinutes.ToString("00") + ":" + TimerSeconds.ToString("00");
                    CanSpawn = true;
                }
                else
                {
                    DeckUI.timeLeft_Txt.text = "Time Left : 00:00";
                }

                // Waiting until -1 gives a full second at 00:00 before spawning stops. Clearing
                // CanSpawn makes this block run once, since nothing sets it true again while
                // curTime is not positive.
                if (curTime <= -1 && CanSpawn)
                {
                    ArenaManager.Instance.SingleArmy.StopSpawning();
                    CanSpawn = false;
                    if (!PlayerInfos.Instance.CompletedTutorial)
                    {
                        TutorialManager.Instance.GoToNextStep();
                    }
                    else
                    {
                        // Outside the tutorial, each client reports to the master only; the
                        // tutorial advances a step instead.
                        photonView.RPC("FinishedTimer", PhotonTargets.MasterClient);
                    }
                }
            }
            else if (ThisGameState == PublicEnums.GameState.Battle)
            {
                curTime -= 1f * Time.deltaTime;

                float TimerMinutes = Mathf.Floor(curTime / 60);
                float TimerSeconds = Mathf.Floor(curTime % 60);
                GameUI.timeLeft_Txt.text = TimerMinutes.ToString("00") + ":" + TimerSeconds.ToString("00");

                // TimeFinished is called on every frame while curTime is at or below zero, until
                // the state changes.
                if (curTime <= 0)
                {
                    SpawnManager.Instance.TimeFinished();
                }
            }
        }
    }

	/// <summary>
	/// This is called on the MASTER, so that only ONE object ends the battle
	/// </summary>
    [PunRPC]
    void FinishedTimer()
    {
        // Counts one more player whose placing time is over; restarting the coroutine keeps
        // repeated calls from running it twice.
        PlayersReady++;
        StopCoroutine("FinishedTimerEnum");
        StartCoroutine("FinishedTimerEnum");
    }

    /// <summary>
    /// Effectively works only on the master: it waits until FinishedTimer has counted every player
    /// in the room. It then polls every half second while any unit is still moving, and after that
    /// broadcasts CallReady and starts the unit AI.
    /// </summary>
    IEnumerator FinishedTimerEnum()
    {
        Debug.Log("FinishedTimerEnum");
        CanSpawn = false;

        if (NetworkMethods.IsMaster())
        {
            yield return new WaitUntil(() => PlayersReady >= PhotonNetwork.room.PlayerCount);

            List<EpicSim3.Battle.Unit> AllUnits = FindObjectsOfType<EpicSim3.Battle.Unit>().ToList();
            EpicSim3.Battle.Ai.AiManager.Instance.AllUnits = AllUnits;

            bool Found = true;
            // Starting at 10 and losing 0.5 per wait, the loop stops once no unit moves or after
            // at most 21 waits, about 10.5 seconds.
            float TimePassed = 10;
            while (Found && TimePassed >= 0)
            {
                Found = false;
                for (int i = 0; i < AllUnits.Count; i++)
                {
                    // Destroyed units compare as false under Unity's object equality, so they are
                    // skipped rather than failing GetComponent.
                    if (AllUnits[i] && AllUnits[i].GetComponent<AiSpawnController>().IsMoving())
                    {
                        Found = true;
                        break;
                    }
                }
                if (Found)
                {
                    yield return new WaitForSeconds(0.5f);
                    TimePassed -= 0.5f;
                }
            }

            int id = 1;
            RPCManager.Instance.AddCall(transform.name, "CallReady", "All");
            AllUnits.ForEach(unit =>
            {
                if (NetworkMethods.IsMaster())
                {
                    if (unit != null)
                    {
                        unit.GetComponent<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>().StartBehaviour();
                        unit.SendMessage("SetBattlePriorityInt", id, SendMessageOptions.DontRequireReceiver);
                    }
                    // id still increases for destroyed units, so each surviving unit keeps the
                    // priority of its list position.
                    id++;
                }
            });
        }
    }

    /// <summary>
    /// Reached by name through RPCManager from PlayerConnected; it clears the count before
    /// broadcasting StartTimer so that StartTimer calls start counting from zero.
    /// </summary>
    void SendStartTimer()
    {
        PlayersReady = 0;
        RPCManager.Instance.AddCall(transform.name, "StartTimer", "All");
    }

    /// <summary>
    /// Counts StartTimer arrivals. Only when the count equals the room's player count, on the
    /// second call in a two-player room, does it prepare the battle and enter ArmySpawning.
    /// </summary>
    void StartTimer()
    {
        PlayersReady ++;
        if (PlayersReady == PhotonNetwork.room.PlayerCount)
        {
            CallValues sendCallValues = new CallValues
            {
                ID = "StartBattlePrepare",
                values = new MessageValues()
            };

            MainCallManager.Instance.CallTheMethod(sendCallValues);

            TimerRoutine();
        }
    }

    /// <summary>
    /// Run on all clients by the master's broadcast; it switches to Battle before sending Ready,
    /// then refreshes the power text.
    /// </summary>
    void CallReady()
	{
        CallValues sendCallValues = new CallValues
        {
            ID = "Ready",
            values = new MessageValues()
        };

        BattleTimerRoutine();
        MainCallManager.Instance.CallTheMethod(sendCallValues);

        RPCManager.Instance.SendMessage("RefreshPowerText", SendMessageOptions.DontRequireReceiver);
	}

	public void TimerRoutine(){

		//NOW GET THE GAME HAS STARTED, PLAY THE HEROES MUSIC
		if (Audio_Manager.Instance)
			Audio_Manager.Instance.PlayBattleMusic ();

		Ui_Manager.Instance.SetArenaParentBattleUI ();
        
        //REFRESH THE POWER TEXT
        RPCManager.Instance.SendMessage("RefreshPowerText", string.Empty, SendMessageOptions.DontRequireReceiver);

        // TrophyLost is a comma-separated list indexed by arena. With "5,10,20" and ArenaId 1, the
        // shield is 10, and a player holding 7 trophies loses min(7, 10) = 7.
        string[] trophyLost = PlayerInfos.Instance.MyGeneralStats.RetValue("TrophyLost", string.Empty).Split(',');

        int trophyTaken = 10;
        int trophyShield = 10;
        // An arena index past the end of the list keeps the default loss of 10. A list entry that
        // fails to parse leaves trophyShield at 0, so nothing is lost.
        if(ArenaManager.Instance.ArenaId < trophyLost.Length)
        {
            int.TryParse(trophyLost[ArenaManager.Instance.ArenaId], out trophyShield);
            trophyTaken = Mathf.Min(PlayerInfos.Instance.MyStats.TrophyPoints, trophyShield);
        }

        // Rejoining skips the deduction, so trophies are taken once per match, at its start rather
        // than at its end.
        if (!ConnectionManager.Instance.Rejoining)
        {
            SpawnManager.Instance.TrophiesLost = trophyTaken;
            trophyTaken *= -1;

            SpawnManager.Instance.AddTrophy(trophyTaken);
        }

        // Clears the StartTimer count so the FinishedTimer handshake starts from zero.
        PlayersReady = 0;
        if (Application.isEditor)
            Debug.Log("Set to army spawning");
        ThisGameState = PublicEnums.GameState.ArmySpawning;
    }

	/// <summary>
	/// This actually starts the battle, in which all the soldiers will be freed up
	/// </summary>	
	public void BattleTimerRoutine()
    {
        if (Application.isEditor)
            Debug.Log("Set to battle");
        // Update sees the change on the next frame and starts the MatchTimeLimit countdown.
        ThisGameState = PublicEnums.GameState.Battle;

		GameUI.blueShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
		GameUI.blueShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
		GameUI.blueShieldRight.color = Ui_Manager.Instance.noGotShieldColor;

        RPCManager.Instance.SendMessage("RefreshPowerText", string.Empty, SendMessageOptions.DontRequireReceiver);
        battleStarted = true;
	}
}
