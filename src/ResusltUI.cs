/*
 * Shows the end-of-match screen for a networked match and records its result. Room events hide the
 * game and result panels. A "Won", "Lost" or "Tie" call from MainCallManager styles the panel and
 * runs SetCrowns, which scores both sides from SpawnManager's destroyed-army ratios, stores the
 * match, may add crowns, and after 1.5 seconds opens the panel through EnableGameOverUI. On
 * joining a room the local nickname is shown and sent to the other side, which receives it in
 * SetEnemyName. crowns and enemyCrowns carry SetCrowns' result over to EnableGameOverUI.
 */
using My_General;
using My_Network;
using UnityEngine;
using UnityEngine.UI;

public class ResusltUI : MonoBehaviour
{
    /// <summary>
    /// Assigned from Ui_Manager in Start, which Unity runs after OnEnable, so every handler below
    /// assumes Start has already run by the time it fires.
    /// </summary>
    [HideInInspector] public GameOver_Gui GameOverUI;
    /// <summary>
    /// Crown counts from the latest SetCrowns, each from 0 to 3; EnableGameOverUI compares them to
    /// pick the closing sound.
    /// </summary>
    private int crowns;
    private int enemyCrowns;

    private void Start()
    {
        GameOverUI = Ui_Manager.Instance.gameOver_Gui;
    }

    private void OnEnable()
    {
        // LeftRoom serves both leaving and disconnecting. OnDisable and OnDestroy remove the same
        // four handlers, and removing a handler that is no longer attached does nothing.
        NetworkManager.OnRoomJoined += JoinRoom;
        NetworkManager.OnRoomLeft += LeftRoom;
        MainCallManager.OnCallMethod += Call;
        NetworkManager.OnPhotonDisconnected += LeftRoom;

    }

    private void OnDisable()
    {
        NetworkManager.OnRoomJoined -= JoinRoom;
        NetworkManager.OnRoomLeft -= LeftRoom;
        MainCallManager.OnCallMethod -= Call;
        NetworkManager.OnPhotonDisconnected -= LeftRoom;
    }

    private void OnDestroy()
    {
        NetworkManager.OnRoomJoined -= JoinRoom;
        NetworkManager.OnRoomLeft -= LeftRoom;
        MainCallManager.OnCallMethod -= Call;
        NetworkManager.OnPhotonDisconnected -= LeftRoom;
    }

    /// <summary>
    /// Scores the ended match for both sides: every shield starts uncoloured, each side's percent
    /// decides how many to colour, and the result goes into the saved match history before the
    /// panel opens.
    /// </summary>
    void SetCrowns()
    {
        if (Application.isEditor)
        {
            Debug.Log("Set to game over");
        }
        Timer.Instance.ThisGameState = PublicEnums.GameState.GameOver;

        GameOverUI.blueShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.blueShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.blueShieldRight.color = Ui_Manager.Instance.noGotShieldColor;

        GameOverUI.redShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.redShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.redShieldRight.color = Ui_Manager.Instance.noGotShieldColor;


        SpawnManager SpawnManager = SpawnManager.Instance;

        // Player 0's own score is the share of army 2's power destroyed; player 1 measures army 1
        // instead. Example: Army2Power 200 with 150 destroyed gives 0.75, rounded to 75.
        float percentage = 0;
        // The power check keeps the division away from zero; percentage then stays 0.
        if (SpawnManager.Army2Power > 0)
        {
            percentage = (SpawnManager.CurArmy2PowerDestroyed * 1f) / SpawnManager.Army2Power;
        }

        if (NetworkCalls.PlayerId == 1)
        {
            percentage = 0;
            if (SpawnManager.Army1Power > 0)
            {
                percentage = (SpawnManager.CurArmy1PowerDestroyed * 1f) / SpawnManager.Army1Power;
            }
        }

        GameOverUI.blueShieldLeft.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.blueShieldCenter.color = Ui_Manager.Instance.noGotShieldColor;
        GameOverUI.blueShieldRight.color = Ui_Manager.Instance.noGotShieldColor;

        int myMatchPercentage = Mathf.RoundToInt((percentage * 100));

        crowns = 0;
        enemyCrowns = 0;

        // The enemy score mirrors the own score by measuring the other army.
        percentage = 0;
        if (SpawnManager.Army1Power > 0)
        {
            percentage = (SpawnManager.CurArmy1PowerDestroyed * 1f) / SpawnManager.Army1Power;
        }

        if (NetworkCalls.PlayerId == 1)
        {
            percentage = 0;
            if (SpawnManager.Army2Power > 0)
            {
                percentage = (SpawnManager.CurArmy2PowerDestroyed * 1f) / SpawnManager.Army2Power;
            }
        }
        int enemyMatchPercentage = Mathf.RoundToInt((percentage * 100));

        // An army with no power counts as fully destroyed for whichever score measures it, but
        // only while the other army has power; with both at zero both scores stay 0.
        if (SpawnManager.Army1Power == 0 && SpawnManager.Army2Power != 0)
        {
            if (NetworkCalls.PlayerId == 1)
            {
                myMatchPercentage = 100;
            }
            else
            {
                enemyMatchPercentage = 100;
            }
        }

        if (SpawnManager.Army2Power == 0 && SpawnManager.Army1Power != 0)
        {
            if (NetworkCalls.PlayerId == 0)
            {
                myMatchPercentage = 100;
            }
            else
            {
                enemyMatchPercentage = 100;
            }
        }

        // Thresholds are cumulative: 50 gives one crown, 75 two, 100 three, and each threshold
        // passed also lights its shield, so 80 lights left and centre and leaves crowns at 2.
        if (myMatchPercentage >= 50)
        {
            crowns = 1;
            GameOverUI.blueShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
        }

        if (myMatchPercentage >= 75)
        {
            crowns = 2;
            GameOverUI.blueShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
        }

        if (myMatchPercentage >= 100)
        {
            crowns = 3;
            GameOverUI.blueShieldRight.color = Ui_Manager.Instance.gotShieldColor;
        }

        if (enemyMatchPercentage >= 50)
        {
            enemyCrowns = 1;
            GameOverUI.redShieldLeft.color = Ui_Manager.Instance.gotShieldColor;
        }

        if (enemyMatchPercentage >= 75)
        {
            enemyCrowns = 2;
            GameOverUI.redShieldCenter.color = Ui_Manager.Instance.gotShieldColor;
        }

        if (enemyMatchPercentage >= 100)
        {
            enemyCrowns = 3;
            GameOverUI.redShieldRight.color = Ui_Manager.Instance.gotShieldColor;
        }
        // The enemy name is taken from the panel text that SetEnemyName fills.
        Match m = new Match
        {
            EnemyNickname = GameOverUI.enemyName_Txt.text,
            MyPercent = myMatchPercentage,
            EnemyPercent = enemyMatchPercentage
        };
        PlayerInfos.Instance.MyStats.PastMatches.Add(m);

        // Drops entries from the front of the list, the oldest, once more than five are stored;
        // with six stored, one removal leaves five.
        if (PlayerInfos.Instance.MyStats.PastMatches.Count > 5)
        {
            for (int i = 5; i < PlayerInfos.Instance.MyStats.PastMatches.Count; i++)
            {
                PlayerInfos.Instance.MyStats.PastMatches.RemoveAt(0);
            }
        }


        // Crowns are added only after the tutorial, while the result panel is still hidden, when
        // CrownPoints is below the value RetValueNum gives for "CrownsLimit", and when at least
        // one crown was earned.
        if (PlayerInfos.Instance.CompletedTutorial && !GameOverUI.thisCanvasGroup.gameObject.activeSelf && PlayerInfos.Instance.MyStats.CrownPoints < PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10) && crowns > 0)
        {
            SpawnManager.AddCrowns(crowns);
        }
        PlayerInfos.Instance.SaveMatches();

        // Invoke finds the method by its name string, so renaming EnableGameOverUI stops the panel
        // from opening.
        Invoke("EnableGameOverUI", 1.5f);
    }

    /// <summary>
    /// Result calls are ignored outside a room. Each outcome hides the in-game panel and sets the
    /// background and winner art before SetCrowns; only "Won" adds a reward crate, keyed by the
    /// arena id plus one as a string.
    /// </summary>
    void Call(CallValues values)
    {
        if (!NetworkMethods.IsInRoom())
        {
            return;
        }

        if (values.ID == "Won")
        {
            PlayerInfos.Instance.AddRewardCrate((ArenaManager.Instance.ArenaId + 1).ToString());
            GeneralCalls.DeactivateItem(Timer.Instance.GameUI.thisCanvasGroup.gameObject);
            GameOverUI.Background.sprite = GameOverUI.win_Background;
            GameOverUI.redWings.GetComponent<Image>().enabled = false;
            GameOverUI.blueWings.GetComponent<Image>().enabled = true;
            GameOverUI.redWinner.GetComponent<Image>().enabled = false;
            GameOverUI.blueWinner.GetComponent<Image>().enabled = true;
            SetCrowns();
        }
        else if (values.ID == "Lost")
        {
            GeneralCalls.DeactivateItem(Timer.Instance.GameUI.thisCanvasGroup.gameObject);
            GameOverUI.Background.sprite = GameOverUI.lost_Background;
            GameOverUI.redWings.GetComponent<Image>().enabled = true;
            GameOverUI.blueWings.GetComponent<Image>().enabled = false;
            GameOverUI.redWinner.GetComponent<Image>().enabled = true;
            GameOverUI.blueWinner.GetComponent<Image>().enabled = false;
            SetCrowns();
        }
        else if (values.ID == "Tie")
        {
            GeneralCalls.DeactivateItem(Timer.Instance.GameUI.thisCanvasGroup.gameObject);
            // A tie reuses the lost background and hides all wing and winner images.
            GameOverUI.Background.sprite = GameOverUI.lost_Background;
            GameOverUI.redWings.GetComponent<Image>().enabled = false;
            GameOverUI.blueWings.GetComponent<Image>().enabled = false;
            GameOverUI.redWinner.GetComponent<Image>().enabled = false;
            GameOverUI.blueWinner.GetComponent<Image>().enabled = false;
            SetCrowns();
        }
    }

    /// <summary>
    /// The sound is chosen by comparing crown counts, not by the Won or Lost call, so a loss with
    /// equal crowns plays the draw sound. Before the tutorial is completed only the end-tutorial
    /// window opens.
    /// </summary>
    void EnableGameOverUI()
    {
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            GeneralCalls.ActivateItem(TutorialManager.Instance.EndTutorialWindow);
        }
        else
        {
            GeneralCalls.ActivateItem(GameOverUI.thisCanvasGroup.gameObject);
            if (crowns > enemyCrowns)
            {
                if (SoundEffectsManager.Instance)
                {
                    SoundEffectsManager.Instance.CallSoundFX("Game_Over_Victory");
                }
            }
            else if (crowns < enemyCrowns)
            {
                if (SoundEffectsManager.Instance)
                {
                    SoundEffectsManager.Instance.CallSoundFX("Game_Over_Lost");
                }
            }
            else
            {
                if (SoundEffectsManager.Instance)
                {
                    SoundEffectsManager.Instance.CallSoundFX("Game_Over_Draw");
                }
            }
        }
    }

    /// <summary>
    /// Hides the deck, game and result panels so nothing from the match stays on screen.
    /// </summary>
    void LeftRoom()
    {
        GeneralCalls.DeactivateItem(Timer.Instance.DeckUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(Timer.Instance.GameUI.thisCanvasGroup.gameObject);
        GeneralCalls.DeactivateItem(GameOverUI.thisCanvasGroup.gameObject);
    }

    /// <summary>
    /// SetYourName runs one second later, and only when a nickname is stored.
    /// </summary>
    void JoinRoom()
    {
        GeneralCalls.DeactivateItem(GameOverUI.thisCanvasGroup.gameObject);
        if (!string.IsNullOrEmpty(PlayerInfos.Instance.MyStats.Nickname))
        {
            Invoke("SetYourName", 1f);
        }
    }

    /// <summary>
    /// Shows the local nickname on both panels and sends it through RPCManager as the first string;
    /// the call is addressed by this object's transform name and the string "SetEnemyName", so both
    /// must keep matching the receiving side.
    /// </summary>
    void SetYourName()
    {
        GameOverUI.playerName_Txt.text = PlayerInfos.Instance.MyStats.Nickname;
        Ui_Manager.Instance.inGame_Gui.nickname_Text.text = PlayerInfos.Instance.MyStats.Nickname;

        MessageValues m = new MessageValues();
        m.Strings.Add(PlayerInfos.Instance.MyStats.Nickname);
        RPCManager.Instance.AddCall(transform.name, "SetEnemyName", m, "OthersB");

    }


    /// <summary>
    /// Receiving end of SetYourName: expects at least one string and shows the first as the
    /// opponent's name in game and on the result panel.
    /// </summary>
    public void SetEnemyName(MessageValues values)
    {
        Ui_Manager.Instance.inGame_Gui.enemy_nickname_Text.text = values.Strings[0];
        GameOverUI.enemyName_Txt.text = values.Strings[0];
    }
}
