/*
 * Tests store purchases and chest unlocking against the account that PlayFab.StandIn keeps. Each
 * test checks both the account's currencies and inventory and the game's loaded PlayerStats and
 * printed labels. WithCrate adds crates through GiveRandomCrate_Btn and checks that they arrived.
 * StartedAgo backdates a countdown in both copies so the game and the account agree. Uses sums the
 * remaining uses of Card items, counting null as zero, so a change in it counts the cards granted.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using PlayFab;

public class ShopTests
{
    static Play Boot() { var p = new Play(); p.Do("wait 4"); return p; }
    static StandIn.Player Me => StandIn.Account(StandIn.LastPlayFabId);
    static PlayerStats Stats => PlayerInfos.Instance.MyStats;
    /// <summary>
    /// Collects every line that starts with the name and a colon, in order, with that prefix
    /// removed and the rest trimmed.
    /// </summary>
    static string[] Lines(string shown, string name) => shown.Split('\n').Where(l => l.StartsWith(name + ":")).Select(l => l.Substring(name.Length + 1).Trim()).ToArray();
    static int Uses => Me.Inventory.Where(i => i.ItemClass == "Card").Sum(i => i.RemainingUses ?? 0);

    static Play WithCrate(int n = 1)
    {
        var p = Boot();
        for (int i = 0; i < n; i++) p.Do("click GiveRandomCrate_Btn");
        p.Do("wait 1");
        Assert.Equal(n, Stats.MyCrates.Count);
        return p;
    }

    // The crate in slot 0 started its countdown that long ago (on the account and in the copy the game loaded).
    static void StartedAgo(TimeSpan ago)
    {
        // Single throws unless exactly one crate sits in slot 0.
        var c = Stats.MyCrates.Single(x => x.placeId == 0);
        c.TimeStartedUnlock = (PlayerInfos.Instance.GetCurrentTime() - ago).ToString();
        Me.Inventory.Single(i => i.ItemInstanceId == c.CratesInstanceId).CustomData["TimeStartedUnlocking"] = c.TimeStartedUnlock;
    }

    [Fact]
    public void HeroPackRevealsTheCardsItBought()
    {
        var p = Boot(); int before = Uses;
        var o = p.Do("click heroPack_200", "wait 3", "show");
        // Starting from 500 EG, the 200 pack leaves 300. Its five cards appear both as added uses
        // and as the sum of the xN reward lines.
        Assert.Equal(300, Me.Currency["EG"]);
        Assert.Contains("gems_Txt: 300", o);
        Assert.Equal(5, Uses - before);
        Assert.Equal(5, Lines(o, "RewardText").Sum(t => int.Parse(t.TrimStart('x'))));
        p.Do("click closeReward_Btn");
        Assert.False(Ui_Manager.Instance.rewardChest_Gui.thisPanel.activeSelf);
        Assert.False(p.Failed);
    }

    [Fact]
    public void GoldPackTradesGemsForCoinsOnTheAccount()
    {
        var p = Boot();
        // The 1000 pack trades 50 EG for 1000 EC: 500 becomes 450 and 1000 becomes 2000.
        var o = p.Do("click goldPack_1000", "wait 1", "show");
        Assert.Contains("coins_Txt: 2000", o);
        Assert.Contains("gems_Txt: 450", o);
        Assert.Equal(2000, Me.Currency["EC"]);
        Assert.Equal(450, Me.Currency["EG"]);
    }

    [Fact]
    public void PaidGemPackAddsItsGems()
    {
        var p = Boot();
        Assert.Equal(new[] { "$0.99", "$4.99", "$9.99", "$19.99", "$49.99", "$99.99" }, Lines(p.Do("show"), "Gem_InApp_Price_Txt"));
        // PayNext lets the following store purchase go through, so the 600 pack raises 500 to
        // 1100.
        UnityEngine.Purchasing.StandIn.PayNext();
        var o = p.Do("click gemPack_600", "wait 1", "show");
        Assert.Contains("gems_Txt: 1100", o);
        Assert.Equal(1100, Me.Currency["EG"]);
    }

    [Fact]
    public void ChestStartsItsCountdownFromTheUnlockPanel()
    {
        var p = WithCrate(); int h = Stats.MyCrates[0].hoursNeedToUnlock;
        var o = p.Do("click ChestSlot0/slot_Img", "show");
        // Before unlocking, the countdown shows the full h hours. One second after unlock_Btn it
        // reads (h-1):59:, for example 03:59: for a 4-hour chest.
        Assert.Contains("timeCountDown_Txt: " + h + "h", o);
        Assert.Contains("Text: Unlock", p.Do("show"));
        // back_Btn closes the panel, so the Unlock text is no longer shown.
        Assert.DoesNotContain("Text: Unlock", p.Do("click back_Btn", "show"));
        o = p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1", "show");
        Assert.True(Me.Inventory.Single(i => i.ItemClass == "Crate").CustomData.ContainsKey("TimeStartedUnlocking"));
        Assert.StartsWith((h - 1).ToString("00") + ":59:", Lines(o, "timeCountDown_Txt")[0]);
        Assert.Equal(PublicEnums.ChestType.OnCountdown, Play.One<CrateScript>().Type);
    }

    [Fact]
    public void CountingChestOpensForItsGemPrice()
    {
        var p = WithCrate(); var crate = Stats.MyCrates[0];
        // The expected coins are the current EC plus the CoinsReward that AllCrates lists for this
        // crate id.
        var coins = Me.Currency["EC"] + Stats.AllCrates.Single(c => c.CrateId == crate.CrateId).CoinsReward;
        p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1");
        var o = p.Do("click ChestSlot0/slot_Img", "show");
        int price = int.Parse(Lines(o, "gemsOpenNow_Txt")[0]);
        // Just after the countdown starts, almost h hours remain, which is h*6 started ten-minute
        // blocks at one gem each; a 3-hour chest costs 18.
        Assert.Equal(crate.hoursNeedToUnlock * 6, price);
        o = p.Do("click forceUnlock_Btn", "wait 3", "show");
        Assert.Equal(500 - price, Me.Currency["EG"]);
        Assert.Equal(coins, Me.Currency["EC"]);
        Assert.DoesNotContain(Me.Inventory, i => i.ItemClass == "Crate");
        Assert.Empty(Stats.MyCrates);
        // The reward line shows the coins gained as x followed by the rise over the starting 1000.
        Assert.Contains("x" + (coins - 1000), Lines(o, "RewardText"));
        Assert.Equal("", Lines(o, "info_Txt")[0]);
        Assert.False(p.Failed);
    }

    [Fact]
    public void ReadyChestOpensOnATap()
    {
        var p = WithCrate(); int before = Uses;
        int rolls = StandIn.Catalog(null).Single(c => c.ItemId == Stats.MyCrates[0].CrateId).Container.ResultTableContents.Count;
        // Backdating by the unlock time plus a minute makes the crate count as ready.
        StartedAgo(TimeSpan.FromHours(Stats.MyCrates[0].hoursNeedToUnlock) + TimeSpan.FromMinutes(1));
        Assert.Contains("Open", Lines(p.Do("wait 1", "show"), "info_Txt"));
        var crates = Play.One<CratesManagersV2>(); crates.enabled = false; crates.enabled = true;
        var o = p.Do("click ChestSlot0/slot_Img", "wait 3", "show");
        Assert.Equal(500, Me.Currency["EG"]);
        Assert.Empty(Stats.MyCrates);
        // Opening a ready chest costs no gems. Cards rise by at least one per result-table roll,
        // and there is one reward line per roll plus one more.
        Assert.True(Uses >= before + rolls);
        Assert.Equal(1 + rolls, Lines(o, "RewardText").Length);
    }

    [Fact]
    public void ACancelledGemOfferLeavesItsChestWhenAnotherOpens()
    {
        var p = WithCrate(2);
        p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1");
        var first = Stats.MyCrates.Single(c => c.placeId == 0).CratesInstanceId;
        // Slot 0 is counting down. Opening its gem offer and backing out, then force-opening slot
        // 1, must remove only slot 1's crate, both in the game and on the account.
        p.Do("click ChestSlot0/slot_Img", "click back_Btn", "click ChestSlot1/slot_Img", "click forceUnlock_Btn", "wait 3");
        Assert.Equal(new[] { first }, Stats.MyCrates.Select(c => c.CratesInstanceId));
        Assert.Equal(first, Me.Inventory.Single(i => i.ItemClass == "Crate").ItemInstanceId);
        Assert.False(p.Failed);
    }

    [Fact]
    public void CrownChestGrantsTheTrophyBandsPack()
    {
        var p = WithCrate(); int before = Uses;
        p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1");
        StartedAgo(TimeSpan.FromHours(1)); var started = Stats.MyCrates[0].TimeStartedUnlock;
        // With 10 crown points in both copies, claiming the crown chest resets them to 0, records
        // LastCrownCrateEarnedTime, adds 150 EC (1000 becomes 1150) and three cards, and leaves
        // the counting crate's start time unchanged.
        Stats.CrownPoints = 10; Me.Data["CrownPoints"] = "10";
        Assert.Contains("crown_Txt: 10/10", p.Do("wait 1", "show"));
        var o = p.Do("click CrownChest_Btn", "wait 3", "show");
        Assert.Equal("0", Me.Data["CrownPoints"]);
        Assert.Equal(0, Stats.CrownPoints);
        Assert.True(Me.Data.ContainsKey("LastCrownCrateEarnedTime"));
        Assert.Equal(1150, Me.Currency["EC"]);
        Assert.Equal(3, Uses - before);
        Assert.Equal("150", Lines(o, "RewardText")[0]);
        Assert.Equal(started, Me.Inventory.Single(i => i.ItemClass == "Crate").CustomData["TimeStartedUnlocking"]);
        Assert.False(p.Failed);
    }

    [Fact]
    public void GemPriceIsSixAnHourUnstartedAndOneAStartedTenMinutesWhileCounting()
    {
        var p = WithCrate(2); int h = Stats.MyCrates.Single(c => c.placeId == 1).hoursNeedToUnlock;
        p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1");
        // Backdated so that 25 minutes remain, slot 0 costs 3 gems: the remaining time spans three
        // started ten-minute blocks (10 + 10 + 5). The unstarted slot 1 costs h*6.
        StartedAgo(TimeSpan.FromHours(Stats.MyCrates.Single(c => c.placeId == 0).hoursNeedToUnlock) - TimeSpan.FromMinutes(25));
        Assert.Equal(new[] { "3", (h * 6).ToString() }, Lines(p.Do("wait 1", "show"), "priceOpenNow_Txt"));
        Assert.Equal(PublicEnums.ChestType.Locked, Ui_Manager.Instance.battle_Gui.ChestSlots[1].slot_Img.GetComponent<CrateScript>().Type);
        Assert.Equal((h * 6).ToString(), Lines(p.Do("click ChestSlot1/slot_Img", "show"), "gemsOpenNow_Txt")[0]);
    }

    [Fact]
    public void CratesBeyondTheSlotsWaitForTheFirstFreedSlot()
    {
        var p = Boot();
        // There are five crates for four slots. The fifth gets placeId -1 in the game and no
        // ChestPlaceId on the account. Force-opening slot 0 then moves it into slot 0 in both.
        for (int i = 0; i < 5; i++) p.Do("click GiveRandomCrate_Btn");
        p.Do("wait 3");
        Assert.Equal(new[] { -1, 0, 1, 2, 3 }, Stats.MyCrates.Select(c => c.placeId).OrderBy(x => x));
        Assert.Equal(new[] { "0", "1", "2", "3" }, Me.Inventory.Where(i => i.CustomData != null && i.CustomData.ContainsKey("ChestPlaceId")).Select(i => i.CustomData["ChestPlaceId"]).OrderBy(x => x));
        var waiting = Stats.MyCrates.Single(c => c.placeId == -1).CratesInstanceId;
        p.Do("click ChestSlot0/slot_Img", "click unlock_Btn", "wait 1", "click ChestSlot0/slot_Img", "click forceUnlock_Btn", "wait 3");
        Assert.Equal(0, Stats.MyCrates.Single(c => c.CratesInstanceId == waiting).placeId);
        Assert.Equal("0", Me.Inventory.Single(i => i.ItemInstanceId == waiting).CustomData["ChestPlaceId"]);
        Assert.False(p.Failed);
    }

    [Fact]
    public void HeroPackIsRefusedOnTooFewGems()
    {
        var p = Boot(); int before = Uses;
        // With 500 EG held, the 700 pack is refused: no gems or cards change and no reward panel
        // opens.
        var o = p.Do("click heroPack_700", "wait 2", "show");
        Assert.Contains("gems_Txt: 500", o);
        Assert.Equal(500, Me.Currency["EG"]);
        Assert.Equal(before, Uses);
        Assert.False(Ui_Manager.Instance.rewardChest_Gui.thisPanel.activeSelf);
    }

    [Fact]
    public void UnpaidStorePurchaseAddsNothing()
    {
        var p = Boot();
        // Without PayNext, the store records no payment and no gems are added.
        var o = p.Do("click gemPack_100", "wait 1", "show");
        Assert.Contains("gems_Txt: 500", o);
        Assert.Equal(500, Me.Currency["EG"]);
        Assert.Empty(UnityEngine.Purchasing.StandIn.Paid);
    }
}
