using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu pages: one test a job through host/, then the deck and level-up rules.
public class MenuTests
{
    static Play Boot() { var p = new Play(); p.Do("wait 4"); return p; }
    /// <summary>
    /// Evaluated on each access, so reads after a scene reload go through Play.One again.
    /// </summary>
    static Deck_Manager Dm => Play.One<Deck_Manager>();
    static string[] Names(System.Collections.Generic.List<Card_Values> l) => l.Select(c => c.cardName).ToArray();
    static StandIn.Player Me => StandIn.Account(PlayfabCalls.PlayfabId);

    [Fact]
    public void PageButtonsSnapTheMainScroll()
    {
        var p = Boot();
        var content = GameObject.FindWithTag("MainScroll").GetComponent<ScrollRect>().content;
        // The battle page sits at x = -1080, the deck page at 0 and the shop at -2160, so pages
        // are 1080 units apart.
        Assert.Equal(-1080, content.localPosition.x, 1);
        p.Do("click deckMenu_Btn", "wait 1");
        Assert.Equal(0, content.localPosition.x, 1);
        p.Do("click shopMenu_Btn", "wait 1");
        Assert.Equal(-2160, content.localPosition.x, 1);
        p.Do("click battleMenu_Btn", "wait 1");
        Assert.Equal(-1080, content.localPosition.x, 1);
        // The gems button leads to the shop page too.
        p.Do("click gems_Btn", "wait 1");
        Assert.Equal(-2160, content.localPosition.x, 1);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void UseSwapsACardIntoTheDeckAndSavesIt()
    {
        var p = Boot();
        var before = Names(Dm.CardsBeingUsed);
        var shown = p.Do("click deckMenu_Btn", "wait 1", "click Card - Golem", "show");
        Assert.Contains("Name_Txt: Golem", shown);
        Assert.Contains("Text: Use", shown);
        p.Do("click use_Btn", "wait 0.5", "click Card - Knight", "wait 0.5");
        var after = Names(Dm.CardsBeingUsed);
        // Golem takes exactly Knight's slot, and every other card keeps its place.
        Assert.Equal(before.Select(n => n == "Knight" ? "Golem" : n), after);
        Assert.Contains("Knight", Names(Dm.CardsNotBeingUsed));
        Assert.Contains("averageElixirCost_Txt: Average Energy Cost: 4", p.Do("show"));
        // The saved deck is checked only after a 5.5-second wait.
        p.Do("wait 5.5");
        // The saved ids are in slot order after the swap.
        Assert.Equal("9,2,3,4,10,8", Me.Data["Deck 1"]);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        p.Do("wait 4");
        // After reloading the scene, the deck on the page matches the swapped deck.
        Assert.Equal(after, Names(Dm.CardsBeingUsed));
        Assert.Equal("9,2,3,4,10,8", Me.Data["Deck 1"]);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void DeckButtonsLoadTheirDeckAndMarkIt()
    {
        var p = Boot();
        p.Do("click deckMenu_Btn", "wait 1", "click Card - Golem", "click use_Btn", "wait 0.5", "click Card - Knight", "wait 0.5");
        p.Do("click deck1_Btn", "wait 0.5");
        Assert.Equal(1, PlayerInfos.Instance.MyDeck.SelectedDeck);
        Assert.Contains("Knight", Names(Dm.CardsBeingUsed));
        // The selected deck's button shows the glow sprite and the other button the plain one.
        Assert.Equal("deck_glow_SR", Ui_Manager.Instance.deck_Gui.deck1_Btn.image.sprite.name);
        Assert.Equal("deck_SR", Ui_Manager.Instance.deck_Gui.deck0_Btn.image.sprite.name);
        p.Do("click deck0_Btn", "wait 0.5");
        Assert.Contains("Golem", Names(Dm.CardsBeingUsed));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void SortButtonCyclesTheOrderAndItsTitle()
    {
        var p = Boot();
        p.Do("click deckMenu_Btn", "wait 1");
        Assert.Equal(new[] { "Golem", "Alchemist" }, Names(Dm.CardsNotBeingUsed));
        // Three clicks show the titles By Rarity Descending, By Energy and By Rarity, so the cycle
        // has three states. The unused and locked lists reverse as the order changes.
        Assert.Contains("orderBy_Txt: By Rarity Descending", p.Do("click orderBy_Btn", "wait 0.5", "show"));
        Assert.Equal(new[] { "Alchemist", "Golem" }, Names(Dm.CardsNotBeingUsed));
        Assert.Equal(new[] { "Dragon", "Warlord" }, Names(Dm.CardsLocked));
        Assert.Contains("orderBy_Txt: By Energy", p.Do("click orderBy_Btn", "wait 0.5", "show"));
        Assert.Equal(new[] { "Warlord", "Dragon" }, Names(Dm.CardsLocked));
        // List order matches the layout: the first unused card sits left of the second.
        Assert.True(Dm.CardsNotBeingUsed[0].card_GO.transform.localPosition.x < Dm.CardsNotBeingUsed[1].card_GO.transform.localPosition.x);
        // Carriage returns are removed so the trailing-newline check works with either line
        // ending.
        Assert.Contains("orderBy_Txt: By Rarity\n", p.Do("click orderBy_Btn", "wait 0.5", "show").Replace("\r", ""));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void CardInfoShowsTheStatsAndUpgradeLevelsTheCardUp()
    {
        var p = Boot();
        // First session: the seeded stand-in's two hero packs give the starting Bomber two copies.
        p.Do("click shopMenu_Btn", "wait 1", "click heroPack_200", "wait 1", "click closeReward_Btn", "click heroPack_200", "wait 1", "click closeReward_Btn");
        var shown = p.Do("click deckMenu_Btn", "wait 1", "click Card - Bomber", "click info_Btn", "wait 0.2", "show");
        foreach (var s in new[] { "name_Txt: Bomber", "rarity_Txt: Common", "level_Txt: LEVEL : 1", "damage_Txt: 20", "health_Txt: 120", "speed_Txt: 4.5", "hitSpeed_Txt: 1", "cardsAmount_Txt: 2/2", "upgrade_Txt: 5" })
            Assert.Contains(s, shown);
        Assert.Contains("damagePerSecond_Txt: 13", shown);
        shown = p.Do("click upgrade_Btn", "wait 1", "show");
        // Coins start at 1000 and the upgrade costs 5 (1000 - 5 = 995), and the level-up grants 4
        // experience.
        Assert.Contains("coins_Txt: 995", shown);
        Assert.Contains("exp_Txt: 4/100", shown);
        Assert.Contains("Level_Txt: LEVEL : 2", shown);
        var card = PlayerInfos.Instance.MyCards.RetCard("10");
        // Both copies are spent and the level rises to 2.
        Assert.Equal((2, 0), (card.Level, card.Ammount));
        // The same result is saved to the account: the item keeps one use with Level "2" in its
        // custom data, and coins and experience match the screen.
        var item = Me.Inventory.First(i => i.ItemId == "10");
        Assert.Equal(1, item.RemainingUses);
        Assert.Equal("2", item.CustomData["Level"]);
        Assert.Equal(995, Me.Currency["EC"]);
        Assert.Equal("4", Me.Data["Exps"]);
        // The card info panel is closed after the upgrade.
        Assert.False(Ui_Manager.Instance.cardInfo_Gui.thisPanel.activeSelf);
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void LeaderboardListsThePlayersByTrophies()
    {
        var p = Boot();
        Assert.DoesNotContain("Ironclad", p.Do("show"));
        var shown = p.Do("click leaderboard_Btn", "wait 1", "show");
        // Each leaderboard row shows the name and then the trophies on the next line; 50 rows are
        // active.
        Assert.Contains("Name_Txt: Ironclad\nTrophies_Txt: 1350", shown.Replace("\r", ""));
        Assert.Contains("Name_Txt: Tansy\nTrophies_Txt: 120", shown.Replace("\r", ""));
        Assert.Equal(50, Ui_Manager.Instance.leaderboard_Gui.ranksContent.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        // Closing removes the rows from the shown text.
        Assert.DoesNotContain("Ironclad", p.Do("click leaderboard_Gui/close_Btn", "show"));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void SettingsTogglesSetTheVolumesAndAreKept()
    {
        var p = Boot();
        var audio = Audio_Manager.Instance;
        p.Do("click settings_Btn", "click music_Toggle", "click sound_Toggle");
        // Music off sets the menu music volume to 0, and sound off sets the global AudioListener
        // volume to 0.
        Assert.Equal(0, audio.BackGroundMusicMenu_Audio.volume);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("musicIsOff", Ui_Manager.Instance.settings_Gui.music_Toggle.GetComponent<Image>().sprite.name);
        // The privacy and terms buttons each open their page through Application.OpenURL, which
        // appears in the output.
        Assert.Contains("Application.OpenURL: http://gamestudio.example/privacy.html", p.Do("click privacy_Btn"));
        Assert.Contains("Application.OpenURL: http://gamestudio.example/terms.html", p.Do("click terms_Btn"));
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        p.Do("wait 1");
        // After the reload both toggles come back off and sound effects stay disabled, so the
        // choices were kept.
        Assert.False(Ui_Manager.Instance.settings_Gui.music_Toggle.isOn);
        Assert.False(Ui_Manager.Instance.settings_Gui.sound_Toggle.isOn);
        Assert.False(SoundEffectsManager.Instance.SFXs);
        p.Do("click settings_Btn", "click music_Toggle");
        // Turning music back on restores a volume of 0.5, and the saved music setting then reads
        // true.
        Assert.Equal(0.5f, Audio_Manager.Instance.BackGroundMusicMenu_Audio.volume);
        Assert.True(PlayerPrefs_Settings.LoadMusicSetUp());
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void ArenasPanelShowsTheThresholdsAndTheIslandFollowsTrophies()
    {
        var p = Boot();
        var shown = p.Do("click arenas_Btn", "show");
        // Arena 1 is shown at +0 trophies and arena 4 at +1200.
        Assert.Contains("arena1Trophies_Txt: +0", shown);
        Assert.Contains("arena4Trophies_Txt: +1200", shown);
        Assert.DoesNotContain("arena1Trophies_Txt", p.Do("click arenas_Gui/close_Btn", "show"));
        var islands = Ui_Manager.Instance.battle_Gui.Islands;
        // With the starting trophies only the first island is active.
        Assert.Equal(new[] { true, false, false, false }, islands.Select(i => i.activeSelf));
        Me.Statistics["TrophyPoints"] = 900;
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        p.Do("wait 4");
        Assert.Equal(new[] { false, false, true, false }, Ui_Manager.Instance.battle_Gui.Islands.Select(i => i.activeSelf));
        Assert.False(p.Failed, p.Log);
    }

    [Fact]
    public void SwapOnTheDeckExchangesTwoSlotsAndKeepsTheRest()
    {
        var p = Boot();
        var used = Dm.CardsBeingUsed.ToList();
        // Sets the drag source and target by hand instead of performing a drag.
        Dm.draggingCard = used[0]; Dm.draggingCardTarget = used[3];
        Dm.SwapCardsOnDeck();
        p.Do("wait 0.5");
        // Slots 0 and 3 exchange, and the other four stay in place.
        Assert.Equal(new[] { used[3], used[1], used[2], used[0], used[4], used[5] }, Dm.CardsBeingUsed);
        // The moved card takes the local position of the slot 3 rectangle.
        Assert.Equal(Ui_Manager.Instance.deck_Gui.DeckCardsRect[3].localPosition, used[0].GetCardLocalPosition());
        Assert.Equal(DeckState.InUseSelectedCard, Dm.deckState);
    }

    [Fact]
    public void ALockedCardIsNotSelectedAndASecondTapDeselects()
    {
        var p = Boot();
        var shown = p.Do("click deckMenu_Btn", "wait 1", "click Card - Dragon", "show");
        // Tapping a locked card selects nothing and shows neither its info button nor its name.
        Assert.Null(Dm.selectedCard);
        Assert.DoesNotContain("Text: Info", shown);
        Assert.DoesNotContain("Name_Txt: Dragon", shown);
        p.Do("click Card - Golem");
        Assert.Equal("Golem", Dm.selectedCard.cardName);
        // A second tap on the selected card clears the selection and returns the deck to
        // SetSelectedCard.
        shown = p.Do("click Card - Golem", "show");
        Assert.Null(Dm.selectedCard);
        Assert.Equal(DeckState.SetSelectedCard, Dm.deckState);
        Assert.DoesNotContain("Text: Use", shown);
    }

    [Theory]
    [InlineData("1,2,3", "3.3")]
    public void AverageCostIsTheRoundedMeanOfTheSelectedDeck(string ids, string avg)
    {
        Boot();
        var pi = PlayerInfos.Instance;
        // Replaces the selected deck's cards directly with ids 1, 2 and 3, then refreshes the
        // shown average.
        pi.MyDeck.AllDecks[pi.MyDeck.SelectedDeck].AllCards = ids.Split(',').Select(pi.AllCards.RetCard).ToList();
        Ui_Manager.Instance.RefreshAverageElixirCost();
        Assert.Equal("Average Energy Cost: " + avg, Ui_Manager.Instance.deck_Gui.averageElixirCost_Txt.text);
    }

    [Theory]
    [InlineData(4, 5)]
    [InlineData(1000, 1)]
    public void LevelUpWithoutEnoughCoinsOrCopiesChangesNothing(int coins, int copies)
    {
        var p = Boot();
        var pi = PlayerInfos.Instance; var card = pi.MyCards.RetCard("1");
        // Two cases: 4 coins with 5 copies is short of coins, and 1000 coins with 1 copy is short
        // of copies.
        pi.MyStats.Coins = coins; card.Ammount = copies;
        pi.LevelUpTroop("1");
        p.Do("wait 1");
        // The level stays 1, and copies, coins and experience are unchanged.
        Assert.Equal((1, copies, coins, 0), (card.Level, card.Ammount, pi.MyStats.Coins, pi.MyStats.Exps));
        // Nothing is written to the account either: currency stays 1000 and the item keeps one
        // use.
        Assert.Equal(1000, Me.Currency["EC"]);
        Assert.Equal(1, Me.Inventory.First(i => i.ItemId == "1").RemainingUses);
    }
}
