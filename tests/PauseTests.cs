/*
 * Exercises pause and resume in an AI match, in an online room before an AI army is chosen, and
 * with rejoining turned off, plus the restart and quit ways out of a room. InRoom and
 * MatchTests.Search bring a session to the wanted point. The assertions then read Photon,
 * ConnectionManager, Timer and time scale state directly.
 */
using System.Collections.Generic;
using System.Linq;
using EpicSim3.Battle;
using My_General;
using UnityEngine;
using Xunit;

public class PauseTests
{
    /// <summary>
    /// Snapshots every Unit position, so two snapshots compare equal only if nothing moved.
    /// </summary>
    static Vector3[] Where() => Object.FindObjectsOfType<Unit>().Select(u => u.transform.position).ToArray();

    // Searching for a match: in the room before the AI army is chosen.
    static Play InRoom(List<string> calls = null)
    {
        var p = new Play();
        p.Do("wait 8");
        // Subscribes before Battle_Btn is clicked so that calls made while joining are recorded
        // too. The handler is never removed.
        if (calls != null) MainCallManager.OnCallMethod += v => calls.Add(v.ID);
        p.Do("click Battle_Btn", "wait 11");
        Assert.True(PhotonNetwork.inRoom && !ArenaManager.Instance.isAiArmy);
        return p;
    }

    [Fact]
    public void PauseFreezesAnAiMatchAndResumeGoesOn()
    {
        var p = MatchTests.Search(new List<(string, float)>());
        // Selects a card and taps a ground point, then waits 3 s so that units are moving before
        // the snapshot.
        p.Do("wait 2", "click CardSlot1", MatchTests.Tap(new Vector3(0, 0, -9)), "wait 3");
        var sec = LoadingController.Instance.SecondaryLoading;
        float left = Timer.Instance.curTime;
        var at = Where();
        p.Do("pause");
        Assert.True(ConnectionManager.Instance.GamePaused && sec.activeSelf && PhotonNetwork.inRoom);
        // A paused AI match stops time completely, which is why the timer and the unit positions
        // are unchanged after five seconds.
        Assert.Equal(0f, Time.timeScale);
        p.Do("wait 5");
        Assert.Equal(left, Timer.Instance.curTime);
        Assert.Equal(at, Where());
        p.Do("resume");
        Assert.False(ConnectionManager.Instance.GamePaused || sec.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        p.Do("wait 2");
        // Two seconds after resuming, the timer has dropped by 2 s, within 0.1 s either way, so
        // the paused five seconds were not counted.
        Assert.InRange(Timer.Instance.curTime, left - 2.1f, left - 1.9f);
        Assert.NotEqual(at, Where());
        Assert.Equal(PublicEnums.GameState.ArmySpawning, Timer.Instance.ThisGameState);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void WithoutRejoinPauseInARoomLoadsTheMainSceneAndLogsInAgain()
    {
        var p = new Play();
        p.Do("wait 8");
        var first = Play.One<PlayerInfos>(); string id = PlayfabCalls.PlayfabId;
        // With rejoin off, a pause outside a room keeps the same PlayerInfos. A pause inside a
        // room reloads the main scene, which yields a new PlayerInfos logged in under the same
        // PlayFab id.
        ConnectionManager.Instance.RejoinFuction = false;
        p.Do("pause", "resume");
        Assert.Same(first, Play.One<PlayerInfos>());
        p.Do("click Battle_Btn", "wait 11");
        Assert.True(PhotonNetwork.inRoom);
        p.Do("pause");
        Assert.False(PhotonNetwork.inRoom);
        var o = p.Do("resume", "wait 4", "show");
        Assert.NotSame(first, Play.One<PlayerInfos>());
        Assert.Equal(id, PlayfabCalls.PlayfabId);
        Assert.Contains("Text: Battle", o);
        Assert.Contains("level_Txt: 1", o);
        Assert.True(Ui_Manager.Instance.mainCanvas.enabled);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void PauseInAnOnlineRoomLeavesItAndResumeFindsItGone()
    {
        var calls = new List<string>();
        var p = InRoom(calls);
        p.Do("pause");
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(ConnectionManager.Instance.GamePaused);
        // Unlike in the AI match, pausing an online room leaves the time scale at 1.
        Assert.Equal(1f, Time.timeScale);
        p.Do("resume", "wait 3");
        Assert.False(PhotonNetwork.inRoom);
        // Only the secondary loading calls are compared, and they must be exactly one activate
        // followed by one deactivate.
        Assert.Equal(new[] { "ActivateSecLoading", "DeactivateSecLoading" }, calls.Where(c => c.EndsWith("SecLoading")));
        Assert.True(Ui_Manager.Instance.mainCanvas.enabled && !LoadingController.Instance.SecondaryLoading.activeSelf);
    }

    [Fact]
    public void RestartAndQuitLeaveTheRoom()
    {
        var p = InRoom();
        p.Do("click Restart_Btn");
        Assert.False(PhotonNetwork.inRoom);
        p.Do("wait 1", "click Battle_Btn", "wait 11");
        Assert.True(PhotonNetwork.inRoom);
        p.Do("quit");
        Assert.False(PhotonNetwork.inRoom);
    }
}
