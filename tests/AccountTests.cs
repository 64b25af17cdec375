using System;
using System.Collections.Generic;
using System.Linq;
using My_General;
using My_Playfab;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountTests : IDisposable
{
    readonly List<string> sent = new List<string>();
    readonly List<LoginResult> logins = new List<LoginResult>();
    public AccountTests() { MainCallManager.OnCallMethod += Record; PlayfabSuccessHandler.OnPlayfabLogin += Logged; }
    public void Dispose() { MainCallManager.OnCallMethod -= Record; PlayfabSuccessHandler.OnPlayfabLogin -= Logged; }
    /// <summary>
    /// Each call becomes its ID, one space, then its integers followed by its strings, joined with
    /// commas: ID X with integer 2 and string a gives "X 2,a", and an ID with no values gives "X "
    /// with the trailing space.
    /// </summary>
    void Record(CallValues c) => sent.Add(c.ID + " " + string.Join(",", c.values.Integers.Select(i => i.ToString()).Concat(c.values.Strings)));
    void Logged(LoginResult r) => logins.Add(r);

    static StandIn.Player Me => StandIn.Account(PlayfabCalls.PlayfabId);

    static Play Registered()
    {
        var p = new Play();
        p.Do("wait 3", "click OpenRegister_Btn", "type Register_Email hero@mail.io", "type Register_Password secret1", "type Register_Username Hero1", "click Register_Btn", "wait 1");
        return p;
    }

    [Fact]
    public void RegisterKeepsTheAccountAndClosesTheWindow()
    {
        var p = Registered();
        Assert.False(p.Failed, p.Log);
        Assert.Equal(("Hero1", "secret1", "hero@mail.io", "hero@mail.io"), (Me.Username, Me.Password, Me.Email, Me.ContactEmail));
        // The keys username, password and email must hold what the form took, in that order.
        Assert.Equal(new[] { "Hero1", "secret1", "hero@mail.io" }, new[] { "username", "password", "email" }.Select(SPrefs.GetString));
        Assert.Null(Shell.Find("Register_Email"));
    }

    [Fact]
    public void NextStartLogsInWithTheSavedAccountAndItsFlags()
    {
        var p = Registered();
        // The id is taken and the login list cleared before the restart, so the single login
        // checked below is the one the restart made, and the id must survive it.
        string id = PlayfabCalls.PlayfabId; logins.Clear();
        SceneManager.LoadScene(0);
        p.Do("wait 3");
        Assert.False(p.Failed, p.Log);
        var q = Assert.IsType<LoginWithPlayFabRequest>(Assert.Single(logins).Request);
        Assert.Equal(("Hero1", "secret1"), (q.Username, q.Password));
        Assert.True(q.InfoRequestParameters.GetPlayerProfile && q.InfoRequestParameters.GetUserAccountInfo);
        Assert.False(q.InfoRequestParameters.GetUserData || q.InfoRequestParameters.GetTitleData);
        Assert.Equal("Hero1", logins[0].InfoResultPayload.AccountInfo.Username);
        Assert.Equal(id, PlayfabCalls.PlayfabId);
        Assert.NotEmpty(Me.Data["Deck 1"]);
    }

    [Fact]
    public void LinkMovesThisDeviceToTheAccount()
    {
        var p = Registered();
        // With CustomId cleared on the registered account and PlayerPrefs wiped, the restart finds
        // neither saved credentials nor a device match, so Me resolves to a new object, fresh.
        var mine = Me; mine.CustomId = null;
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
        p.Do("wait 3");
        var fresh = Me;
        Assert.NotSame(mine, fresh);
        Assert.Null(Shell.Find("Link_Email"));
        p.Do("click OpenLink_Btn", "type Link_Email hero@mail.io", "type Link_Password secret1", "click Link_Btn", "wait 3");
        Assert.False(p.Failed, p.Log);
        // After linking, the device identifier sits on the registered account and not on fresh,
        // and the next restart must land on mine again.
        Assert.Equal((SystemInfo.deviceUniqueIdentifier, (string)null), (mine.CustomId, fresh.CustomId));
        Assert.Null(Shell.Find("Link_Email"));
        SceneManager.LoadScene(0);
        p.Do("wait 3");
        Assert.Same(mine, Me);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void NicknameIsSetFromItsWindow()
    {
        var p = new Play();
        // Pyra is refused with an error line and no display name is set; Rook is then accepted and
        // both the button and the input are gone.
        var s = p.Do("wait 3", "type Nickname_Input Pyra", "click Nickname_Btn", "wait 1", "show");
        Assert.Contains("ErrorNicknameText: Name not available\n", s);
        Assert.Null(Me.DisplayName);
        s = p.Do("type Nickname_Input Rook", "click Nickname_Btn", "wait 1", "show");
        Assert.Equal("Rook", Me.DisplayName);
        Assert.Contains("nickname_Txt: Rook\n", s);
        Assert.DoesNotContain("Nickname_Btn", s);
        Assert.Null(Shell.Find("Nickname_Input"));
        Assert.True(Ui_Manager.Instance.mainGR.enabled);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void NoConnectionOffersReconnect()
    {
        var p = new Play(() => StandIn.Reachable = false);
        var s = p.Do("wait 5.2", "show");
        Assert.Contains("LoadingText: NO INTERNET ACCESS\n", s);
        Assert.False(Ui_Manager.Instance.mainGR.enabled);
        StandIn.Reachable = true;
        s = p.Do("click Reconnect_Btn", "wait 3", "show");
        Assert.False(p.Failed, p.Log);
        Assert.DoesNotContain("LoadingText", s);
        Assert.NotNull(Me);
    }

    [Fact]
    public void ALostConnectionInTheMenuOffersReconnectAndLogsInAgain()
    {
        var p = new Play();
        p.Do("wait 3"); logins.Clear();
        // After Reconnect exactly one login must appear, because the list was cleared once the
        // first boot had waited.
        var s = p.Do("offline", "wait 1", "show");
        Assert.Contains("LoadingText: NO INTERNET ACCESS\n", s);
        s = p.Do("online", "click Reconnect_Btn", "wait 3", "show");
        Assert.Single(logins);
        Assert.DoesNotContain("LoadingText", s);
        Assert.Contains("coins_Txt: 1000\n", s);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        var p = Registered();
        // Overwriting the saved password before the restart must make the automatic login fail, so
        // no login is kept and no cards are loaded.
        SPrefs.SetString("password", "wrong1");
        SceneManager.LoadScene(0);
        p.Do("wait 1");
        Assert.Contains("Invalid username or password", p.Log);
        Assert.False(PlayfabCalls.Instance.HasLogin);
        Assert.Empty(PlayerInfos.Instance.AllCards.AllCards);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void RegisterNeedsThreeStrings()
    {
        var p = new Play();
        p.Do("wait 3");
        // Two strings only: no account name may be set, and no entry equal to "RegisterErrorText "
        // (that ID with no values) may have been sent.
        MainCallManager.Instance.CallTheMethod(new CallValues { ID = "AddUsernamePassword", values = new MessageValues { Strings = { "a@b.io", "secret1" } } });
        p.Do("wait 1");
        Assert.DoesNotContain("RegisterErrorText ", sent);
        Assert.Null(Me.Username);
        Assert.False(p.Failed, p.Log);
    }
}
