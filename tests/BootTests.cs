using System.Collections.Generic;
using System.Linq;
using My_General;
using My_Playfab;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using CallType = My_General.PlayfabEnums.PlayfabCallTypes;

public class BootTests
{
    /// <summary>
    /// Card ids of the deck shown by Deck_Manager, sorted so the comparison with Saved ignores slot
    /// order.
    /// </summary>
    static string[] DeckOnPage() => Object.FindObjectOfType<Deck_Manager>().CardsBeingUsed.Select(c => c.cardID).OrderBy(x => x).ToArray();
    static string[] Saved(StandIn.Player me) => me.Data["Deck 1"].Split(',').OrderBy(x => x).ToArray();

    [Fact]
    public void BootLogsInWithTheDeviceAndFillsTheMenu()
    {
        var p = new Play();
        // Switched off and on before the login, as scene toggling does: the login still loads the player once.
        var loader = Play.One<PlayerInfosCalls>(); loader.enabled = false; loader.enabled = true;
        // Counts title-data successes through the static event; the handler is removed in finally
        // so a failing wait cannot leave it subscribed for later tests.
        int titleData = 0; PlayfabSuccessHandler.PlayfabOnGetTitleData count = r => titleData++;
        PlayfabSuccessHandler.OnPlayfabOnGetTitleData += count;
        string s;
        try { s = p.Do("wait 3", "show"); p.Do("wait 2"); }
        finally { PlayfabSuccessHandler.OnPlayfabOnGetTitleData -= count; }
        Assert.False(p.Failed, p.Log);
        // Exactly one title-data load is expected even though the loader was switched off and on
        // above.
        Assert.Equal(1, titleData);
        var me = StandIn.Account(PlayfabCalls.PlayfabId);
        // The account's custom id must equal the device's unique identifier, which ties the login
        // to this device.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, me.CustomId);
        // Each expected value is matched with its trailing newline, so "level_Txt: 1" cannot pass
        // by matching "level_Txt: 12".
        foreach (var line in new[] { "level_Txt: 1", "exp_Txt: 0/100", "coins_Txt: " + me.Currency["EC"], "gems_Txt: " + me.Currency["EG"], "trophies_Txt: 0" })
            Assert.Contains(line + "\n", s);
        Assert.DoesNotContain("LoadingText", s);
        Assert.Single(Object.FindObjectsOfType<ArenaOptions>());
        Assert.Contains("cardsFound_Txt: Found 8/10\n", s);
        Assert.Equal(3, PlayerInfos.Instance.MyCards.AllCards.Single(c => c.Card.TheName == "Golem").Level);
        Assert.Equal(8, me.Inventory.Count);
        // Sorted arrays are compared, so this checks the same set of cards rather than their
        // slots.
        Assert.Equal(Saved(me), DeckOnPage());
        // Listing a card is not enough: every deck card must be active and parented under
        // beingUsed_Rect.
        Assert.All(Object.FindObjectOfType<Deck_Manager>().CardsBeingUsed, c => Assert.True(c.card_GO.activeInHierarchy && c.card_GO.transform.parent.name == "beingUsed_Rect"));
    }

    [Fact]
    public void SecondBootFindsTheSameAccount()
    {
        var p = new Play();
        p.Do("wait 3");
        // Captured after the first boot so the reload below is compared against the same id and
        // account count.
        string id = PlayfabCalls.PlayfabId; int accounts = StandIn.Accounts.Count();
        SceneManager.LoadScene(0);
        var s = p.Do("wait 3", "show");
        Assert.False(p.Failed, p.Log);
        Assert.Equal(id, PlayfabCalls.PlayfabId);
        // An unchanged account count shows the second login reused the account instead of creating
        // a new one.
        Assert.Equal(accounts, StandIn.Accounts.Count());
        Assert.Equal(Saved(StandIn.Account(id)), DeckOnPage());
        Assert.Contains("cardsFound_Txt: Found 8/", s);
    }

    static PlayfabManager Queue()
    {
        // Each queue test starts from a reset engine with a MainCallManager and a PlayfabManager
        // on their own objects.
        Engine.Reset();
        new GameObject("Calls").AddComponent<MainCallManager>();
        return new GameObject("Playfab").AddComponent<PlayfabManager>();
    }

    [Fact]
    public void ConnectAndHidingTheLoadingStayLast()
    {
        var q = Queue(); var v = new MessageValues();
        q.AddCall("ConnectAtNet", CallType.ConnectNet, v, true);
        q.AddCall("DeactivateSecLoading", CallType.DeactivateSecLoading, v);
        q.AddCall("GetTime", CallType.PlayfabCalls, v);
        q.AddCall("SetLoadingSlider", CallType.LoadingMessage, v);
        // The ConnectNet and DeactivateSecLoading calls end up after the later PlayfabCalls and
        // LoadingMessage calls, keeping their own insertion order between them.
        Assert.Equal(new[] { "GetTime", "SetLoadingSlider", "ConnectAtNet", "DeactivateSecLoading" }, q.CallsName);
    }

    [Fact]
    public void UniqueCallsAndLoadingStepsAreDeduped()
    {
        var q = Queue(); MessageValues a = new MessageValues(), b = new MessageValues();
        q.AddCall("GetUserData", CallType.PlayfabCalls, a, true);
        q.AddCall("GetTime", CallType.PlayfabCalls, a);
        q.AddCall("GetTime", CallType.PlayfabCalls, a);
        q.AddCall("GetUserData", CallType.PlayfabCalls, b, true);
        q.AddCall("SetLoadingSlider", CallType.LoadingMessage, a);
        q.AddCall("SetLoadingSlider", CallType.LoadingMessage, b);
        // Both GetTime calls stay because they were added without the unique flag. The second
        // GetUserData and the second SetLoadingSlider leave one entry each, and GetUserData is
        // listed after both GetTime calls although it was added first.
        Assert.Equal(new[] { "GetTime", "GetTime", "GetUserData", "SetLoadingSlider" }, q.CallsName);
        // The remaining GetUserData and SetLoadingSlider entries both carry b, the values from the
        // later call.
        Assert.Same(b, q.CallsValues[2]);
        Assert.Same(b, q.CallsValues[3]);
    }

    [Fact]
    public void SceneLoadWaitsUntilItIsLast()
    {
        var q = Queue(); var seen = new List<string>();
        SceneManager.Register(5, "Other", () => new GameObject("OtherScene"));
        // Records each dispatched call's id together with whether the OtherScene object exists at
        // that moment.
        MainCallManager.CallMethod rec = c => seen.Add(c.ID + ":" + (GameObject.Find("OtherScene") != null));
        MainCallManager.OnCallMethod += rec;
        try
        {
            q.AddCall("LoadScene", CallType.LoadScene, new MessageValues { Integers = { 5 } });
            q.AddCall("SetLoadingSlider", CallType.LoadingMessage, new MessageValues { Integers = { 50 } });
            Engine.Run(1);
        }
        finally { MainCallManager.OnCallMethod -= rec; }
        // Only the slider call reaches MainCallManager, and it ran before the other scene existed;
        // the LoadScene entry, though added first, is not dispatched as a call.
        Assert.Equal(new[] { "SetLoadingSlider:False" }, seen);
        Assert.NotNull(GameObject.Find("OtherScene"));
        // The Playfab object is gone after the load to scene 5.
        Assert.Null(GameObject.Find("Playfab"));
    }
}
