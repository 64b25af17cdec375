/*
 * Ties the two build indices to their builders and builds scene 0 in code: managers, the main menu
 * canvas with its scroll pages and panels, the in-game canvas, the loading screen, the tutorial
 * and the account windows. Every top-level object comes from Root, inactive and listed in roots.
 * Components are wired by direct assignment, Fill and ButtonSender hooks, and Activate switches
 * everything on at the end of the scene's builder. Build order matters: the in-game canvas is
 * built before the menu and before Parts.Menu, and the PlayerInfos and PlayfabManager roots exist
 * before the battle and account panels look up their components with FirstKnown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using My_General;
using UnityEngine;
using UnityEngine.UI;
using static Wire;

// The two scenes as the code expects to find them: build index 0 (menu and managers) and 1 (arena).
public static partial class Scenes
{
    /// <summary>
    /// DeckSize sets the number of in-game slots and deck slots, Chests the chest slots and unlock
    /// arrows, and Arenas the number of arenas and islands.
    /// </summary>
    public const int DeckSize = 8, Chests = 4, Arenas = 4;
    /// <summary>
    /// Roots made by the current scene's builder, waiting for Activate.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Register()
    {
        // Build index 0 is tied to MainScene and index 1 to Arena.
        UnityEngine.SceneManagement.SceneManager.Register(0, "Main", MainScene);
        UnityEngine.SceneManagement.SceneManager.Register(1, "Arena", Arena);
    }

    static GameObject Root(string name, params Type[] comps)
    {
        var g = new GameObject(name);
        // Created inactive, so the components added next are set up before the object starts
        // running.
        g.SetActive(false);
        foreach (var c in comps) Add(g, c);
        roots.Add(g);
        return g;
    }

    static void Activate()
    {
        // Roots destroyed in the meantime compare false and are skipped; the list is then emptied
        // for the next scene.
        foreach (var r in roots) if (r) r.SetActive(true);
        roots.Clear();
    }

    static GameObject Ui(string name, Transform parent, params Type[] comps)
    {
        var g = Go(name, parent, typeof(RectTransform));
        foreach (var c in comps) Add(g, c);
        return g;
    }

    static Text Txt(string name, Transform parent, string text = "") { var t = Ui(name, parent).AddComponent<Text>(); t.text = text; return t; }
    static Image Img(string name, Transform parent) => Ui(name, parent).AddComponent<Image>();

    static Button Btn(string name, Transform parent, string label = null)
    {
        // The Button uses its own Image as target graphic; a label, when given, goes into a child
        // named Text.
        var g = Ui(name, parent); var i = g.AddComponent<Image>(); var b = g.AddComponent<Button>(); b.targetGraphic = i;
        if (label != null) Txt("Text", g.transform, label);
        return b;
    }

    static InputField Field(string name, Transform parent) { var g = Ui(name, parent); g.AddComponent<Image>(); return g.AddComponent<InputField>(); }

    static void Size(RectTransform r, float w, float h) { r.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w); r.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h); }

    /// <summary>
    /// Hooks the button to a ButtonSender that sends id with MenuClick on, carrying the given input
    /// fields and no texts; the sender is returned so callers can add values to it.
    /// </summary>
    public static ButtonSender Sender(Button b, string id, params InputField[] fields)
    {
        var s = Add<ButtonSender>(b.gameObject);
        s.DefaultValues = new CallValues { ID = id };
        s.FieldsToSend = fields.ToList();
        s.TextsToSend = new List<Text>();
        s.MenuClick = true;
        b.onClick.AddListener(s.OnClicked);
        return s;
    }

    static Transform Group(Transform parent, object gui, string name)
    {
        var g = Ui(name, parent).transform;
        // The new container is handed to Fill together with the gui object.
        Fill(gui, g);
        return g;
    }

    // Scene 0: managers, menu canvas, loading screen, tutorial canvas.
    static void MainScene()
    {
        Clear();
        Root("MainCallManager", typeof(MainCallManager));
        var infos = Root("PlayerInfos", typeof(PlayerInfos), typeof(InventoryManager), typeof(CardsManager), typeof(CratesManager), typeof(CratesManagersV2), typeof(CrownChest));
        var deck = Root("Deck_Manager", typeof(Deck_Manager)); deck.tag = "Deck_Manager";
        var pk = Root("PackagesManager", typeof(PackagesManager)); pk.tag = "PackagesManager";
        var canvas = Root("MainCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasScaler));
        var inGame = Root("InGameCanvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        var ui = Add<Ui_Manager>(canvas); canvas.tag = "Ui_Manager";
        var audio = Root("Audio_Manager", typeof(Audio_Manager)).GetComponent<Audio_Manager>();
        var sfx = Root("SoundEffectsManager", typeof(SoundEffectsManager)).GetComponent<SoundEffectsManager>();
        Root("InAppManager", typeof(InAppManager));
        var pf = Root("PlayfabManager", typeof(My_Playfab.PlayfabManager), typeof(My_Playfab.PlayfabLeaderboardsCalls), typeof(PlayfabCalls), typeof(PlayerInfosCalls));
        Root("ConnectionManager", typeof(ConnectionManager), typeof(ReplayManager)).GetComponent<ConnectionManager>().RejoinFuction = true;
        var net = Root("NetworkManager", typeof(My_Network.NetworkManager), typeof(NetworkCalls));
        var load = Root("LoadingController", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(LoadingController)).GetComponent<LoadingController>();

        var calls = pf.GetComponent<PlayfabCalls>();
        // PlayfabCalls logs in automatically and asks for both the player profile and the account
        // info; NetworkCalls does not connect on its own.
        calls.AutoLogin = true; calls.GameId = "GAME"; calls.CurPlatform = PlayfabEnums.PlayfabAppliccationPlatform.PC;
        calls.GetPlayerProfile = calls.GetUserAccountInfo = true;
        Fill(calls);
        var nc = net.GetComponent<NetworkCalls>(); nc.AutoConnect = false; nc.isLocal = false;
        var p = infos.GetComponent<PlayerInfos>();
        Fill(p);

        // Must come before Parts.Menu, which puts the tip text under lc.Loading.
        BuildLoading(load);
        ui.mainCanvas = canvas.GetComponent<Canvas>(); ui.mainGR = canvas.GetComponent<GraphicRaycaster>(); ui.canvasScaler = canvas.GetComponent<CanvasScaler>();
        ui.inGameCanvas = inGame.GetComponent<Canvas>(); ui.inGameGR = inGame.GetComponent<GraphicRaycaster>();
        // Built before BuildMenu and Parts.Menu, because Parts.Menu reads
        // gameOver_Gui.continue_Btn, which is set here.
        BuildInGame(ui, inGame.transform);
        BuildMenu(ui, canvas.transform);
        Parts.Menu(ui, load);
        ui.loading_Gui.Loading_Delay = 0.5f;
        var dm = deck.GetComponent<Deck_Manager>(); dm.ui_Manager = ui; BuildDeckManager(dm);
        audio.backgroundMusicVolume = 0.5f;
        sfx.CreateNewEffects = true;
        // One SoundFX per name: the three game-over sounds plus every audio name in the catalog,
        // duplicates dropped, each with a blank clip, a pool of one and full volume.
        foreach (var n in new[] { "Game_Over_Victory", "Game_Over_Lost", "Game_Over_Draw" }.Concat(Prefabs.AudioNames()).Distinct())
            sfx.SoundFXs.Add(new SoundEffectsManager.SoundFX { NameFX = n, SoundClip = Blank<AudioClip>(n), PoolNumbers = 1, SoundClipVolume = 1 });
        // Every known component, taken from a copy of the list, gets a final Fill before
        // activation.
        foreach (var c in Known.ToList()) Fill(c);
        Activate();
    }

    static void BuildLoading(LoadingController lc)
    {
        var t = lc.transform;
        lc.Loading = Ui("Loading", t);
        lc.LoadingBar = Img("LoadingBar", lc.Loading.transform);
        lc.LoadingText = Txt("LoadingText", lc.Loading.transform, "Loading");
        // The Reconnect button sends "Reconnect" and also becomes the controller's
        // ReconnectButton.
        var rb = Btn("Reconnect_Btn", lc.Loading.transform, "Reconnect"); Sender(rb, "Reconnect");
        lc.ReconnectButton = rb;
        // The secondary loading view starts hidden.
        lc.SecondaryLoading = Ui("SecondaryLoading", t); lc.SecondaryLoading.SetActive(false);
        Fill(lc);
    }

    static void BuildMenu(Ui_Manager ui, Transform canvas)
    {
        var top = Group(canvas, ui.topMenu_Gui, "topMenu_Gui");
        var sel = Group(canvas, ui.selectMenu_Gui, "selectMenu_Gui");
        // main horizontal scroll with the three pages: deck (a vertical scroll), battle, shop
        var ms = Ui("MainScroll", canvas, typeof(ScrollRect), typeof(MainScroll_Manager)); ms.tag = "MainScroll";
        var msr = ms.GetComponent<ScrollRect>(); msr.content = Ui("Content", ms.transform).GetComponent<RectTransform>();
        var deckPage = Ui("DeckPage", msr.content, typeof(ScrollRect), typeof(DeckScroll_Manager));
        var battlePage = Ui("BattlePage", msr.content); var shopPage = Ui("ShopPage", msr.content);
        var msm = ms.GetComponent<MainScroll_Manager>();
        // Each page is 1080 by 1920, placed at x = 0, 1080 and 2160 in deck, battle, shop order;
        // MainScroll_Manager receives them as UIRects.
        msm.UIRects = new[] { deckPage, battlePage, shopPage }.Select((g, i) => { var r = g.GetComponent<RectTransform>(); r.localPosition = new Vector3(i * 1080, 0, 0); Size(r, 1080, 1920); return r; }).ToArray();
        msm.pivotToSnap = Ui("PivotToSnap", ms.transform).GetComponent<RectTransform>();
        // The content is 3240 wide, and shifting it by −1080 brings the page at x = 1080 into
        // view.
        Size(msr.content, 3 * 1080, 1920); msr.content.localPosition = new Vector3(-1080, 0, 0); // opens on the battle page

        BuildDeckGui(ui, deckPage);
        BuildBattleGui(ui, battlePage.transform);
        BuildShop(ui, shopPage.transform);

        Group(canvas, ui.arenas_Gui, "arenas_Gui");
        BuildCardInfo(ui, canvas);
        BuildLeaderboard(ui, canvas);
        Group(canvas, ui.settings_Gui, "settings_Gui");
        BuildUnlock(ui, canvas);
        BuildReward(ui, canvas);
        Group(canvas, ui.loading_Gui, "loading_Gui");
        BuildAccount(ui, canvas);
        // Each of these five gui objects must have a public GameObject field named thisPanel; it
        // is read by reflection and hidden.
        foreach (var g in new object[] { ui.arenas_Gui, ui.cardInfo_Gui, ui.settings_Gui, ui.unlockChest_Gui, ui.rewardChest_Gui })
            ((GameObject)g.GetType().GetField("thisPanel").GetValue(g)).SetActive(false);
        // The leaderboard is hidden by switching off its canvas and raycaster, not through a
        // panel.
        ui.leaderboard_Gui.thisCanvas.enabled = false; ui.leaderboard_Gui.thisGraphicRaycaster.enabled = false;
    }

    static void BuildDeckGui(Ui_Manager ui, GameObject deckPage)
    {
        var d = ui.deck_Gui; var t = deckPage.transform;
        var sr = deckPage.GetComponent<ScrollRect>();
        sr.content = Ui("Content", t).GetComponent<RectTransform>(); Size(sr.content, 1080, 2400);
        d.deck_Scroll = sr;
        d.beingUsed_Rect = Ui("beingUsed_Rect", sr.content).GetComponent<RectTransform>();
        d.DeckCardsRect = Enumerable.Range(0, DeckSize).Select(i =>
        {
            var r = Ui("DeckSlot" + i, sr.content).GetComponent<RectTransform>();
            // Four slots per row, 240 apart starting at x = −360, with rows 320 apart starting at
            // y = 700; slot 5 lands at (−120, 380).
            r.localPosition = new Vector3(-360 + (i % 4) * 240, 700 - (i / 4) * 320, 0);
            // Each deck slot gets a child named Lock.
            Ui("Lock", r); return r;
        }).ToArray();
        d.notBeingUsedCards_Rect = Ui("notBeingUsedCards_Rect", sr.content).GetComponent<RectTransform>();
        d.locked_Rect = Ui("locked_Rect", sr.content).GetComponent<RectTransform>();
        d.notBeingUsedCards_Group = d.notBeingUsedCards_Rect.gameObject.AddComponent<CanvasGroup>();
        d.locked_Group = d.locked_Rect.gameObject.AddComponent<CanvasGroup>();
        // ghostCard carries a child Image named GhostImage.
        d.ghostCard = Ui("ghostCard", sr.content).GetComponent<RectTransform>(); Ui("GhostImage", d.ghostCard, typeof(Image));
        d.defaultCard_Rect = CardTemplate(sr.content);
        d.info_Btn = Btn("info_Btn", t, "Info"); d.use_Btn = Btn("use_Btn", t, "Use");
        d.orderBy_Btn = Btn("orderBy_Btn", t); d.orderBy_Txt = Txt("orderBy_Txt", d.orderBy_Btn.transform);
        Fill(d, t);
    }

    static RectTransform CardTemplate(Transform parent)
    {
        // The card template carries its CanvasGroup, Button, DragCard and a DOTween animation.
        var c = Ui("CardTemplate", parent, typeof(CanvasGroup), typeof(Image), typeof(Button), typeof(DragCard), typeof(DG.Tweening.DOTweenAnimation));
        var r = c.GetComponent<RectTransform>(); Size(r, 200, 280);
        c.GetComponent<Button>().targetGraphic = c.GetComponent<Image>();
        var wobble = c.GetComponent<DG.Tweening.DOTweenAnimation>(); // the "use state" wobble, played while a card is being placed
        // Rotates to 3 degrees about z over 0.15 s and loops back and forth without end; with no
        // auto-play and no auto-kill, the tween waits to be started and can be played again.
        wobble.animationType = DG.Tweening.DOTweenAnimationType.LocalRotate; wobble.endValueV3 = new Vector3(0, 0, 3); wobble.duration = 0.15f;
        wobble.loops = -1; wobble.loopType = DG.Tweening.LoopType.Yoyo; wobble.autoPlay = false; wobble.autoKill = false;
        var amount = Ui("Amount", r); Img("AmountFill", amount.transform); Txt("Amount_Txt", amount.transform);
        Img("Artwork", r); Txt("Name_Txt", r);
        var lvl = Img("LevelBackground", r); Txt("Level_Txt", lvl.transform);
        var en = Ui("Energy", r); Txt("Energy_Txt", en.transform);
        Ui("InfoAnchor", r); Ui("UseAnchor", r); Ui("UpgradeArrow", r);
        // The template stays inactive.
        c.SetActive(false);
        return r;
    }

    static void BuildBattleGui(Ui_Manager ui, Transform page)
    {
        var b = ui.battle_Gui;
        b.battleUI_Tr = Ui("BattleUI", page).transform;
        b.searchingUI_Tr = Ui("SearchingUI", page).transform;
        Sender(Btn("Battle_Btn", b.battleUI_Tr, "Battle"), "LookForRoom");
        Sender(Btn("Cancel_Btn", b.searchingUI_Tr, "Cancel"), "CancelRoom");
        b.arenas_Btn = Btn("arenas_Btn", b.battleUI_Tr);
        var chests = Ui("ChestSlots", page).transform;
        // a slot: the top banner holds clock and countdown, "open now" holds the gem price (shown and hidden with them)
        for (int i = 0; i < Chests; i++)
        {
            var s = new ChestSlot_Gui(); b.ChestSlots.Add(s);
            // Each slot's button Image serves as its slot_Img, and the parts below sit on that
            // button.
            var bt = Btn("slot_Img", Ui("ChestSlot" + i, chests).transform); var st = bt.transform; s.slot_Img = (Image)bt.targetGraphic;
            s.top_Img = Img("top_Img", st); s.clock_Img = Ui("clock_Img", s.top_Img.transform, typeof(Image)); s.timeCountDown_Txt = Txt("timeCountDown_Txt", s.top_Img.transform);
            s.pack_Img = Img("pack_Img", st); s.openNow_Txt = Txt("openNow_Txt", st, "Open now"); s.priceOpenNow_Txt = Txt("priceOpenNow_Txt", s.openNow_Txt.transform);
            s.timeToOpen_Txt = Txt("timeToOpen_Txt", st); s.info_Txt = Txt("info_Txt", st);
            // Each slot button calls Clicked on its own CrateScript.
            bt.onClick.AddPersistentListener(Add<CrateScript>(bt.gameObject), "Clicked");
        }
        // FirstKnown finds the CratesManager and CrownChest made on the PlayerInfos root in
        // MainScene, so that root must exist first.
        var cm = FirstKnown<CratesManager>(); var crown = Btn("CrownChest_Btn", chests);
        cm.crownBar_Img = Img("crownBar_Img", crown.transform); cm.crown_Txt = Txt("crown_Txt", crown.transform);
        crown.onClick.AddPersistentListener(FirstKnown<CrownChest>(), "AddCrownChest");
        Sender(Btn("GiveRandomCrate_Btn", chests, "Give crate"), "GiveRandomCrate");
        var isl = Ui("Islands", page).transform;
        // One island per arena, placed under Islands.
        Sized(b.Islands, Arenas, "Island", isl);
        Fill(b, page);
    }

    static void BuildShop(Ui_Manager ui, Transform page)
    {
        var s = ui.inApp_Gui;
        // Makes one button for every public Button field whose name starts with gemPack_, named
        // after the field and given a price text, then stores it back into that field.
        foreach (var f in s.GetType().GetFields().Where(f => f.FieldType == typeof(Button) && f.Name.StartsWith("gemPack_")))
        {
            var b = Btn(f.Name, page); Txt("Gem_InApp_Price_Txt", b.transform); f.SetValue(s, b);
        }
        Fill(s, page);
    }

    static void BuildCardInfo(Ui_Manager ui, Transform canvas)
    {
        var c = ui.cardInfo_Gui;
        var g = Ui("cardInfo_Gui", canvas).transform;
        var amountBox = Ui("AmountBox", g).transform;
        var amountBar = Ui("AmountBar", amountBox).transform;
        Ui("Arrow_img", amountBox, typeof(Image));
        c.cardsAmount_Txt = Txt("cardsAmount_Txt", amountBar);
        // The bar holds the amount text as a child and also its own Image.
        c.cardAmount_Img = amountBar.gameObject.AddComponent<Image>();
        Fill(c, g);
    }

    static void BuildLeaderboard(Ui_Manager ui, Transform canvas)
    {
        var l = ui.leaderboard_Gui;
        var g = Ui("leaderboard_Gui", canvas).transform;
        l.ranksContent = Ui("ranksContent", g).GetComponent<RectTransform>();
        l.rank1 = Row("rank1", l.ranksContent); l.rank2 = Row("rank2", l.ranksContent);
        // Rows are 120 high, so placing rank2 at y −130 leaves a gap of 10 below rank1.
        Size(l.rank1, 900, 120); Size(l.rank2, 900, 120); l.rank2.localPosition = new Vector3(0, -130, 0);
        l.defaultItems = new[] { l.rank1.gameObject, l.rank2.gameObject };
        Fill(l, g);
    }

    public static RectTransform Row(string name, Transform parent)
    {
        var r = Ui(name, parent).GetComponent<RectTransform>();
        var a = Img("Rank_Img", r); Txt("Rank_Txt", a.transform);
        var b = Img("Arrow_Img", r); Txt("Arrow_Txt", b.transform);
        Txt("Name_Txt", r); Txt("Trophies_Txt", r);
        return r;
    }

    static void BuildUnlock(Ui_Manager ui, Transform canvas)
    {
        var u = ui.unlockChest_Gui;
        var g = Ui("unlockChest_Gui", canvas).transform;
        u.unlock_Btn = Btn("unlock_Btn", g, "Unlock"); Sender(u.unlock_Btn, "AcceptUnlock");
        u.forceUnlock_Btn = Btn("forceUnlock_Btn", g, "Open now"); Sender(u.forceUnlock_Btn, "AcceptOpenGem");
        u.back_Btn = Btn("back_Btn", g, "Back"); Sender(u.back_Btn, "CancelUnlock");
        Sender(Btn("open_Btn", g, "Open"), "AcceptOpen");
        // One info arrow per chest slot.
        u.InfoArrows = Sized(u.InfoArrows, Chests, "InfoArrow", g);
        Fill(u, g);
    }

    static void BuildReward(Ui_Manager ui, Transform canvas)
    {
        var r = ui.rewardChest_Gui;
        var g = Ui("rewardChest_Gui", canvas).transform;
        r.RewardsHolder = Ui("RewardsHolder", g).transform;
        // The reward template gets its own Fill and is then left inactive.
        var rp = Ui("RewardPrefab", g, typeof(RewardCard)); var rc = rp.GetComponent<RewardCard>();
        Fill(rc, rp.transform);
        rp.SetActive(false);
        r.RewardPrefab = rp.transform;
        Fill(r, g);
        var close = Btn("closeReward_Btn", g, "Collect");
        // Collect first calls ResetRewards on the Ui_Manager, then hides thisPanel, which is read
        // after Fill(r, g) above.
        close.onClick.AddPersistentListener(ui, "ResetRewards"); close.onClick.AddPersistentListener(r.thisPanel, "SetActive", false);
    }

    // The register and link windows, closed until their buttons (shown by the profile answer) open them.
    static void BuildAccount(Ui_Manager ui, Transform canvas)
    {
        var reg = Ui("RegisterWindow", canvas).transform;
        var e = Field("Register_Email", reg); var pw = Field("Register_Password", reg); var un = Field("Register_Username", reg);
        // Register sends the email, password and username fields, in that order.
        Sender(Btn("Register_Btn", reg, "Register"), "AddUsernamePassword", e, pw, un);
        var link = Ui("LinkWindow", canvas).transform;
        Sender(Btn("Link_Btn", link, "Link"), "LinkToDevice", Field("Link_Email", link), Field("Link_Password", link));
        // The list positions are the indices that the openers send with EnableWindow: 0 is
        // register, 1 is link and 6 is the searching view, while 2 to 5 are empty.
        ui.Windows = new List<GameObject> { reg.gameObject, link.gameObject, null, null, null, null, ui.battle_Gui.searchingUI_Tr.gameObject };
        // The null-conditional skips the empty entries.
        ui.Windows.ForEach(w => w?.SetActive(false));
        var calls = FirstKnown<PlayfabCalls>();
        calls.RegisterButton = Opener("OpenRegister_Btn", canvas, "Register", 0);
        // Both opener buttons are handed to the PlayfabCalls found on the PlayfabManager root.
        calls.LinkAccountButton = Opener("OpenLink_Btn", canvas, "Link account", 1);
    }

    static GameObject Opener(string name, Transform canvas, string label, int window)
    {
        var s = Sender(Btn(name, canvas, label), "EnableWindow");
        // The window index is appended to the sender's integers, so the register opener sends 0
        // and the link opener 1.
        s.DefaultValues.values.Integers.Add(window);
        return s.gameObject;
    }

    static void BuildDeckManager(Deck_Manager dm)
    {
        // Blank sprites named after the four pack kinds, and one per card id in catalog order.
        dm.PacksSprites = new[] { "Pack-4", "Pack-5", "Pack-6", "Pack-Daily" }.Select(n => Blank<Sprite>(n)).ToArray();
        dm.CardsSprites = Prefabs.CardIds().Select(id => new CardSprites { cardID = id, cardSprite = Blank<Sprite>(id) }).ToArray();
        Fill(dm);
    }

    // In the arena scene beside the Timer its Update reads (loaded additively at start).
    static void Tutorial()
    {
        var tm = Root("TutorialManager", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(TutorialManager)).GetComponent<TutorialManager>();
        var t = tm.transform;
        // Nine hidden step windows, each with a caption; the nickname window added next becomes
        // entry 9 of TutorialUISObjects.
        for (int i = 0; i < 9; i++) { var s = Ui("TutorialStep" + i, t); Txt("Text", s.transform, "Tutorial step " + i); s.SetActive(false); tm.TutorialUISObjects.Add(s); }
        var nick = Ui("NicknameWindow", t);
        var f = Field("Nickname_Input", nick.transform); tm.ErrorNicknameText = Txt("ErrorNicknameText", nick.transform);
        // OK sends CallUpdateDisplayName with the nickname input field.
        Sender(Btn("Nickname_Btn", nick.transform, "OK"), "CallUpdateDisplayName", f);
        nick.SetActive(false); tm.TutorialUISObjects.Add(nick);
        tm.EndTutorialWindow = Ui("EndTutorialWindow", t); tm.EndTutorialWindow.SetActive(false);
        Sender(Btn("EndTutorial_Btn", tm.EndTutorialWindow.transform, "Continue"), "LeaveTheRoom");
        Fill(tm);
    }

    static void BuildInGame(Ui_Manager ui, Transform canvas)
    {
        var d = ui.inGameDeck_Gui;
        var g = Ui("inGameDeck_Gui", canvas).transform;
        // The selected-card view starts hidden.
        d.selectedCardGO = Ui("selectedCardGO", g); d.selectedCardGO.SetActive(false);
        BuildSlots(d, g);
        Fill(d, g);
        Group(canvas, ui.inGame_Gui, "inGame_Gui");
        ui.gotShieldColor = Color.yellow; ui.noGotShieldColor = Color.gray;
        // Restart calls RestartApplication on a new DevCalls root.
        Btn("Restart_Btn", canvas, "Restart").onClick.AddPersistentListener(Root("DevCalls", typeof(DevCalls)).GetComponent<DevCalls>(), "RestartApplication");
        var go = Ui("gameOver_Gui", canvas).transform;
        ui.gameOver_Gui.continue_Btn = Btn("continue_Btn", go, "Continue");
        // Continue sends LeaveTheRoom; Parts.Menu later adds InteractableOnRoomOnly to this
        // button.
        Sender(ui.gameOver_Gui.continue_Btn, "LeaveTheRoom");
        Fill(ui.gameOver_Gui, go);
    }
}
