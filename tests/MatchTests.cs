/*
 * Plays full matches through the Play harness. Search boots, optionally sets trophies, records
 * every MainCallManager call id with its time, and presses the battle button. Tap turns a world
 * point into a screen tap for placing a troop, and At returns the time of the first call with a
 * given id. The tests cover the AI match from search to result and back, leaving a room,
 * cancelling a search, arena choice by trophies, the timer guard on the AI army, and how a loss or
 * a win is booked.
 */
using System.Collections.Generic;
using System.Linq;
using EpicSim3.Battle;
using My_General;
using UnityEngine;
using Xunit;

public class MatchTests
{
    // Boots, clicks the battle button and collects the MainCall ids with their times.
    internal static Play Search(List<(string id, float t)> calls, int trophies = 0)
    {
        var p = new Play();
        p.Do("wait 8");
        // Only positive values are applied; zero keeps the trophies the account loaded with.
        if (trophies > 0) PlayerInfos.Instance.MyStats.TrophyPoints = trophies;
        // This subscription stays for the rest of the test, so the list keeps growing through
        // every later wait.
        MainCallManager.OnCallMethod += v => calls.Add((v.ID, Time.time));
        p.Do("click Battle_Btn", "wait 16");
        return p;
    }

    /// <summary>
    /// Rounds to whole pixels, e.g. a screen point (540.4, 300.6) gives "tap 540 301".
    /// </summary>
    internal static string Tap(Vector3 world) { var s = Camera.main.WorldToScreenPoint(world); return $"tap {s.x:0} {s.y:0}"; }

    /// <summary>
    /// Takes the first match and throws if the id was never recorded, which fails the test.
    /// </summary>
    static float At(List<(string id, float t)> calls, string id) => calls.First(c => c.id == id).t;

    [Fact]
    public void AiMatchRunsFromTheBattleButtonToTheMenuAndAgain()
    {
        var calls = new List<(string id, float t)>();
        var p = Search(calls);
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient && ArenaManager.Instance.isAiArmy);
        // Once the AI army is in, the room is neither open nor visible.
        Assert.False(PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible);
        Assert.Null(Shell.Find("Cancel_Btn"));
        p.Do("wait 2", "click CardSlot1", Tap(new Vector3(0, 0, -9)), "wait 25");
        var foes = SpawnManager.Instance.SoldiersSpawnedEnemy;
        Assert.NotEmpty(foes);
        // The enemy list must hold each spawned unit only once.
        Assert.Equal(foes.Distinct().Count(), foes.Count);
        Assert.True(My_Network.RoomManager.RoomHasProperty("Arena_Trophy"));
        p.Do("wait 75");
        // Filters the recorded ids down to the phase events so unrelated calls in between do not
        // disturb the order check.
        var phases = calls.Select(c => c.id).Where(i => new[] { "Player1Joined", "StartBattlePrepare", "Ready", "Won", "Lost", "Tie", "BattleFinished" }.Contains(i)).ToList();
        Assert.Equal(new[] { "Player1Joined", "StartBattlePrepare", "Ready" }, phases.Take(3));
        Assert.Contains(phases[3], new[] { "Won", "Lost", "Tie" });
        Assert.Equal("BattleFinished", phases[4]);
        // The placing phase, from StartBattlePrepare to Ready, must last 31 to 41.5 seconds, and
        // StartBattlePrepare must come 4 to 5 seconds after Player1Joined.
        float placing = At(calls, "Ready") - At(calls, "StartBattlePrepare");
        Assert.InRange(placing, 31f, 41.5f);
        Assert.InRange(At(calls, "StartBattlePrepare") - At(calls, "Player1Joined"), 4f, 5f);
        var o = p.Do("show");
        Assert.Contains("Text: Continue", o);
        Assert.Contains("enemyName_Txt: ", o);
        Assert.Equal(1, PlayerInfos.Instance.MyStats.PastMatches.Count);
        o = p.Do("click continue_Btn", "wait 5", "show");
        Assert.False(PhotonNetwork.inRoom);
        Assert.Contains("Text: Battle", o);
        Assert.Empty(Object.FindObjectsOfType<Unit>());
        p.Do("click Battle_Btn", "wait 20");
        // A second search from the menu works and reaches the ArmySpawning state.
        Assert.True(PhotonNetwork.inRoom && Timer.Instance.ThisGameState == PublicEnums.GameState.ArmySpawning);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void LeavingTheRoomRemovesTheTroopsAndTheirAreas()
    {
        var p = Search(new List<(string, float)>());
        p.Do("wait 2", "click CardSlot1", Tap(new Vector3(0, 0, -9)), "wait 15");
        var troops = SpawnManager.Instance.SoldiersSpawned.Concat(SpawnManager.Instance.SoldiersSpawnedEnemy).ToList();
        // The true argument includes inactive AreaSets, and at least one is expected to be
        // inactive.
        var areas = Object.FindObjectsOfType<AreaSet>(true);
        Assert.Contains(areas, a => !a.gameObject.activeSelf);
        p.Do("click Restart_Btn", "wait 1");
        Assert.False(PhotonNetwork.inRoom);
        // Destroyed Unity objects compare equal to null, so these checks show the troops and areas
        // were destroyed rather than only dropped from lists.
        Assert.All(troops, t => Assert.True(t == null));
        Assert.All(areas, a => Assert.True(a == null));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void CancelDuringTheSearchGoesBackToTheMenu()
    {
        var p = new Play();
        var o = p.Do("wait 8", "click Battle_Btn", "wait 3", "click Cancel_Btn", "wait 10", "show");
        Assert.False(PhotonNetwork.inRoom);
        Assert.Contains("Text: Battle", o);
        Assert.False(ArenaManager.Instance.isAiArmy);
    }

    [Fact]
    public void ArenaIsChosenByTrophiesAndTheLossIsTakenUpFront()
    {
        var p = Search(new List<(string, float)>(), trophies: 450);
        // At 450 trophies arena id 1 is chosen, shown by the Arena2 object. The 15-trophy loss is
        // already taken when the match starts: 450 - 15 = 435.
        Assert.Equal(1, ArenaManager.Instance.ArenaId);
        Assert.True(GameObject.Find("Arena2").activeInHierarchy);
        Assert.Null(GameObject.Find("Arena1"));
        Assert.Equal(435, PlayerInfos.Instance.MyStats.TrophyPoints);
        Assert.Equal(15, SpawnManager.Instance.TrophiesLost);
    }

    [Fact]
    public void NoAiArmyWhenTheTimerIsNoLongerWaiting()
    {
        var calls = new List<(string id, float t)>();
        var p = new Play();
        p.Do("wait 8");
        MainCallManager.OnCallMethod += v => calls.Add((v.ID, Time.time));
        p.Do("click Battle_Btn");
        // Polls in half-second steps, up to 20 seconds in all, until Player1Joined has been seen.
        for (int i = 0; i < 40 && !calls.Any(c => c.id == "Player1Joined"); i++) p.Do("wait 0.5");
        // Forcing GameOver before the AI army arrives must leave the room open and keep the battle
        // preparation from starting.
        Timer.Instance.ThisGameState = PublicEnums.GameState.GameOver;
        p.Do("wait 8");
        Assert.False(ArenaManager.Instance.isAiArmy);
        Assert.True(PhotonNetwork.room.IsOpen);
        Assert.DoesNotContain(calls, c => c.id == "StartBattlePrepare");
    }

    [Fact]
    public void AMatchWithNoTroopsIsBookedOnceAsALoss()
    {
        var calls = new List<(string id, float t)>();
        var p = Search(calls, trophies: 30);
        p.Do("wait 130");
        // Exactly one result call, Lost, over the whole 130 seconds.
        Assert.Equal(new[] { "Lost" }, calls.Select(c => c.id).Where(i => i == "Won" || i == "Lost" || i == "Tie"));
        // 30 trophies drop to 20, a loss of 10 here against 15 at 450 trophies.
        Assert.Equal(20, PlayerInfos.Instance.MyStats.TrophyPoints);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void AWinBooksTrophiesCrownsAndOneCrateOnce()
    {
        var p = Search(new List<(string, float)>(), trophies: 100);
        p.Do("wait 2", "click CardSlot1", Tap(new Vector3(0, 0, -9)));
        // Waits up to 40 seconds for the battle to start before killing the enemies.
        for (int i = 0; i < 80 && !Timer.battleStarted; i++) p.Do("wait 0.5");
        BattleTests.KillAll(SpawnManager.Instance.SoldiersSpawnedEnemy);
        var o = p.Do("wait 3", "show");
        // The win adds 30, so 100 starting trophies become 130 below.
        Assert.True(o.Contains("trophies_Txt: +30"), o);
        p.Do("wait 70");
        var s = PlayerInfos.Instance.MyStats;
        Assert.Equal(130, s.TrophyPoints);
        Assert.Equal(3, s.CrownPoints);
        Assert.Single(s.PastMatches);
        // One Arena1Reward crate after 70 more seconds shows the win was not booked twice.
        Assert.Single(s.MyCrates, c => c.CrateId == "Arena1Reward");
    }
}
