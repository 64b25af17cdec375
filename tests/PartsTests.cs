/*
 * Checks several small game behaviours by driving a Play session with typed commands, then reading
 * either the lines printed by its show command or the live Unity objects. Every test builds its
 * own Play, so each one boots the game again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    /// <summary>
    /// Trims every output line and keeps the last one that starts with the name plus ": ", or null
    /// if none does. A label printed several times therefore yields its latest value, and the
    /// trailing space stops a name from matching a longer label that begins with it.
    /// </summary>
    static string Line(string output, string name) => output.Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.StartsWith(name + ": "));

    [Fact]
    public void LoadingTipsCycleAndWrap()
    {
        var p = new Play(() => PlayFab.StandIn.Reachable = false);
        // Reads Tip_Txt at the start and after each of three waits of Parts.TipDelay. The expected
        // order 0, 1, 2, 0 means the tip after the third is the first one again.
        var seen = new[] { p.Do("show"), p.Do($"wait {Parts.TipDelay}", "show"), p.Do($"wait {Parts.TipDelay}", "show"), p.Do($"wait {Parts.TipDelay}", "show") }.Select(o => Line(o, "Tip_Txt"));
        Assert.Equal(new[] { 0, 1, 2, 0 }.Select(i => "Tip_Txt: " + Parts.Tips[i]), seen);
    }

    [Fact]
    public void ProfileLabelsShowThePlayersValuesCrownsCapped()
    {
        var p = new Play();
        var o = p.Do("wait 4", "click settings_Btn", "show");
        Assert.Equal("Level_Stat: 1", Line(o, "Level_Stat"));
        Assert.Equal("Coin_Stat: 1000", Line(o, "Coin_Stat"));
        Assert.Equal("Crown_Stat: 0/10", Line(o, "Crown_Stat"));
        // Setting 13 crown points and reopening the profile must show 10/10, not 13/10, so the
        // label caps the count. back_Btn closes the panel first so that settings_Btn opens it
        // again.
        PlayerInfos.Instance.MyStats.CrownPoints = 13;
        o = p.Do("click back_Btn", "click settings_Btn", "show");
        Assert.Equal("Crown_Stat: 10/10", Line(o, "Crown_Stat"));
    }

    // Out of a room the game-over continue button does nothing (no LeaveTheRoom, no loading screen); in the
    // room (the search takes ~10 s) it is usable, and the arena camera pans within bounds that shrink as it zooms out.
    [Fact]
    public void ContinueUsableOnlyInARoomWhereTheCameraPansAndZoomsWithinBounds()
    {
        var p = new Play();
        var b = GameObject.Find("continue_Btn").GetComponent<Button>();
        p.Do("wait 4", "click continue_Btn", "wait 1");
        Assert.False(b.interactable);
        Assert.False(LoadingController.Instance.Loading.activeSelf);
        p.Do("click Battle_Btn");
        // Polls in half-second steps, at most 30 times (15 s), until Photon reports a room.
        for (int i = 0; i < 30 && !PhotonNetwork.inRoom; i++) p.Do("wait 0.5");
        Assert.True(b.interactable);

        var cam = GameObject.Find("CameraPlayer1").GetComponent<Camera>();
        // Casts a ray through a fixed screen point and finds where it meets the y = 0 plane:
        // subtracting direction times origin.y / direction.y from the origin brings the height to
        // zero.
        Vector3 Lands() { var r = cam.ScreenPointToRay(new Vector3(1800, 900)); return r.origin - r.direction * (r.origin.y / r.direction.y); }
        var before = Lands();
        p.Do("scroll -10");
        Assert.True((Lands() - before).magnitude > 1, "zooming out moves where a tap lands");
        p.Do("scroll 100");
        Assert.Equal(10f, cam.orthographicSize);
        p.Do("drag 0 500 7680 500");
        Assert.Equal(-75f, cam.transform.position.x, 3);
        // Zoomed fully out to size 85, the pan bounds have shrunk to nothing, so the camera stays
        // at x = 0, z = 0 even after a drag.
        p.Do("scroll -1000", "drag 0 500 10 500");
        Assert.Equal(85f, cam.orthographicSize);
        Assert.Equal(0f, cam.transform.position.x, 3);
        Assert.Equal(0f, cam.transform.position.z, 3);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void DeathEffectSwitchesOffAfterItsLifetime()
    {
        var p = new Play();
        var fx = Object.Instantiate(Resources.Load<GameObject>("DeathEffects/SmallDeath"));
        p.Do($"wait {Parts.EffectLifetime - 0.1f}");
        Assert.True(fx.activeSelf);
        p.Do("wait 0.2");
        Assert.False(fx.activeSelf);
    }

    [Fact]
    public void UnitIdleFiresOneTriggerAfterOneToFourLoops()
    {
        var p = new Play();
        var unit = Object.Instantiate(Resources.Load<GameObject>("Final Prefabs/Knight"));
        var anim = unit.GetComponent<Animator>();
        bool Fired(string t) => anim.GetBool(t);
        // 0.9 of StateLength is less than one loop of the state, so no trigger may be set yet.
        // After 3.2 more loops (4.1 in total) exactly one of the two must be set; the XOR rejects
        // both being set.
        p.Do($"wait {anim.StateLength * 0.9f}");
        Assert.False(Fired("Idle2") || Fired("Idle3"));
        p.Do($"wait {anim.StateLength * 3.2f}");
        Assert.True(Fired("Idle2") ^ Fired("Idle3"));
    }
}
