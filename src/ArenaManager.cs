/*
 * Picks and opens the battle arena when a player joins a room, then falls back to an AI opponent
 * if nobody else arrives. A join call restarts SetArena. SetArena waits for the trophy thresholds
 * in the player's stats, chooses the highest arena the room's trophy value meets, activates it and
 * forwards the join call to it. Started marks that SetArena is running, and a "CancelRoom" call
 * during that window leaves the Photon room.
 */
using UnityEngine;
using System.Collections.Generic;
using EpicSim3.Battle.SinglePlayer;
using System.Collections;

public class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last ArenaManager to wake becomes the instance.
    /// </summary>
    public static ArenaManager Instance;

    public int ArenaId;
    public ArmySpawner SingleArmy;
    /// <summary>
    /// Becomes true only when SetArena hands the match to SingleArmy, and is reset at the start of
    /// each SetArena.
    /// </summary>
    public bool isAiArmy;

    public List<ArenaOptions> AllArenas = new List<ArenaOptions>();

    [HideInInspector]
    public GameObject Arena;

	bool Started = false;

    // Start is called before the first frame update.
    void Awake()
    {
        Instance = this;
    }
    void OnEnable()
    {
        My_General.MainCallManager.OnCallMethod += Call;
    }
    void OnDisable()
    {
        My_General.MainCallManager.OnCallMethod -= Call;
    }
    void OnDestroy()
    {
        My_General.MainCallManager.OnCallMethod -= Call;
    }

    void Call(My_General.CallValues values)
    {
        if(values.ID == "CancelRoom")
        {
            Debug.Log(Started);
            if (Started)
            {
                Ui_Manager.Instance.SetInGameCanvas(false);
                Ui_Manager.Instance.SetMainCanvas(true);
                StopCoroutine("SetArena");
                Started = false;
                PhotonNetwork.LeaveRoom();
                // The window is closed half a second after leaving the room, through a
                // DisableWindow call that carries the integer 6.
                Invoke("CallDisalbeWindow", 0.5f);
            }
            
        }
        if (values.ID == "Player1Joined" || values.ID == "Player2Joined")
        {
			// Stopping the coroutine by name first keeps only one SetArena running when join calls
			// repeat.
			StopCoroutine("SetArena");
			StartCoroutine("SetArena", values.ID);
        }
    }
	void CallDisalbeWindow()
	{
        if (Application.isEditor)
            Debug.LogWarning("CallDisalbeWindow");
		My_General.CallValues values = new My_General.CallValues()
		{
			ID = "DisableWindow"
		};
		values.values.Integers.Add(6);
		My_General.MainCallManager.Instance.CallTheMethod(values);
		Ui_Manager.Instance.SetArenaParentBattleUI();
	}

    public IEnumerator SetArena(string Method)
    {
		isAiArmy = false;
        Started = true;
        SingleArmy.StopSpawning();
        // Blocks until the stats hold ArenaTrophies, a comma-separated list of thresholds indexed
        // like AllArenas.
        yield return new WaitUntil(() => PlayerInfos.Instance.MyGeneralStats.RetValue("ArenaTrophies", string.Empty) != string.Empty);
		// Uses the room property Arena_Trophy, or 0 when it is unset.
		int TrophyPoints = int.Parse(My_Network.RoomManager.ReturnPropertyValue("Arena_Trophy", "0"));
		if (PlayerInfos.Instance)
        {
            for (int i = 0; i < AllArenas.Count; i++)
            {
                AllArenas[i].gameObject.DeactivateItem();
			}
			string[] Choices = PlayerInfos.Instance.MyGeneralStats.RetValue("ArenaTrophies", string.Empty).Split(',');
            // Walks from the highest threshold down. For example, with "0,100,300" and 150
            // trophies: 300 fails and arena 2 is hidden, then 100 passes and arena 1 is chosen.
            for (int i = (Choices.Length - 1); i >= 0; i--)
            {
				int result = 0;
				if (int.TryParse(Choices[i], out result))
				{
					// Clamps to the last arena when there are more thresholds than arenas.
					int arenaint = Mathf.Min(AllArenas.Count - 1, i);
					// If User Has more trophy points than the arena is asking for
					if (TrophyPoints >= result)
					{
						ArenaId = arenaint;
						Arena = AllArenas[arenaint].gameObject;
						break;
					}
					// TLDR If they don't meet the points for the arena take the next one down until you find the right one
					else
					{
						AllArenas[arenaint].gameObject.DeactivateItem();
					}
				}
				// Unparsed entries and unmet thresholds fall back to arena 0, so when no threshold
				// is met arena 0 stays selected.
				ArenaId = 0;
				Arena = AllArenas[0].gameObject;
			}
		}

        if (Arena != null)
        {
            Debug.Log(Arena.name);
            Arena.ActivateItem();
            // The join ID, "Player1Joined" or "Player2Joined", is sent to the arena as the message
            // name.
            Arena.SendMessage(Method, SendMessageOptions.DontRequireReceiver);
            // Players who have not finished the tutorial enter it directly and never get an AI
            // opponent.
            if (!PlayerInfos.Instance.CompletedTutorial)
            {
                Ui_Manager.Instance.SetInGameCanvas(true);
                Ui_Manager.Instance.SetMainCanvas(false);
                TutorialManager.Instance.GoToNextStep();
            }
            else
            {
                if (Application.isEditor)
                {
					// In the editor, holding Space skips the wait; otherwise the editor waits 2
					// extra seconds.
					if (Input.GetKey(KeyCode.Space))
					{
						// Skip It Entirely
					}
					else
					{
						yield return new WaitForSeconds(PlayerInfos.Instance.MyGeneralStats.RetValueNum("WaitTimeForAiMatch", 4f));
						yield return new WaitForSeconds(2.0f);
					}
                }
                else
                {
                    yield return new WaitForSeconds(PlayerInfos.Instance.MyGeneralStats.RetValueNum("WaitTimeForAiMatch", 4f));
                }
                // If the player is still alone and the timer is still waiting, the room is hidden
                // and closed so no one else joins, and SingleArmy starts its countdown.
                if (My_Network.NetworkMethods.IsInRoom() && PhotonNetwork.room.PlayerCount == 1 && Timer.Instance.ThisGameState == PublicEnums.GameState.Waiting)
                {
                    isAiArmy = true;
                    PhotonNetwork.room.IsVisible = false;
                    PhotonNetwork.room.IsOpen = false;
                    SingleArmy.StartCountdown();
                }
            }
        }
        else
        {
            Debug.Log("No arena selected");
        }
        // Started is cleared at the end, so a "CancelRoom" call after this point is ignored.
        Started = false;
    }
}
