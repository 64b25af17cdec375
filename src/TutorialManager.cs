/*
 * Runs a numbered tutorial that shows one UI object per step and hides the previous one. It
 * advances through timed Invoke calls, soldier selections polled in Update, and a coroutine once
 * no unit is moving. Update also runs the shared Timer's countdown down to a per-step floor,
 * MinValue, and switches Timer.CanSpawn on or off for each step. Separately, it forwards nickname
 * update calls from MainCallManager to the Playfab call queue and shows nickname errors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EpicSim3.Battle;
using System.Linq;
using My_General;
using My_Playfab;
using static My_General.GeneralCalls;
using static My_General.PlayfabEnums;
using static My_Playfab.PlayfabManager;
using static My_General.MessageValues;
using static My_General.CallValues;
using static EnergyManager;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened manager is the one referenced.
    /// </summary>
    public static TutorialManager Instance;

    public Text ErrorNicknameText;

    public List<GameObject> TutorialUISObjects = new List<GameObject>();

    /// <summary>
    /// -1 means no step is shown yet, so the first GoToNextStep hides nothing and shows index 0.
    /// </summary>
    public int curStep = -1;

    GameObject SelectedSoldier;

    /// <summary>
    /// Floor that Update's countdown stops at: step 1 sets 12, step 3 sets 5, step 7 sets 0 so the
    /// timer can run out.
    /// </summary>
    float MinValue = 1000;

    public GameObject EndTutorialWindow;

    /// <summary>
    /// Set one second after step 7 begins, delaying the unit movement check.
    /// </summary>
    bool StartChecking;

    /// <summary>
    /// Keeps Update from starting WaitTimer more than once.
    /// </summary>
    bool CalledWait;
    private void Awake()
    {
        Instance = this;
        // Removed again in OnDestroy so a destroyed manager is not called.
        MainCallManager.OnCallMethod += Call;
    }
    private void OnDestroy()
    {
        MainCallManager.OnCallMethod -= Call;
    }

    void Call(CallValues values)
    {
        if (values.ID == "CallUpdateDisplayName")
        {
            //트리거된 콜에 스트링 값이 있을시 해당 스트링에 기반한 콜 값을 보내어 콜한다
            CallUpdateDisplayName(RetListsValues(values.values.Strings, 0));
        }
        if (values.ID == "UpdateNicknameError")
            ErrorNicknameText.text = RetListsValues(values.values.Strings, 0);
    }

    public void CallUpdateDisplayName(string newName)
    {
        MessageValues values = new MessageValues();
        values.Strings.Add(newName);
        //유저 픽플랩 데이터를 업데이트한다
        PlayfabManager.Instance.AddCall("UpdateDisplayName", PlayfabCallTypes.PlayfabCalls, values, false);
    }

    public void GoToNextStep()
    {
        if (curStep > -1)
            DeactivateItem(TutorialUISObjects[curStep]);

        Debug.LogWarning("GoToNextStep " + curStep);

        curStep++;

        // Step 2 is skipped, so advancing from step 1 lands on step 3.
        if (curStep == 2)
            curStep = 3;

        // TutorialUISObjects needs an entry for every step reached, up to index 9.
        ActivateItem(TutorialUISObjects[curStep]);

        if (curStep == 0)
        {
            // The intro step advances on its own after three seconds.
            Invoke("GoToNextStep", 3);
        }
        if (curStep == 1)
        {
            MinValue = 12;
            EnergyManager.energyManager.CurValue = EnergyManager.energyManager.MaxValue;
            ArenaManager.Instance.SingleArmy.StartTutorialCountdown();

            // The countdown restarts from the general stat ArmyAssignTime, or 30 when it is
            // absent.
            Timer.Instance.curTime = float.Parse(PlayerInfos.Instance.MyGeneralStats.RetValue("ArmyAssignTime", "30"));

            ActivateItem(Ui_Manager.Instance.inGameDeck_Gui.thisCanvasGroup.gameObject);
            Invoke("GoToNextStep", 2);
        }
        if (curStep == 2)
        {
            MinValue = 12;
        }

        if (curStep == 3)
        {
            MinValue = 5;
        }

        if (curStep == 7)
        {
            // Caps the remaining time at the current floor before dropping it to 0; for example,
            // 20 seconds left becomes 5.
            if (Timer.Instance.curTime > MinValue)
            {
                Timer.Instance.curTime = MinValue;
            }

            MinValue = 0;
            Invoke("SetStartChecking", 1);

            Timer.CanSpawn = false;
        }

        if (curStep == 8 && !PlayerInfos.Instance.CompletedTutorial)
        {
            DeactivateItem(TutorialUISObjects[curStep]);

            PlayerPrefs.SetInt("Tutorial", 1);
        }

        if (curStep == 9)
        {
            Ui_Manager.Instance.SetInGameCanvas(false);
            Ui_Manager.Instance.SetMainCanvas(true);

            Timer.Instance.ThisGameState = PublicEnums.GameState.Waiting;

            DeactivateItem(EndTutorialWindow);
        }


    }

    IEnumerator WaitTimer()
    {
        // Set before waiting so Update, which checks it every frame, does not start a second
        // coroutine.
        CalledWait = true;
        // Exact equality works because Update clamps negative time to 0 once the floor is 0.
        yield return new WaitUntil(() => Timer.Instance.curTime == 0);

        GoToNextStep();
        Timer.Instance.photonView.RPC("FinishedTimer", PhotonTargets.MasterClient);
    }

    void SetStartChecking()
    {
        StartChecking = true;
    }

    void Update()
    {
        // The check comes before subtracting, so the time can end slightly below MinValue; at 30
        // seconds with a floor of 12, it ticks down until it reaches 12 or just under.
        if (curStep != 0 && !PlayerInfos.Instance.CompletedTutorial && Timer.Instance.curTime > MinValue)
        {
            Timer.Instance.curTime -= 1 * Time.deltaTime;

            if (Timer.Instance.curTime < 0)
            {
                Timer.Instance.curTime = 0;
            }

            // For 75 seconds, this gives 1 minute and 15 seconds, shown as 01:15.
            float minutes = Mathf.Floor(Timer.Instance.curTime / 60);
            float seconds = Mathf.Floor(Timer.Instance.curTime % 60);
            Ui_Manager.Instance.inGameDeck_Gui.timeLeft_Txt.text = "Time  Left: " + minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        if (curStep == 3)
        {
            Timer.CanSpawn = false;
            // The first soldier selected is remembered so step 5 can detect a different choice.
            if (SpawnManager.Instance.SelectedSoldier != null)
            {
                SelectedSoldier = SpawnManager.Instance.SelectedSoldier;
                GoToNextStep();
            }
        }
        else if (curStep == 4)
        {
            Timer.CanSpawn = true;
        }
        else if (curStep == 5)
        {
            Timer.CanSpawn = false;
            // Only picking a soldier other than the one stored in step 3 advances the tutorial.
            if (SpawnManager.Instance.SelectedSoldier != SelectedSoldier)
            {
                SelectedSoldier = SpawnManager.Instance.SelectedSoldier;
                GoToNextStep();
            }
        }
        else if (curStep == 6)
        {
            Timer.CanSpawn = true;
        }
        else if (curStep == 7)
        {
            List<Unit> units = FindObjectsOfType<Unit>().ToList();

            if (units.Count > 0 && StartChecking)
            {
                bool goFurther = false;
                for (int i = 0; i < units.Count; i++)
                {
                    // Destroyed units are skipped, and a single moving unit keeps the step
                    // waiting.
                    if (units[i] && units[i].GetComponent<AiSpawnController>().IsMoving())
                    {
                        goFurther = true;
                    }
                }

                if (!goFurther && !CalledWait)
                {
                    StartCoroutine("WaitTimer");
                }
            }
        }
    }
}
