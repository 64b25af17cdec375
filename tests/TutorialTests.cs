/*
 * Walks the first-run tutorial by booting with the Tutorial pref set to 0. The first test follows
 * it from a closed one-player room through to the main canvas and nickname entry. The second sets
 * curStep directly to check which steps accept a card and how steps advance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// The hook runs before the game loads, so the game starts as if the tutorial had never been
    /// finished.
    /// </summary>
    static Play FirstBoot() => new Play(beforeLoad: () => PlayerPrefs.SetInt("Tutorial", 0));

    [Fact]
    public void TheTutorialRunsFromTheFirstBootToTheMainCanvas()
    {
        var p = FirstBoot();
        var o = p.Do("wait 5", "click CardSlot0", "show");
        Assert.Contains("Text: Tutorial step 0", o);
        Assert.Null(SpawnManager.Instance.SelectedSoldier);
        var room = PhotonNetwork.room;
        Assert.True(room.MaxPlayers == 1 && !room.IsOpen && !room.IsVisible && (string)room.CustomProperties["Arena_Trophy"] == "0");
        o = p.Do("wait 4", "show");
        Assert.Contains("Text: Tutorial step 3", o);
        Assert.Contains("energy_Txt: 10", o);
        o = p.Do("click CardSlot0", "wait 0.5", MatchTests.Tap(new Vector3(-3, 0, -9)), "wait 1", "show");
        Assert.Contains("Text: Tutorial step 5", o);
        o = p.Do("click CardSlot1", "wait 0.5", MatchTests.Tap(new Vector3(3, 0, -9)), "wait 1", "show");
        Assert.Contains("Text: Tutorial step 7", o);
        Assert.Equal(2, SpawnManager.Instance.SoldiersSpawned.Count);
        var end = TutorialManager.Instance.EndTutorialWindow;
        // Polls once a second, at most 30 times, until the end window shows. By then the Tutorial
        // pref is already 1.
        for (int i = 0; i < 30 && !end.activeSelf; i++) p.Do("wait 1");
        Assert.Contains("Text: Continue", p.Do("show"));
        Assert.Equal(1, PlayerPrefs.GetInt("Tutorial"));
        o = p.Do("click EndTutorial_Btn", "wait 3", "show");
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(Ui_Manager.Instance.mainCanvas.enabled && !Ui_Manager.Instance.inGameCanvas.enabled && !Ui_Manager.Instance.mainGR.enabled);
        Assert.Contains("Text: Battle", o);
        Assert.Contains("info_Txt: Arena1", o);
        // The only crate owned is the one whose id is TutorialReward in the general stats.
        Assert.Equal(new[] { PlayerInfos.Instance.MyGeneralStats.RetValue("TutorialReward", "") }, PlayerInfos.Instance.MyStats.MyCrates.Select(c => c.CrateId));
        o = p.Do("type Nickname_Input Tester", "click Nickname_Btn", "wait 1", "show");
        Assert.Contains("nickname_Txt: Tester", o);
        // mainGR is off when the tutorial ends and turns on only after the nickname is set.
        Assert.True(PlayerInfos.Instance.CompletedTutorial && Ui_Manager.Instance.mainGR.enabled);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void OnlyStepsThreeAndFiveTakeACardAndStepTwoIsSkipped()
    {
        FirstBoot().Do("wait 5");
        var tm = TutorialManager.Instance; var sm = SpawnManager.Instance;
        var tg = CardManager.Instance.Cards[0].GetComponent<Toggle>();
        var taken = new List<int>();
        for (int s = 0; s < 9; s++)
        {
            // Clears the selection and toggles the first card off and then on to fire its handler.
            // A step counts as taking the card only if a soldier ends up selected and the toggle
            // stays on.
            tm.curStep = s; sm.SelectedSoldier = null; tg.isOn = false; tg.isOn = true;
            if (sm.SelectedSoldier != null && tg.isOn) taken.Add(s);
        }
        Assert.Equal(new[] { 3, 5 }, taken);
        tm.curStep = 1;
        // From step 1, GoToNextStep lands on 3, skipping 2. Of the UI objects at indices 1 to 3,
        // only index 3 is active.
        tm.GoToNextStep();
        Assert.Equal(3, tm.curStep);
        Assert.Equal(new[] { false, false, true }, tm.TutorialUISObjects.Skip(1).Take(3).Select(g => g.activeSelf));
    }
}
