/*
 * Drives the lobby and match user interface of a card battle game from one scene component. It
 * wires every menu button to its handler once at start, and rebuilds the card collection and
 * selected deck whenever the network reports a lobby join or a room leave. It also fills and shows
 * the panels for arenas, card details, the leaderboard, settings, chests and rewards. Player data
 * is read from PlayerInfos.Instance, card layout is handed to deck_Manager, and purchases go
 * either to the in-app manager or to queued server calls through PlayfabManager. Two restartable
 * coroutines hold state over time: CountdownChest updates chest timers and open-now prices every
 * half second, and Loading_CR shows the loading panel for a set delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using My_General;
using My_Playfab;
using System.Globalization;

public class Ui_Manager : MonoBehaviour
{

    [HideInInspector]
    public bool OpeningChest;

    /// <summary>
    /// Set in Awake with no check for an existing value, so if two of these components wake, other
    /// code reaches the one that woke last.
    /// </summary>
    public static Ui_Manager Instance;

    [Header("References")]
    public MainScroll_Manager mainScroll_Manager;
    public Deck_Manager deck_Manager;
    public Audio_Manager audio_Manager;

    public InAppManager inAppManager;
    public PackagesManager packagesManager;

    [Header("Canvases")]
    public Canvas mainCanvas;
    public Canvas inGameCanvas;
    public GraphicRaycaster mainGR;
    public GraphicRaycaster inGameGR;

    [Header("Canvas - Main Guis")]
    public Deck_Gui deck_Gui;
    public Battle_Gui battle_Gui;
    public InApp_Gui inApp_Gui;
    public TopMenu_Gui topMenu_Gui;
    public SelectMenu_Gui selectMenu_Gui;
    public Arenas_Gui arenas_Gui;
    public CardInfo_Gui cardInfo_Gui;
    public Leaderboard_Gui leaderboard_Gui;
    public Settings_Gui settings_Gui;
    public UnlockChest_Gui unlockChest_Gui;
    public RewardChest_Gui rewardChest_Gui;
    public Loading_Gui loading_Gui;

    [Header("Canvas Gameplay - Main Guis")]
    public InGameDeck_Gui inGameDeck_Gui;
    public InGame_Gui inGame_Gui;
    public GameOver_Gui gameOver_Gui;

    [Header("Values")]
    public CanvasScaler canvasScaler;

    public Color gotShieldColor;
    public Color noGotShieldColor;

    // By the id that "EnableWindow" and "DisableWindow" carry: 0 register, 1 link, 6 search.
    public List<GameObject> Windows = new List<GameObject>();
    
    class Test
    {
        public string name;
        public string trophies;
    }
    /// <summary>
    /// Read by Android_BackButton to choose between ignoring the back key, quitting the app, or
    /// only playing the back sound. It starts at CanQuit, and Awake sets CanQuit again.
    /// </summary>
    WhichGuiIsOpen whichGuiIsOpen = WhichGuiIsOpen.CanQuit;

    void Awake()
    {

        Instance = this;
        // Raises DOTween's preallocated pool to 2000 tweeners and 2000 sequences, so the pool does
        // not have to grow during play when many card and panel tweens run at once.
        DOTween.SetTweensCapacity(2000, 2000);

        SetWhichGuiIsOpen(WhichGuiIsOpen.CanQuit);

        // Runs in Awake so the gem pack entries are bound to their button transforms before Start
        // wires up the shop buttons.
        InitInAppProducts();
    }
    void Start()
    {

        // Start shows the loading panel first, then registers every listener, and then leaves only
        // the main canvas visible and clickable.
        Loading();


        CanvasInit();

        SetMainCanvas(true);

        SetInGameCanvas(false);
    }

    void OnEnable()
    {
        // Both network events lead to Reload, so the card collection and selected deck are rebuilt
        // each time the player is back in the lobby.
        My_Network.NetworkManager.OnLobbyJoined += LobbyJoined;
        My_Network.NetworkManager.OnRoomLeft += RoomLeft;
        MainCallManager.OnCallMethod += Call;

    }
    private void OnDisable()
    {
        // Handlers are removed here and again in OnDestroy. Removing a delegate that is not
        // subscribed is a no-op in C#, so the second removal does no harm.
        My_Network.NetworkManager.OnLobbyJoined -= LobbyJoined;
        My_Network.NetworkManager.OnRoomLeft -= RoomLeft;
        MainCallManager.OnCallMethod -= Call;
    }
    void OnDestroy()
    {
        My_Network.NetworkManager.OnLobbyJoined -= LobbyJoined;
        My_Network.NetworkManager.OnRoomLeft -= RoomLeft;
        MainCallManager.OnCallMethod -= Call;
    }

    void LobbyJoined()
    {
        Reload();
    }

    void RoomLeft()
    {
        Reload();
    }



    /// <summary>
    /// Rebuilds the whole card collection from PlayerInfos, then loads the selected deck, sorts it,
    /// places the cards without animation (false, 0) and sets their scale. Does nothing if
    /// PlayerInfos.Instance does not exist yet.
    /// </summary>
    public void Reload()
    {
        if (PlayerInfos.Instance)
        {
            RefreshCards();

            // RefreshCards sets card states against deck 0, so loading the selected deck here is
            // what brings the layout to the deck the player has chosen.
            deck_Manager.LoadDeck(false, PlayerInfos.Instance.MyDeck.SelectedDeck);
            deck_Manager.OrderByCards();
            deck_Manager.SetAllCardsPosition(false, 0);
            deck_Manager.SetAllCardsScale();

        }

    }

    /// <summary>
    /// Throws away every card object and rebuilds Cards_Values from the full catalog, one entry per
    /// catalog card. Each entry is marked as in use, owned but unused, or locked. The list stays in
    /// catalog order; sorting happens later in Reload.
    /// </summary>
    void RefreshCards()
    {
        if (PlayerInfos.Instance)
        {
            // Destroy also removes children, so the shared use and info buttons are first moved to
            // the scene root. If they were parented under a card object, they would otherwise be
            // destroyed along with it.
            deck_Gui.use_Btn.transform.SetParent(null);
            deck_Gui.info_Btn.transform.SetParent(null);


            // This stays 0, so the in-use check below always looks at AllDecks[0]. AllDecks
            // therefore needs at least one entry, or the indexer throws.
            int defaultDeckCardsMaxCount = 0;
            for (int i = 0; i < deck_Manager.Cards_Values.Count; i++)
            {
                if (deck_Manager.Cards_Values[i].card_GO)
                {
                    Destroy(deck_Manager.Cards_Values[i].card_GO);
                }
            }

            // The list is new, so FindIndex below only finds a match if the catalog lists the same
            // itemId twice.
            deck_Manager.Cards_Values = new List<Card_Values>();

            for (int i = 0; i < PlayerInfos.Instance.AllCards.AllCards.Count; i++)
            {

                Card_Values cardValue = new Card_Values();
                cardValue.cardID = PlayerInfos.Instance.AllCards.AllCards[i].itemId;
                cardValue.cardName = PlayerInfos.Instance.AllCards.AllCards[i].TheName;

                // Locked means not owned. An owned card counts as in use only if deck 0 contains
                // it; for example, an owned card that is missing from deck 0 becomes
                // isNotBeingUsed.
                if (PlayerInfos.Instance.MyCards.HasCard(PlayerInfos.Instance.AllCards.AllCards[i].itemId))
                {
                    if (PlayerInfos.Instance.MyDeck.AllDecks[defaultDeckCardsMaxCount].IsCardInDeck(PlayerInfos.Instance.AllCards.AllCards[i].itemId))
                    {
                        cardValue.state = State.isBeingUsed;
                    }
                    else
                    {
                        cardValue.state = State.isNotBeingUsed;
                    }
                }
                else
                {
                    cardValue.state = State.isLocked;
                }


                int indexOfCardValue = deck_Manager.Cards_Values.FindIndex(card => card.cardID == PlayerInfos.Instance.AllCards.AllCards[i].itemId);
                // On a duplicate catalog id the first entry is kept and only its state is
                // overwritten by the later one, so each id yields exactly one entry.
                if (indexOfCardValue == -1)
                {
                    deck_Manager.Cards_Values.Add(cardValue);
                }
                else
                {
                    deck_Manager.Cards_Values[indexOfCardValue].state = cardValue.state;
                }
            }
            RefreshAverageElixirCost();
        }
        // Builds or reuses card objects for the entries, then resets the sort caption, the deck
        // panel's default objects and its info and use buttons.
        DeckCardsInit();

        SetOrderByButtonTitle();

        deck_Gui.CloseDefaultGOs();
        deck_Gui.Init_Info_Use_Buttons();
    }

    /// <summary>
    /// Listens to every MainCallManager call but reacts only to EnableWindow and DisableWindow. The
    /// first integer of the call picks an entry of Windows, which is shown for EnableWindow and
    /// hidden for DisableWindow.
    /// </summary>
    void Call(CallValues values)
    {
        if (values.ID == "EnableWindow" || values.ID == "DisableWindow")
        {
            int id = values.values.Integers[0];
            // An index past the end of Windows, or an empty slot, is ignored instead of throwing.
            if (id < Windows.Count && Windows[id] != null)
                Windows[id].SetActive(values.ID == "EnableWindow");
        }
    }

    /// <summary>
    /// Disabling the Canvas stops drawing and disabling the GraphicRaycaster stops clicks from
    /// reaching its buttons. Both are set together, so a hidden canvas never takes input.
    /// </summary>
    public void SetMainCanvas(bool state)
    {
        mainCanvas.enabled = state;
        mainGR.enabled = state;
    }
    public void SetInGameCanvas(bool state)
    {
        inGameCanvas.enabled = state;
        inGameGR.enabled = state;
    }

    /// <summary>
    /// Registers every button and toggle listener. AddListener adds a new handler on each call, so
    /// calling this a second time would make each click run its handler twice; Start calls it once.
    /// </summary>
    public void CanvasInit()
    {

        // Switches the sort mode, re-sorts, moves the cards with a 0.2 second animation, snaps the
        // scroll to the in-use cards, and only then updates the caption, because the caption reads
        // the new mode.
        deck_Gui.orderBy_Btn.onClick.AddListener(() => {
            deck_Manager.OrderByCardsChange();

            deck_Manager.OrderByCards();
            deck_Manager.SetAllCardsPosition(true, 0.2f);
            deck_Manager.SnapDeckScrollOnUse();
            SetOrderByButtonTitle();

            audio_Manager.MenuClick();
        });
        deck_Gui.info_Btn.onClick.AddListener(() => {
            deck_Manager.InfoCard();
            audio_Manager.MenuClick();
        });
        deck_Gui.use_Btn.onClick.AddListener(() => {
            deck_Manager.UseCard();
            audio_Manager.MenuClick();
        });
        // Each deck button loads its fixed deck index (0, 1 or 2) and places the cards at once,
        // with no animation.
        deck_Gui.deck0_Btn.onClick.AddListener(() => {
            deck_Manager.LoadDeck(true, 0);
            deck_Manager.SetAllCardsPosition(false, 0.0f);
            deck_Manager.SnapDeckScrollOnUse();
            audio_Manager.MenuClick();
        });
        deck_Gui.deck1_Btn.onClick.AddListener(() => {
            deck_Manager.LoadDeck(true, 1);
            deck_Manager.SetAllCardsPosition(false, 0.0f);
            deck_Manager.SnapDeckScrollOnUse();
            audio_Manager.MenuClick();
        });
        deck_Gui.deck2_Btn.onClick.AddListener(() => {
            deck_Manager.LoadDeck(true, 2);
            deck_Manager.SetAllCardsPosition(false, 0.0f);
            deck_Manager.SnapDeckScrollOnUse();
            audio_Manager.MenuClick();
        });

        battle_Gui.leaderboard_Btn.onClick.AddListener(() => {
            OpenLeaderboard();
            audio_Manager.MenuClick();
        });
        battle_Gui.settings_Btn.onClick.AddListener(() => {
            OpenSettings();
            audio_Manager.MenuClick();
        });
        battle_Gui.arenas_Btn.onClick.AddListener(() => {
            OpenArenasPanel();
            audio_Manager.MenuClick();
        });



        // Page 2 of the main scroll is the shop page, the same one shopMenu_Btn opens. The deck
        // page is 0 and the battle page is 1.
        topMenu_Gui.gold_Btn.onClick.AddListener(() => {
            mainScroll_Manager.SnapChildContent(2);
            audio_Manager.MenuClick();
        });
        topMenu_Gui.gems_Btn.onClick.AddListener(() => {
            mainScroll_Manager.SnapChildContent(2);
            audio_Manager.MenuClick();
        });

        selectMenu_Gui.deckMenu_Btn.onClick.AddListener(() => {

            mainScroll_Manager.SnapChildContent(0);
            audio_Manager.MenuClick();
        });
        selectMenu_Gui.battleMenu_Btn.onClick.AddListener(() => {
            mainScroll_Manager.SnapChildContent(1);
            audio_Manager.MenuClick();
        });
        selectMenu_Gui.shopMenu_Btn.onClick.AddListener(() => {
            mainScroll_Manager.SnapChildContent(2);
            audio_Manager.MenuClick();
        });

        arenas_Gui.close_Btn.onClick.AddListener(() => {
            CloseArenasPanel();
            audio_Manager.MenuBack();
        });

        cardInfo_Gui.background_Btn.onClick.AddListener(() => {
            CloseCardInfoPanel();
            audio_Manager.MenuBack();
        });

        cardInfo_Gui.close_Btn.onClick.AddListener(() => {
            CloseCardInfoPanel();
            audio_Manager.MenuBack();
        });
        
        cardInfo_Gui.upgrade_Btn.onClick.AddListener(() => {
            LevelUpTroop();
            audio_Manager.MenuClick();
        });
        
        // The leaderboard rows are built once, here at start, before the default items are closed.
        InitLeaderBoard();
        leaderboard_Gui.CloseDefault_Items();

        leaderboard_Gui.background_Btn.onClick.AddListener(() => {
            CloseLeaderboard();
            audio_Manager.MenuBack();
        });

        leaderboard_Gui.close_Btn.onClick.AddListener(() => {
            CloseLeaderboard();
            audio_Manager.MenuBack();
        });

        // Toggle listeners also fire when isOn is set from code. Restoring saved settings through
        // isOn would therefore run these handlers and also play the click sound.
        settings_Gui.music_Toggle.onValueChanged.AddListener((bool status) => {
            HandleMusic(status);
            audio_Manager.MenuClick();
        });
        settings_Gui.sound_Toggle.onValueChanged.AddListener((bool status) => {
            HandleSound(status);
            audio_Manager.MenuClick();
        });

        // Opens a fixed privacy page in the system browser; the terms button below does the same
        // for its own page.
        settings_Gui.privacy_Btn.onClick.AddListener(() => {
			Application.OpenURL("http://gamestudio.example/privacy.html");

			audio_Manager.MenuClick();
        });
        settings_Gui.terms_Btn.onClick.AddListener(() => {
			Application.OpenURL("http://gamestudio.example/terms.html");
            
            audio_Manager.MenuClick();
        });
        // This button only plays the click sound; no rate action is attached to it.
        settings_Gui.rate_Btn.onClick.AddListener(() => {
            
            audio_Manager.MenuClick();
        });

        settings_Gui.restorePurchases_Btn.onClick.AddListener(() => {


            // RestorePurchases only acts when the store setting is iOS.
            RestorePurchases();
            audio_Manager.MenuClick();
        });

        settings_Gui.background_Btn.onClick.AddListener(() => {
            CloseSettings();
            audio_Manager.MenuBack();
        });
        settings_Gui.back_Btn.onClick.AddListener(() => {
            CloseSettings();
            audio_Manager.MenuBack();
        });

        unlockChest_Gui.back_Btn.onClick.AddListener(() => {
            CloseUnlockChest();
            audio_Manager.MenuBack();
        });

        // Hero and gold packs are paid for with gems inside this class, while the gem pack buttons
        // further down go straight to inAppManager.
        inApp_Gui.heroPack_200.onClick.AddListener(() => {
            PurchaseHeropack_200();
            audio_Manager.MenuClick();
        });
        inApp_Gui.heroPack_700.onClick.AddListener(() => {
            PurchaseHeropack_700();
            audio_Manager.MenuClick();
        });
        inApp_Gui.heroPack_1500.onClick.AddListener(() => {
            PurchaseHeropack_1500();
            audio_Manager.MenuClick();
        });
        inApp_Gui.goldPack_1000.onClick.AddListener(() => {
            PurchaseGoldPack_1000();
            audio_Manager.MenuClick();
        });
        inApp_Gui.goldPack_10000.onClick.AddListener(() => {
            PurchaseGoldPack_10000();
            audio_Manager.MenuClick();
        });
        inApp_Gui.goldPack_100000.onClick.AddListener(() => {
            PurchaseGoldPack_100000();
            audio_Manager.MenuClick();
        });

        inApp_Gui.gemPack_100.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_100();
            audio_Manager.MenuClick();
        });
        inApp_Gui.gemPack_600.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_600();
            audio_Manager.MenuClick();

        });
        inApp_Gui.gemPack_1500.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_1500();
            audio_Manager.MenuClick();

        });
        inApp_Gui.gemPack_3200.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_3200();
            audio_Manager.MenuClick();

        });
        inApp_Gui.gemPack_8400.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_8400();
            audio_Manager.MenuClick();

        });
        inApp_Gui.gemPack_18000.onClick.AddListener(() =>
        {
            inAppManager.PurchaseGempack_18000();
            audio_Manager.MenuClick();
        });
    }

    /// <summary>
    /// Asks PlayerInfos to level up the card selected in the deck view. With no card selected it
    /// does nothing.
    /// </summary>
    void LevelUpTroop()
    {
        if (deck_Manager.selectedCard != null)
        {
            PlayerInfos.Instance.LevelUpTroop(deck_Manager.selectedCard.cardID);
        }
    }

    /// <summary>
    /// Creates or reuses a GameObject for each Cards_Values entry whose id exists in the catalog,
    /// sizes it to the template's default cell and hands it to deck_Manager's lists. Entries whose
    /// id is not in the catalog get no object and go into no list. The three SetCards...Parent
    /// calls then move each list under its panel, so they must come after the loop.
    /// </summary>
    void DeckCardsInit()
    {
        deck_Manager.ClearLists();

        Vector2 defaultCell_Size = deck_Gui.ReturnDefaultCardSize();
        for (int i = 0; i < deck_Manager.Cards_Values.Count; i++)
        {
            if (PlayerInfos.Instance.AllCards.HasCard(deck_Manager.Cards_Values[i].cardID))
            {
                if (deck_Manager.Cards_Values[i].card_GO == null)
                {
                    

                    // New cards are cloned from the template and activated. An entry that already
                    // has an object keeps it and is only re-initialised.
                    GameObject newDefaultGO = Instantiate(deck_Gui.defaultCard_Rect.gameObject);
                    newDefaultGO.name = "Card - " + PlayerInfos.Instance.AllCards.RetCard(deck_Manager.Cards_Values[i].cardID).TheName;

                    newDefaultGO.SetActive(true);
                    deck_Manager.Cards_Values[i].InitValues(newDefaultGO, defaultCell_Size.x, defaultCell_Size.y);
                }
                else
                {
                    deck_Manager.Cards_Values[i].InitValues(deck_Manager.Cards_Values[i].card_GO, defaultCell_Size.x, defaultCell_Size.y);
                }
                deck_Manager.SetLists(deck_Manager.Cards_Values[i]);
            }
        }

        deck_Manager.SetCardsBeingUsedParent(deck_Gui.beingUsed_Rect);
        deck_Manager.SetCardsNotBeingUsedParent(deck_Gui.notBeingUsedCards_Rect);
        deck_Manager.SetCardsLockedParent(deck_Gui.locked_Rect);
    }

    /// <summary>
    /// Sort modes other than the three shown leave the caption as it was.
    /// </summary>
    void SetOrderByButtonTitle()
    {
        if (deck_Manager.orderBy == OrderBy.RarityAscending)
        {
            deck_Gui.orderBy_Txt.text = "By Rarity";
        }
        else if (deck_Manager.orderBy == OrderBy.RarityDescending)
        {
            deck_Gui.orderBy_Txt.text = "By Rarity Descending";
        }
        else if (deck_Manager.orderBy == OrderBy.EnergyCost)
        {
            deck_Gui.orderBy_Txt.text = "By Energy";
        }
    }
    /// <summary>
    /// Resets all three deck buttons to the plain sprite, then gives the glow sprite to the one at
    /// targetIndex. Any index other than 0, 1 or 2 leaves all three plain.
    /// </summary>
    public void SetChangeDeckButtons(int targetIndex)
    {
        deck_Gui.deck0_Btn.image.sprite = deck_Gui.deck_SR;
        deck_Gui.deck1_Btn.image.sprite = deck_Gui.deck_SR;
        deck_Gui.deck2_Btn.image.sprite = deck_Gui.deck_SR;
        if (targetIndex == 0)
        {
            deck_Gui.deck0_Btn.image.sprite = deck_Gui.deck_glow_SR;
        }
        else if (targetIndex == 1)
        {
            deck_Gui.deck1_Btn.image.sprite = deck_Gui.deck_glow_SR;
        }
        else if (targetIndex == 2)
        {
            deck_Gui.deck2_Btn.image.sprite = deck_Gui.deck_glow_SR;
        }
    }
    public void SetChangeDeckButtonsState(bool state)
    {
        deck_Gui.deck0_Btn.interactable = state;
        deck_Gui.deck1_Btn.interactable = state;
        deck_Gui.deck2_Btn.interactable = state;
    }

    /// <summary>
    /// Sums the Cost value of every card in the selected deck and shows the mean.
    /// </summary>
    public void RefreshAverageElixirCost()
    {
        // If SelectedDeck points past the end of the deck list, the old text is left unchanged.
        if (PlayerInfos.Instance.MyDeck.AllDecks.Count <= PlayerInfos.Instance.MyDeck.SelectedDeck)
        {
            return;
        }
        float averageWertValue = 0;
        for (int i = 0; i < PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Count; i++)
        {
            averageWertValue += PlayerInfos.Instance.AllCards.RetCard(PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards[i].itemId).DataValueNum("Cost", 0);
        }
        // This is the mean Cost of the selected deck, rounded to one decimal place. For example,
        // costs 3, 4, 4 and 5 give 4. An empty deck gives 0.
        averageWertValue = (float)Math.Round(averageWertValue / Mathf.Max(1, PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Count), 1);
        deck_Gui.averageElixirCost_Txt.text = "Average Energy Cost: " + averageWertValue.ToString();

    }

    /// <summary>
    /// Updating the trophy text also re-picks which island is shown, since the island depends on
    /// the trophy count.
    /// </summary>
    public void SetTrophiesText(string tempValue)
    {
        battle_Gui.trophies_Txt.text = tempValue;
        RefreshIsland();
    }
    public void SetNicknameText(string newValue)
    {
        battle_Gui.nickname_Txt.text = newValue;
    }

    /// <summary>
    /// Hides every island, then walks the comma-separated ArenaTrophies thresholds from last to
    /// first and shows the island at the index of the first threshold the player's trophies reach.
    /// For example, with thresholds 0,400,800,1500 and 900 trophies, 1500 fails and 800 passes, so
    /// island 2 is shown. Entries that are not whole numbers are skipped, and if no threshold is
    /// met, no island is shown.
    /// </summary>
    public void RefreshIsland()
    {

        if (PlayerInfos.Instance)
        {
            int tempPlayerTrophies = PlayerInfos.Instance.MyStats.TrophyPoints;

            //DeactivateAllArenas
            for (int i = 0; i < battle_Gui.Islands.Count; i++)
            {
                GeneralCalls.DeactivateItem(GeneralCalls.RetListsValues(battle_Gui.Islands, i));
            }

            
            string[] arenaTrophies = PlayerInfos.Instance.MyGeneralStats.RetValue("ArenaTrophies").Split(',');

            
            for (int i = (arenaTrophies.Length - 1); i >= 0; i--)
            {
                int trophiesNeeded = 0;
                if (int.TryParse(arenaTrophies[i], out trophiesNeeded))
                {
                    if (tempPlayerTrophies >= trophiesNeeded)
                    {
                        GeneralCalls.ActivateItem(GeneralCalls.RetListsValues(battle_Gui.Islands, i));
                        break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Moves the arenas button into whichever battle view is active, at the same local position. It
    /// can only be pressed from the battle view, not while searching.
    /// </summary>
    public void SetArenaParentBattleUI()
    {
        battle_Gui.arenas_Btn.transform.SetParent(battle_Gui.battleUI_Tr);
        battle_Gui.arenas_Btn.transform.localPosition = new Vector3(0, 120, 0);
        battle_Gui.arenas_Btn.interactable = true;
    }
    public void SetArenaParentSearchingUI()
    {
        battle_Gui.arenas_Btn.transform.SetParent(battle_Gui.searchingUI_Tr);
        battle_Gui.arenas_Btn.transform.localPosition = new Vector3(0, 120, 0);
        battle_Gui.arenas_Btn.interactable = false;
    }
    


    /// <summary>
    /// Loops every half second until it is stopped. For a crate with a start time, it shows the
    /// time left and the gem price to open it now. A crate that has not started is first given a
    /// free chest slot if it has none, and then shows the gem price for its full time.
    /// </summary>
    IEnumerator CountdownChest()
    {
        while (true)
        {
            OpeningChest = false;

            for (int i = 0; i < PlayerInfos.Instance.MyStats.MyCrates.Count; i++)
            {
                if (PlayerInfos.Instance.MyStats.MyCrates[i].TimeStartedUnlock != string.Empty)
                {
                    DateTime startedUnlock;
                    // A start time that does not parse leaves that crate untouched for this pass.
                    if (DateTime.TryParse(PlayerInfos.Instance.MyStats.MyCrates[i].TimeStartedUnlock, out startedUnlock))
                    {

                        TimeSpan ts = PlayerInfos.Instance.GetTimeRemaining(startedUnlock, PlayerInfos.Instance.MyStats.MyCrates[i].hoursNeedToUnlock);

                        // Non-negative hours, minutes and seconds are taken as time still left;
                        // any negative component sends the crate to the else branch.
                        if (ts.Hours >= 0 && ts.Minutes >= 0 && ts.Seconds >= 0)
                        {

                            OpeningChest = true;

                            // The price is one gem per started ten minutes: 25 minutes left gives
                            // 2.5, rounded up to 3 gems, while exactly 10 minutes gives 1.
                            double temp = ts.TotalMinutes / 10;

                            int ceilTemp = Mathf.CeilToInt((float)temp);

                            battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().GemsToOpen = ceilTemp;
                            battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].priceOpenNow_Txt.text = ceilTemp.ToString();
                            // Abs keeps minus signs out of the hh:mm:ss text, for example
                            // 01:05:09.
                            battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].timeCountDown_Txt.text = Mathf.Abs(ts.Hours).ToString("00") + ":" + Mathf.Abs(ts.Minutes).ToString("00") + ":" + Mathf.Abs(ts.Seconds).ToString("00");
                            
                            // The slot is told to refresh only when its crate is not already in
                            // the countdown state, so a running countdown is not refreshed every
                            // half second.
                            if (battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().Type !=
                                PublicEnums.ChestType.OnCountdown)
                            {
                                if (Application.isEditor)
                                {
                                    Debug.LogWarning(PlayerInfos.Instance.MyStats.MyCrates[i].placeId + " " +
                                        battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().Type.ToString() + " " + ts.ToString());
                                }
                                battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().SendMessage("RefreshChest", SendMessageOptions.DontRequireReceiver);
                            }

                        }
                        else
                        {

                            // Once time is up and the slot does not yet show ReadyToOpen, every
                            // crate that has a slot is told to refresh, not only this one.
                            if (battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().Type !=
                                PublicEnums.ChestType.ReadyToOpen)
                            {
                                if (Application.isEditor)
                                {
                                    Debug.LogWarning(PlayerInfos.Instance.MyStats.MyCrates[i].placeId + " " +
                                        battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().Type.ToString() + " " + ts.ToString());
                                }
                                for (int j = 0; j < PlayerInfos.Instance.MyStats.MyCrates.Count; j++)
                                {
                                    if (PlayerInfos.Instance.MyStats.MyCrates[j].placeId != -1)
                                        battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[j].placeId].slot_Img.gameObject.GetComponent<CrateScript>().SendMessage("RefreshChest", SendMessageOptions.DontRequireReceiver);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A crate with placeId -1 takes the lowest slot index, below the ChestsLimit
                    // value, that no crate holds yet. The slot is set locally, and a server call
                    // is queued with the crate instance id, the key ChestPlaceId and the slot
                    // number.
                    if (PlayerInfos.Instance.MyStats.MyCrates[i].placeId == -1)
                    {
                        
                        for (int j = 0; j < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); j++)
                        {
                            if (PlayerInfos.Instance.MyStats.MyCrates[i].placeId == -1)
                            {

                                int crateAtPlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == j);
                                if (crateAtPlace == -1)
                                {

                                    PlayerInfos.Instance.MyStats.MyCrates[i].placeId = j;
                                    MessageValues playfabValues = new MessageValues();
                                    playfabValues.Strings.Add(PlayerInfos.Instance.MyStats.MyCrates[i].CratesInstanceId);
                                    playfabValues.Strings.Add("ChestPlaceId");
                                    playfabValues.Strings.Add(j.ToString());
                                    PlayfabManager.Instance.AddCall(
                                        "UpdateUserInventoryItem",
                                        PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                                        playfabValues
                                    );
                                    break;
                                }
                            }
                        }
                    }
                    // If every slot is taken, the crate stays unplaced and is skipped. It is tried
                    // again on the next pass.
                    if (PlayerInfos.Instance.MyStats.MyCrates[i].placeId == -1)
                    {
                        continue;
                    }
                    // Six gems per hour is the same rate of one gem per ten minutes used for a
                    // running timer: a 3 hour crate costs 18 gems, and a 0.5 hour crate costs 3.
                    double tempTotalMinutes = PlayerInfos.Instance.MyStats.MyCrates[i].hoursNeedToUnlock * 6;
                    int gemsCost = Mathf.CeilToInt((float)tempTotalMinutes);

                    battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().GemsToOpen = gemsCost;

                    battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].slot_Img.gameObject.GetComponent<CrateScript>().GemsToOpen = gemsCost;
                    battle_Gui.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[i].placeId].priceOpenNow_Txt.text = gemsCost.ToString();
                }

            }
            yield return new WaitForSeconds(0.5f);
        }
    }


    /// <summary>
    /// Stopping by name before starting keeps only one CountdownChest running. StopCoroutine with a
    /// string only stops coroutines that were started with the string overload, which is why both
    /// calls use the name.
    /// </summary>
    public void RefreshChests()
    {
        StopCoroutine("CountdownChest");
        StartCoroutine("CountdownChest");
    }




    public void SetLevelText(string tempValue)
    {
        topMenu_Gui.level_Txt.text = tempValue;
    }
    public void SetExpText(string tempValue)
    {
        topMenu_Gui.exp_Txt.text = tempValue;
    }
    public void SetCoinsText(string tempValue)
    {
        topMenu_Gui.coins_Txt.text = tempValue;
    }
    public void SetGemsText(string tempValue)
    {
        topMenu_Gui.gems_Txt.text = tempValue;
    }

    public void SetSelectMenuPosition(RectTransform tempRect, float yPos)
    {

        // Keeps the x and z of tempRect and takes only y from yPos.
        selectMenu_Gui.selectMenu_Rect.localPosition = new Vector3(tempRect.localPosition.x, yPos, tempRect.localPosition.z);
    }
    public void SetDeckMenuPosition(float yPos)
    {

        // Moves only the y of the menu icon; x and z stay as they are.
        selectMenu_Gui.deckMenu_Rect.localPosition = new Vector3(selectMenu_Gui.deckMenu_Rect.localPosition.x, yPos, selectMenu_Gui.deckMenu_Rect.localPosition.z);
    }
    public void SetBattleMenuPosition(float yPos)
    {

        selectMenu_Gui.battleMenu_Rect.localPosition = new Vector3(selectMenu_Gui.battleMenu_Rect.localPosition.x, yPos, selectMenu_Gui.battleMenu_Rect.localPosition.z);
    }
    public void SetShopMenuPosition(float yPos)
    {

        selectMenu_Gui.shopMenu_Rect.localPosition = new Vector3(selectMenu_Gui.shopMenu_Rect.localPosition.x, yPos, selectMenu_Gui.shopMenu_Rect.localPosition.z);
    }



    public void OpenArenasPanel()
    {
        arenas_Gui.thisPanel.SetActive(true);
    }
    
    public void CloseArenasPanel()
    {
        arenas_Gui.thisPanel.SetActive(false);
    }
    /// <summary>
    /// Shows the first four ArenaTrophies thresholds, each with a plus sign, such as +400. The
    /// setting needs at least four comma-separated entries, or the array index throws; entries
    /// after the fourth are not shown.
    /// </summary>
    public void RefreshTrophies()
    { string[] arenaTrophies = PlayerInfos.Instance.MyGeneralStats.RetValue("ArenaTrophies").Split(',');

        

        SetArena1TrophiesText("+" + arenaTrophies[0]);
        SetArena2TrophiesText("+" + arenaTrophies[1]);
        SetArena3TrophiesText("+" + arenaTrophies[2]);
        SetArena4TrophiesText("+" + arenaTrophies[3]);
    }
    public void SetArena1TrophiesText(string tempTrophies)
    {
        arenas_Gui.arena1Trophies_Txt.text = tempTrophies;
    }
    public void SetArena2TrophiesText(string tempTrophies)
    {
        arenas_Gui.arena2Trophies_Txt.text = tempTrophies;
    }
    public void SetArena3TrophiesText(string tempTrophies)
    {
        arenas_Gui.arena3Trophies_Txt.text = tempTrophies;
    }
    public void SetArena4TrophiesText(string tempTrophies)
    {
        arenas_Gui.arena4Trophies_Txt.text = tempTrophies;
    }



    /// <summary>
    /// Opens the card detail panel and fills it in two stages. Basic fields come from the
    /// Card_Values; stats are then computed from the owned card's catalog data, along with an
    /// upgrade preview and cost while the card can still level. The card's SetCardStats runs last.
    /// </summary>
    public void OpenCardInfoPanel(Card_Values tempSelectedCard)
    {
        cardInfo_Gui.thisPanel.SetActive(true);
        cardInfo_Gui.card_Img.sprite = tempSelectedCard.GetSprite();
        cardInfo_Gui.cardAmount_Img.fillAmount = tempSelectedCard.GetAmount();
        cardInfo_Gui.name_Txt.text = tempSelectedCard.GetName();
        cardInfo_Gui.rarity_Txt.text = tempSelectedCard.GetRarity();
        cardInfo_Gui.description_Txt.text = tempSelectedCard.GetDescription();
        cardInfo_Gui.level_Txt.text = tempSelectedCard.GetLevel();
        cardInfo_Gui.cardsAmount_Txt.text = tempSelectedCard.GetAmountText();
        if (tempSelectedCard != null && PlayerInfos.Instance)
        {
            CardInfo temp = PlayerInfos.Instance.MyCards.RetCard(tempSelectedCard.cardID);

            // Invariant culture makes a value like 12.5 parse the same way on devices whose locale
            // uses a decimal comma. Text that is not a number makes Parse throw and leaves the
            // panel partly filled.
            float tempDamage = float.Parse(temp.Card.DataValue("Damage"), CultureInfo.InvariantCulture);
            float tempHealth = float.Parse(temp.Card.DataValue("Health"), CultureInfo.InvariantCulture);

            // Stats grow by the modifier once for each level above 1: Damage 100 at level 3 with a
            // modifier of 1.1 gives 100 × 1.1² = 121.
            tempDamage = tempDamage * Mathf.Pow(
                PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f), (temp.Level - 1));

            tempHealth = tempHealth * Mathf.Pow(
                PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpHealthMod", 1.1f), (temp.Level - 1));

            tempHealth = Mathf.Round(tempHealth);
            tempDamage = Mathf.Round(tempDamage);

            // Damage per second divides the rounded damage by attack duration plus delay: 121 / (1
            // + 0.5) = 80.67, which rounds to 81.
            float tempDpS = tempDamage /
                (temp.Card.DataValueNum("Attack_Anim_Duration", 1) + temp.Card.DataValueNum("Delay", 0));
            tempDpS = Mathf.Round(tempDpS);


            cardInfo_Gui.damage_Txt.text = tempDamage.ToString();
            cardInfo_Gui.health_Txt.text = tempHealth.ToString();

            cardInfo_Gui.speed_Txt.text = temp.Card.DataValue("Speed");
            cardInfo_Gui.damagePerSecond_Txt.text = tempDpS.ToString();

            cardInfo_Gui.hitSpeed_Txt.text = temp.Card.DataValue("HitSpeed","1");
            // Replaces the description set from Card_Values above with the catalog text.
            cardInfo_Gui.description_Txt.text = temp.Card.Description;

            if (PlayerInfos.Instance && PlayerInfos.Instance.MyCards.HasCard(temp.ItemId))
            {

                // Cards at or below the max level show progress and the upgrade button; above it,
                // these parts are hidden.
                if (temp.Level <= PlayerInfos.Instance.GetMaxLevel())
                {
                    GeneralCalls.ActivateItem(tempSelectedCard.cardAmountBG_GO);

                    

                    // Rarity shifts the level passed to AmmountNeededFoLevelUp: rarity 1 subtracts
                    // 2, rarity 2 subtracts 5, rarity 3 subtracts 8, and any other rarity
                    // subtracts 0. For example, a rarity 2 card at level 7 asks for the amount of
                    // step 2.
                    int baseAmount = 0;

                    if (temp.Card.DataValueNum("Rarity", 0) == 1)
                    {
                        baseAmount = 2;
                    }
                    else if (temp.Card.DataValueNum("Rarity", 0) == 2)
                    {
                        baseAmount = 5;
                    }
                    else if (temp.Card.DataValueNum("Rarity", 0) == 3)
                    {
                        baseAmount = 8;
                    }

                    int calculatedAmountNeeded = temp.Level - baseAmount;
                    bool canLevelUp = temp.Ammount >= PlayerInfos.Instance.AmmountNeededFoLevelUp(calculatedAmountNeeded);
                    if (canLevelUp)
                    {

                        // The green preview shows the next level's gain, which is the current
                        // value times (modifier − 1): 121 × 0.1 = 12.1, shown as +12. Damage per
                        // second uses the damage modifier.
                        float newDamage = Mathf.Round(tempDamage * (PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f) - 1) );
                        float newHealth = Mathf.Round(tempHealth * (PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpHealthMod", 1.1f) - 1));
                        float newHitsPerSecond = Mathf.Round(tempDpS * (PlayerInfos.Instance.MyGeneralStats.RetValueNum("LevelUpDamageMod", 1.1f) - 1));

                        cardInfo_Gui.damage_Txt.text = cardInfo_Gui.damage_Txt.text + "<color=#00FF00> +" + newDamage + "</color>";
                        cardInfo_Gui.health_Txt.text = cardInfo_Gui.health_Txt.text + "<color=#00FF00> +" + newHealth + "</color>";
                        cardInfo_Gui.damagePerSecond_Txt.text = cardInfo_Gui.damagePerSecond_Txt.text + "<color=#00FF00> +" + newHitsPerSecond + "</color>";
                        
                    } 
                    // The upgrade button appears only when there are enough copies. The coin cost
                    // is shown either way, white when the player can afford it and red when not.
                    cardInfo_Gui.upgrade_Btn.gameObject.SetActive(canLevelUp);
                    cardInfo_Gui.upgrade_Txt.text = PlayerInfos.Instance.CoinsNeededFoLevelUp(temp.Level).ToString();
                    if (PlayerInfos.Instance.CoinsNeededFoLevelUp(temp.Level) <= PlayerInfos.Instance.MyStats.Coins)
                    {
                        cardInfo_Gui.upgrade_Txt.color = Color.white;
                    }
                    else
                    {
                        cardInfo_Gui.upgrade_Txt.color = Color.red;
                    }



                    GeneralCalls.ActivateItem(cardInfo_Gui.cardsAmount_Txt.transform.parent.gameObject);

                    // Arrow_img is looked up by name two levels above the amount text. If it is
                    // renamed, Find returns null and this line throws.
                    GeneralCalls.ActivateItem(cardInfo_Gui.cardsAmount_Txt.transform.parent.parent.Find("Arrow_img").gameObject);

                } 
                else
                {
                    GeneralCalls.DeactivateItem(tempSelectedCard.cardAmountBG_GO);

                    GeneralCalls.DeactivateItem(cardInfo_Gui.upgrade_Btn.gameObject);

                    GeneralCalls.DeactivateItem(cardInfo_Gui.cardsAmount_Txt.transform.parent.gameObject);

                    GeneralCalls.DeactivateItem(cardInfo_Gui.cardsAmount_Txt.transform.parent.parent.Find("Arrow_img").gameObject);
                } 
                
            }
        }
        tempSelectedCard.SetCardStats();
    }
    public void CloseCardInfoPanel()
    {
        cardInfo_Gui.thisPanel.SetActive(false);
    }

    public void OpenLeaderboard()
    {
        // Asks PlayerInfos to refresh the leaderboard data before showing the canvas. The rows
        // keep their old text until SetLeaderBoard writes new entries.
        PlayerInfos.Instance.RefreshLeaderboards();
        leaderboard_Gui.SetCanvas(true);

    }
    public void CloseLeaderboard()
    {
        leaderboard_Gui.SetCanvas(false);
    }
    /// <summary>
    /// Clones the rank1 template into 50 rows in a single column, spaced by the gap between the
    /// rank1 and rank2 templates, and sizes the scroll content to fit them.
    /// </summary>
    public void InitLeaderBoard()
    {
        int tempEntries = 50;
        leaderboard_Gui.RanksValues = new RankValues[tempEntries];

        Vector2 panelSize = leaderboard_Gui.rank1.rect.size;
        float distanceBetweenRows = Mathf.Abs(leaderboard_Gui.rank1.localPosition.y - leaderboard_Gui.rank2.localPosition.y);
        float spawnStartXPos = leaderboard_Gui.rank1.localPosition.x;
        float spawnStartYPos = leaderboard_Gui.rank1.localPosition.y;

        Vector2 contentSize = leaderboard_Gui.ranksContent.rect.size;

        // Content height is the first row's distance from the top, plus half a row, plus a 10 unit
        // margin, plus one gap for each remaining row. With rank1 at y -60, rows 80 high and a 90
        // gap: 60 + 40 + 10 + 49 × 90 = 4520.
        float cotentHeight = Mathf.Abs(spawnStartYPos) + leaderboard_Gui.rank1.rect.size.y / 2 + 10f;

        const int rankColumns = 1;

        // With one column, 50 % 1 is 0, so the range drops to 49, the number of gaps between 50
        // rows.
        int rankColumnRange = tempEntries / rankColumns;
        if (tempEntries % rankColumns == 0)
        {
            rankColumnRange -= 1;
        }
        for (int i = 0; i < rankColumnRange; i++)
        {
            cotentHeight = cotentHeight + distanceBetweenRows;
        }

        leaderboard_Gui.ranksContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize.x);
        leaderboard_Gui.ranksContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cotentHeight);

        int columnCounter = 0;
        float spawnXPos = 0;
        float spawnYPos = spawnStartYPos;

        for (int i = 0; i < tempEntries; i++)
        {
            if (i % rankColumns == 0)
            {
                spawnXPos = spawnStartXPos;
            }

            // With one column the counter reaches 1 after every row, so each row after the first
            // steps down by one gap.
            if (columnCounter == rankColumns)
            {
                spawnYPos -= distanceBetweenRows;
                columnCounter = 0;
            }

            GameObject newRankGO = Instantiate(leaderboard_Gui.rank1.gameObject);
            newRankGO.name = "Rank " + (i + 1) + " Panel ";
            newRankGO.transform.SetParent(leaderboard_Gui.ranksContent.transform, true);
            // Scale is forced back to 1 after parenting, because keeping the world position can
            // change the local scale under a scaled parent.
            newRankGO.transform.localScale = new Vector3(1, 1, 1);

            newRankGO.SetActive(true);

            RectTransform newRankRect = newRankGO.GetComponent<RectTransform>();

            newRankRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, panelSize.x);
            newRankRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panelSize.y);
            newRankRect.localPosition = new Vector3(spawnXPos, spawnYPos, 0);

            RankValues tempRankValue = new RankValues();

            // Children are read by position: 0 is the rank image with its text, 1 the arrow image
            // with its text, 2 the name text and 3 the trophies text. The template must keep this
            // order.
            tempRankValue.rank_Img = newRankRect.GetChild(0).GetComponent<Image>();
            tempRankValue.rankArrow_Img = newRankRect.GetChild(1).GetComponent<Image>();

            tempRankValue.name_Txt = newRankRect.GetChild(2).GetComponent<Text>();
            tempRankValue.trophies_Txt = newRankRect.GetChild(3).GetComponent<Text>();

            tempRankValue.rank_Txt = newRankRect.GetChild(0).GetChild(0).GetComponent<Text>();
            tempRankValue.rankArrow_Txt = newRankRect.GetChild(1).GetChild(0).GetComponent<Text>();




            // Ranks 1 to 3 use their own sprites and show no number. From rank 4 on, rows use the
            // shared sprite and show their rank number, for example 4 for index 3.
            if (i == 0)
            {
                tempRankValue.rank_Img.sprite = leaderboard_Gui.rank_1;
                tempRankValue.rank_Txt.text = string.Empty;
            }
            else if (i == 1)
            {
                tempRankValue.rank_Img.sprite = leaderboard_Gui.rank_2;
                tempRankValue.rank_Txt.text = string.Empty;
            }
            else if (i == 2)
            {
                tempRankValue.rank_Img.sprite = leaderboard_Gui.rank_3;
                tempRankValue.rank_Txt.text = string.Empty;
            }
            else if (i >= 2)
            {
                tempRankValue.rank_Img.sprite = leaderboard_Gui.rank_4plus;
                tempRankValue.rank_Txt.text = (1 + i).ToString();
            }


            leaderboard_Gui.RanksValues[i] =  tempRankValue;



            columnCounter += 1;

        }
    }
    public void SetLeaderBoard()
    {
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyLeaderboardStats != null)
        {
            // Writes names and points into as many rows as both the row array and the entry list
            // allow. With 20 entries, rows 21 to 50 keep whatever they held before.
            int tempFor = Mathf.Min(leaderboard_Gui.RanksValues.Length, PlayerInfos.Instance.MyLeaderboardStats.Entries.Count);

            for (int i = 0; i < tempFor; i++)
            {
                leaderboard_Gui.RanksValues[i].name_Txt.text = PlayerInfos.Instance.MyLeaderboardStats.Entries[i].Name;
                leaderboard_Gui.RanksValues[i].trophies_Txt.text = PlayerInfos.Instance.MyLeaderboardStats.Entries[i].Point.ToString();
            }
        }
    }
    


    public void OpenSettings()
    {
        settings_Gui.thisPanel.SetActive(true);
    }
    public void CloseSettings()
    {
        settings_Gui.thisPanel.SetActive(false);
    }
    /// <summary>
    /// Turning music on restores the manager's stored background volume instead of a fixed value,
    /// and turning it off sets 0. Either way the toggle sprite changes and the choice is saved.
    /// </summary>
    void HandleMusic(bool status)
    {
        if (status)
        {
            audio_Manager.SetBackGroundMusicVolume(audio_Manager.backgroundMusicVolume);
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOn;
            PlayerPrefs_Settings.SaveMusicSetUp(true);
        }
        else
        {
            audio_Manager.SetBackGroundMusicVolume(0.0f);
            settings_Gui.music_Toggle.GetComponent<Image>().sprite = settings_Gui.musicIsOff;
            PlayerPrefs_Settings.SaveMusicSetUp(false);
        }
    }
    /// <summary>
    /// Sound switches the listener volume between full and silent, swaps the toggle sprite and
    /// saves the choice.
    /// </summary>
    void HandleSound(bool status)
    {
        if (status)
        {
            audio_Manager.SetAudioListernerVolume(1f);
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOn;
            PlayerPrefs_Settings.SaveSoundSetUp(true);
        }
        else
        {
            audio_Manager.SetAudioListernerVolume(0.0f);
            settings_Gui.sound_Toggle.GetComponent<Image>().sprite = settings_Gui.soundIsOff;
            PlayerPrefs_Settings.SaveSoundSetUp(false);
        }
    }

    /// <summary>
    /// Shows only the arrow at arrowId and hides the rest. An id outside the array hides all of
    /// them.
    /// </summary>
    public void EnableInfoArrow(int arrowId)
    {
        for (int i = 0; i < unlockChest_Gui.InfoArrows.Length; i++)
        {
            if (i == arrowId)
            {
                GeneralCalls.ActivateItem(unlockChest_Gui.InfoArrows[i].gameObject);
            }
            else
            {
                GeneralCalls.DeactivateItem(unlockChest_Gui.InfoArrows[i].gameObject);
            }
        }
    }

    public void OpenUnlockChest()
    {
        unlockChest_Gui.thisPanel.SetActive(true);
    }
    public void CloseUnlockChest()
    {
        unlockChest_Gui.thisPanel.SetActive(false);
    }

    public void Loading()
    {
        // Restarting by name resets the timer, so calling Loading again while the panel is up
        // keeps it shown for a full delay from that call.
        StopCoroutine("Loading_CR");
        StartCoroutine("Loading_CR");
    }
    IEnumerator Loading_CR()
    {
        loading_Gui.SetPanel(true);

        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the panel open.
        yield return new WaitForSeconds(loading_Gui.Loading_Delay);

        loading_Gui.SetPanel(false);
    }

    void SetWhichGuiIsOpen(WhichGuiIsOpen guiIsOpen)
    {
        whichGuiIsOpen = guiIsOpen;
    }
    /// <summary>
    /// Between ignores the back key, CanQuit quits the app, and any other state only plays the back
    /// sound. In CanQuit the back sound line is also reached, because Application.Quit does not end
    /// the method.
    /// </summary>
    void Android_BackButton()
    {
        if (whichGuiIsOpen == WhichGuiIsOpen.Between)
        {
            return;
        }
        else if (whichGuiIsOpen == WhichGuiIsOpen.CanQuit)
        {
            Application.Quit();
        }
        audio_Manager.MenuBack();
    }

    void InitInAppProducts()
    {

        InAppProducts.Gempack_100.Init(inApp_Gui.gemPack_100.transform);
        InAppProducts.Gempack_600.Init(inApp_Gui.gemPack_600.transform);
        InAppProducts.Gempack_1500.Init(inApp_Gui.gemPack_1500.transform);
        InAppProducts.Gempack_3200.Init(inApp_Gui.gemPack_3200.transform);
        InAppProducts.Gempack_8400.Init(inApp_Gui.gemPack_8400.transform);
        InAppProducts.Gempack_18000.Init(inApp_Gui.gemPack_18000.transform);
    }

    public void SetupInAppProduct(InAppProduct_Info inApp_Info, string price, string title, string descr)
    {

        // Only the price string is written to the product's display.
        inApp_Info.priceInApp_Text.text = price;
    }

    public void InfoButtonClicked(InAppProduct_Info inapp)
    {
        
    }


    public void RestorePurchases()
    {
        // Store settings other than iOS do nothing here.
        if (packagesManager.whichStore == App_Stores.IOS)
        {
            inAppManager.RestorePurchases();
        }

    }

    /// <summary>
    /// Sets the state of the restore button.
    /// </summary>
    public void SetStateRestoreBtn()
    {
        if (GameObject.FindWithTag("PackagesManager") != null)
        {
        }
    }

    public void UnlockGems(int amount, bool playSound)
    {
        // Adds the gems through PlayerInfos. The purchase sound plays only when playSound is true.
        PlayerInfos.Instance.AddGems(amount);
        if (playSound)
        {
            audio_Manager.InApp();
        }
    }
    
    /// <summary>
    /// Purchases the heropack_200.
    /// </summary>
	public void PurchaseHeropack_200()
    {
        // Needs PlayerInfos and at least 200 gems; otherwise nothing happens and no message is
        // shown.
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 200)
        {
            CallValues tempCallValues = new CallValues();

            // Sends a call named ActivateSecLoading through MainCallManager, and flags CrownChest
            // that this pack asked for the inventory.
            tempCallValues.ID = "ActivateSecLoading";

            CrownChest.Instance.AskedInventoryForShinyPack = true;

            MainCallManager.Instance.CallTheMethod(tempCallValues);

            // Gems are taken locally and the text is updated at once, before any server answer
            // arrives.
            PlayerInfos.Instance.MyStats.Gems -= 200;
            SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());



            // The reward panel shows the pack art looked up by the name Pack-4, after which
            // CrownChest.AssignCurCards runs.
            rewardChest_Gui.chestImage.sprite = deck_Manager.RetPackSprite("Pack-4");
            CrownChest.Instance.AssignCurCards();

            // Queues a PurchaseItem call with item id 202, the second string and the price 200,
            // followed by a GetUserInventory call queued after it.
            MessageValues messageValues = new MessageValues();
            messageValues.Strings.Add("202");
            messageValues.Strings.Add("EG");
            messageValues.Integers.Add(200);
            PlayfabManager.Instance.AddCall(
                "PurchaseItem",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

            messageValues = new MessageValues();
            PlayfabManager.Instance.AddCall(
                "GetUserInventory",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

        }
    }
    /// <summary>
    /// Purchases the heropack_700.
    /// </summary>
    public void PurchaseHeropack_700()
    {
        // Same steps as the 200 pack, with a 700 gem check and charge, Pack-5 art and item id 203.
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 700)
        {
            CallValues tempCallValues = new CallValues();

            tempCallValues.ID = "ActivateSecLoading";
            
            CrownChest.Instance.AskedInventoryForShinyPack = true;

            MainCallManager.Instance.CallTheMethod(tempCallValues);

            PlayerInfos.Instance.MyStats.Gems -= 700;
            SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());



            rewardChest_Gui.chestImage.sprite = deck_Manager.RetPackSprite("Pack-5");
            CrownChest.Instance.AssignCurCards();

            MessageValues messageValues = new MessageValues();
            messageValues.Strings.Add("203");
            messageValues.Strings.Add("EG");
            messageValues.Integers.Add(700);
            PlayfabManager.Instance.AddCall(
                "PurchaseItem",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

            messageValues = new MessageValues();
            PlayfabManager.Instance.AddCall(
                "GetUserInventory",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

        }
    }
    /// <summary>
    /// Purchases the heropack_1500.
    /// </summary>
	public void PurchaseHeropack_1500()
    {
        // Same steps as the 200 pack, with a 1500 gem check and charge, Pack-6 art and item id
        // 204.
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 1500)
        {
            CallValues tempCallValues = new CallValues();

            tempCallValues.ID = "ActivateSecLoading";

            CrownChest.Instance.AskedInventoryForShinyPack = true;

            MainCallManager.Instance.CallTheMethod(tempCallValues);

            PlayerInfos.Instance.MyStats.Gems -= 1500;
            SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());
            
            rewardChest_Gui.chestImage.sprite = deck_Manager.RetPackSprite("Pack-6");

            CrownChest.Instance.AssignCurCards();

            MessageValues messageValues = new MessageValues();
            messageValues.Strings.Add("204");
            messageValues.Strings.Add("EG");
            messageValues.Integers.Add(1500);
            PlayfabManager.Instance.AddCall(
                "PurchaseItem",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

            messageValues = new MessageValues();
            PlayfabManager.Instance.AddCall(
                "GetUserInventory",
                PlayfabEnums.PlayfabCallTypes.PlayfabCalls,
                messageValues,
                true,
                true
            );

        }
    }


    public void PurchaseGempack_100()
    {
        inAppManager.PurchaseGempack_100();
    }
    public void PurchaseGempack_600()
    {
        inAppManager.PurchaseGempack_600();
    }
    public void PurchaseGempack_1500()
    {
        inAppManager.PurchaseGempack_1500();
    }
    public void PurchaseGempack_3200()
    {
        inAppManager.PurchaseGempack_3200();
    }


    public void PurchaseGoldPack_1000()
    {
        // Gold packs trade gems for coins locally: 50 gems for 1000 coins, 400 gems for 10000, and
        // 3500 gems for 100000. Below the gem price, nothing happens.
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 50)
        {
            PlayerInfos.Instance.RemoveGems(50);
            PlayerInfos.Instance.AddCoins(1000);
            audio_Manager.InApp();
        }
    }
    public void PurchaseGoldPack_10000()
    {
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 400)
        {
            PlayerInfos.Instance.RemoveGems(400);
            PlayerInfos.Instance.AddCoins(10000);
            audio_Manager.InApp();
        }
    }
    public void PurchaseGoldPack_100000()
    {
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.Gems >= 3500)
        {
            PlayerInfos.Instance.RemoveGems(3500);
            PlayerInfos.Instance.AddCoins(100000);
            audio_Manager.InApp();
        }
    }

    /// <summary>
    /// Links the facebook reward.
    /// </summary>
    public void LinkFacebookReward()
    {
    }

    /// <summary>
    /// Links the facebook simple.
    /// </summary>
    public void LinkFacebookSimple()
    {
        Application.OpenURL("https://www.facebook.com/mobilestudio/");
    }

    /// <summary>
    /// Sets the status of the facebook reward button.
    /// </summary>
    public void IsFacebookRewardAvailable(bool isAvailable)
    {
    }

    /// <summary>
    /// Link the twitter with reward.
    /// </summary>
    public void LinkTwitterReward()
    {
    }

    /// <summary>
    /// Link the twitter normally.
    /// </summary>
    public void LinkTwitterSimple()
    {
        Application.OpenURL("https://twitter.com/mobilestudio/");       
    }

    /// <summary>
    /// Sets the status of the twitter reward button.
    /// </summary>
    public void IsTwitterRewardAvailable(bool isAvailable)
    {
    }

    /// <summary>
    /// Shows the achievements.
    /// </summary>
    public void ShowAchievements()
    {
        // The Google and iOS store settings do nothing here; any other store setting shows
        // MessagePopUp.
        if (packagesManager.whichStore == App_Stores.Google || packagesManager.whichStore == App_Stores.IOS)
        {
        }
        else
        {
            MessagePopUp();
        }
    }
    /// <summary>
    /// Shows the leader boards.
    /// </summary>
    public void ShowLeaderBoards()
    {
        // Same store split as ShowAchievements: only stores other than Google and iOS reach
        // MessagePopUp.
        if (packagesManager.whichStore == App_Stores.Google || packagesManager.whichStore == App_Stores.IOS)
        {
        }
        else
        {
            MessagePopUp();
        }
    }


    /// <summary>
    /// Rates the game.
    /// </summary>
    public void Rate()
    {
        // Opens the rate page for the configured store; a store setting other than these three
        // opens nothing.
        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            Application.OpenURL(packagesManager.AmazonUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            Application.OpenURL(packagesManager.GoogleUrlRate);
        }
        else if (packagesManager.whichStore == App_Stores.IOS)
        {
            Application.OpenURL(packagesManager.IOSUrlRate);
        }
    }

    /// <summary>
    /// Opens the rate pop up.
    /// </summary>
    public void OpenRatePopUp(int Score)
    {
    }
    /// <summary>
    /// Native rate pop up.
    /// </summary>
    public void NativeRatePopUp()
    {
        string rateURL = string.Empty;
        if (packagesManager.whichStore == App_Stores.Amazon)
        {
            rateURL = packagesManager.AmazonUrlRate;
        }
        else if (packagesManager.whichStore == App_Stores.Google)
        {
            rateURL = packagesManager.GoogleUrlRate;
        }

        string title = "Do you Like this Game?";
        string message = "Please take a moment to rate it.\nThank you!";
        string[] buttons = new string[] { "Rate App", "No,Thanks", "Later" };
    }
    private void RatePopUpClosed(string _buttonPressed)
    {
        // Compares against the exact button labels built in NativeRatePopUp. All three labels stop
        // the prompt from being shown again, only Rate App also opens the store page, and any
        // other text is ignored.
        switch (_buttonPressed)
        {
            case "Rate App":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                Rate();
                break;
            case "No,Thanks":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                break;
            case "Later":
                PlayerPrefs_Settings.SaveCanShowRatePopUp(false);
                break;
        }
    }

    /// <summary>
    /// Messages the pop up.
    /// </summary>
    public void MessagePopUp()
    {
    }

    /// <summary>
    /// Opens the privacy policy.
    /// </summary>
    public void OpenPrivacyPolicy()
    {
        // iOS builds open one privacy page and every other store setting opens another;
        // OpenTermsOfUse splits the same way.
        if (packagesManager.whichStore == App_Stores.IOS)
        {
            Application.OpenURL("https://mobilestudio.example/index.php/privacy-policy");
        }
        else
        {
            Application.OpenURL("https://gamestudio.example/p/privacy-policy.html");
        }
    }

    /// <summary>
    /// Opens the terms of use.
    /// </summary>
    public void OpenTermsOfUse()
    {
        if (packagesManager.whichStore == App_Stores.IOS)
        {
            Application.OpenURL("https://mobilestudio.example/terms-of-use");
        }
        else
        {
            Application.OpenURL("https://gamestudio.example/p/terms-of-use.html");
        }
    }

    public void OpenInGameDeck()
    {
        inGameDeck_Gui.thisPanel.SetActive(true);
    }

    public void CloseInGameDeck()
    {
        inGameDeck_Gui.thisPanel.SetActive(false);
    }

    public void ResetInGameDeck()
    {
        // Puts every in-game card back to scale 1 and hides the selection marker.
        for (int i = inGameDeck_Gui.CardsImages.Count, j = 0; j < i; j++)
        {
            inGameDeck_Gui.CardsImages[j].transform.localScale = new Vector3(1, 1, 1);
        }
        inGameDeck_Gui.selectedCardGO.SetActive(false);
    }
    public void SetSelectedCard(Transform targetToggle, Transform targetCard)
    {
        // Resets every card to scale 1 first, so only one card is ever enlarged at a time.
        for (int i = inGameDeck_Gui.CardsImages.Count, j = 0; j < i; j++)
        {
            inGameDeck_Gui.CardsImages[j].transform.localScale = new Vector3(1, 1, 1);
        }
        // In a UI hierarchy the last sibling draws on top, so the chosen card is not covered by
        // its neighbours when enlarged to 1.2.
        targetToggle.SetAsLastSibling();
        targetCard.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        inGameDeck_Gui.selectedCardGO.SetActive(true);
        // The marker moves under the chosen toggle. As its first child it draws behind the
        // toggle's other children, 10 units up.
        inGameDeck_Gui.selectedCardGO.transform.SetParent(targetToggle);

        inGameDeck_Gui.selectedCardGO.transform.SetAsFirstSibling();

        inGameDeck_Gui.selectedCardGO.transform.localPosition = new Vector3(0, 10, 0);
    }


    public void OpenInGame()
    {
        inGame_Gui.thisPanel.SetActive(true);
    }

    public void CloseInGame()
    {
        inGame_Gui.thisPanel.SetActive(false);
    }


    public void OpenGameOver()
    {
        gameOver_Gui.thisPanel.SetActive(true);
    }



    public void CloseGameOver()
    {
        gameOver_Gui.thisPanel.SetActive(false);
    }



    public void ResetRewards()
    {
        // Stops a running CreateRewards, destroys the reward objects already shown and empties the
        // sprite and text lists; CoinsReward is left as it is. Stopping by name only reaches a
        // CreateRewards that was started with the string overload.
        StopCoroutine("CreateRewards");
        for (int i = 0; i < rewardChest_Gui.Rewards.Count; i++)
        {
            Destroy(rewardChest_Gui.Rewards[i]);
        }
        rewardChest_Gui.Rewards = new List<GameObject>();
        rewardChest_Gui.RewardSprites = new List<Sprite>();
        rewardChest_Gui.RewardTexts = new List<string>();
    }


    public void AddRewardTroop(Sprite TroopSprite, string RewardText)
    {
        // The sprite and text share an index, so each reward must add both, or CreateRewards pairs
        // the wrong sprite and text.
        rewardChest_Gui.RewardSprites.Add(TroopSprite);
        rewardChest_Gui.RewardTexts.Add(RewardText);
    }
    public IEnumerator CreateRewards()
    {
        // Rewards wait until LoadingController's SecondaryLoading object is inactive. After that,
        // a coin card appears unless CoinsReward is "0", then one card per troop reward, 0.2
        // seconds apart.
        yield return new WaitUntil(() => LoadingController.Instance.SecondaryLoading.activeSelf == false);

        if(rewardChest_Gui.CoinsReward != "0")
        {
            Transform RewardObj = Instantiate(rewardChest_Gui.RewardPrefab);
            RewardObj.GetComponent<RewardCard>().RewardText.text = rewardChest_Gui.CoinsReward;
            // Passing false keeps the prefab's local layout under the holder instead of its world
            // position.
            RewardObj.transform.SetParent(rewardChest_Gui.RewardsHolder, false);
            rewardChest_Gui.Rewards.Add(RewardObj.gameObject);
            GeneralCalls.ActivateItem(RewardObj.gameObject);
        }

        for (int i = 0; i < rewardChest_Gui.RewardTexts.Count; i++)
        {
            yield return new WaitForSeconds(0.2f);

            Transform RewardObj = Instantiate(rewardChest_Gui.RewardPrefab);

            RewardObj.GetComponent<RewardCard>().RewardIcon.sprite = rewardChest_Gui.RewardSprites[i];
            // A text of "0" is shown as x1 and is written back into the list as "1".
            if (rewardChest_Gui.RewardTexts[i] == "0")
            {
                rewardChest_Gui.RewardTexts[i] = "1";
            }
                
            RewardObj.GetComponent<RewardCard>().RewardText.text = "x" + rewardChest_Gui.RewardTexts[i];
            RewardObj.transform.SetParent(rewardChest_Gui.RewardsHolder, false);
            rewardChest_Gui.Rewards.Add(RewardObj.gameObject);

            GeneralCalls.ActivateItem(RewardObj.gameObject);
        }
    }
}
