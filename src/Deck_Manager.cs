/*
 * Runs a deck-editing screen that keeps card views in three lists (in the deck, available,
 * locked), lays them out on a grid and moves cards between the lists in response to taps and
 * drags. LoadDeck rebuilds the deck list from the player's stored deck. OrderByCards sorts the
 * other two lists, and SetAllCardsPosition places every card in list order. Interaction follows
 * DeckState: a card is selected, UseCard lifts it into the deck area, a drag picks a target, and
 * AddCardToDeck or SwapCardsOnDeck exchanges cards. Each animated step shows a transparent loading
 * panel that its completion handler hides; AddCardToDeckOnComplete also writes the deck back to
 * PlayerInfos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;
using System;

public class Deck_Manager : MonoBehaviour {
    [Header("References")]
    public Ui_Manager ui_Manager;

    [Header("Packs Sprites")]
    public Sprite[] PacksSprites;

    [Header("Cards Sprites")]
    public CardSprites[] CardsSprites;

    [Header("Sprites")]
    public Sprite levelBackground_Common;
    public Sprite levelBackground_Rare;
    public Sprite levelBackground_Legendary;
    public Sprite levelBackground_Hero;

    [Header("Values")]
    public int deckSlotsAvailable = 0;
    public Color blueBar_Color;
    public Color greenBar_Color;
    public Color LevelCommon_Color;
    public Color LevelRare_Color;
    public Color LevelLegendary_Color;
    public Color LevelHero_Color;

    [Header("Order By Values")]
    public OrderBy orderBy;

    [Header("Cards")]
    public List<Card_Values> Cards_Values = new List<Card_Values>();
    /// <summary>
    /// The order of this list is the slot order: entry i is placed at DeckCardsRect[i] and is
    /// written back to the stored deck in that order. OrderByCards never reorders it.
    /// </summary>
    public List<Card_Values> CardsBeingUsed = new List<Card_Values>();
    /// <summary>
    /// OrderByCards replaces this list and CardsLocked with new List instances, so any reference to
    /// them held outside this class goes stale after a sort.
    /// </summary>
    public List<Card_Values> CardsNotBeingUsed = new List<Card_Values>();
    public List<Card_Values> CardsLocked = new List<Card_Values>();
    /// <summary>
    /// The available card the player tapped. The completion handlers set it back to null.
    /// </summary>
    [HideInInspector]
    public Card_Values selectedCard;
    /// <summary>
    /// The deck card the selected card would replace. DraggingSelectedCard sets it when the dragged
    /// card ends up inside a deck card.
    /// </summary>
    [HideInInspector]
    public Card_Values mightBeChangedCard;
    [HideInInspector]
    public Card_Values draggingCard;
    /// <summary>
    /// The card nearest to the dragged one during DraggingBeingUsedCard. SwapCardsOnDeck exchanges
    /// the two.
    /// </summary>
    [HideInInspector]
    public Card_Values draggingCardTarget;
    /// <summary>
    /// Change this only through SetDeckState, so that the change-deck buttons follow it.
    /// </summary>
    public DeckState deckState;
    [HideInInspector]
    public CardIsInside cardIsInside;
    [HideInInspector]
    public bool isInside = false;

    /// <summary>
    /// SetDeckState calls into ui_Manager, so that reference must already be assigned when Awake
    /// runs.
    /// </summary>
    private void Awake() {
        SetDeckState(DeckState.SetSelectedCard);
        selectedCard = null;
        mightBeChangedCard = null;
        draggingCard = null;
        draggingCardTarget = null;
    }

    /// <summary>
    /// Linear search by sprite asset name; the first match wins, and null is returned when nothing
    /// matches.
    /// </summary>
    public Sprite RetPackSprite(string PackSpriteName) {
        for (int i = 0; i < PacksSprites.Length; ++i) {
            if (PacksSprites[i].name == PackSpriteName) {
                return PacksSprites[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Same search, matched on the card id stored with each sprite entry.
    /// </summary>
    public Sprite RetCardSprite(string Id) {
        for (int i = 0; i < CardsSprites.Length; ++i) {
            if (CardsSprites[i].cardID == Id) {
                return CardsSprites[i].cardSprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Empties the three lists only; the card objects and their parents are left untouched.
    /// </summary>
    public void ClearLists() {
        CardsBeingUsed.Clear();
        CardsNotBeingUsed.Clear();
        CardsLocked.Clear();
    }
    /// <summary>
    /// Sorts a card view into the list for its state. A state other than the three listed adds it
    /// to no list.
    /// </summary>
    public void SetLists(Card_Values tempValue) {
        if (tempValue.state == State.isBeingUsed) {
            CardsBeingUsed.Add(tempValue);
        }
        else if (tempValue.state == State.isNotBeingUsed) {
            CardsNotBeingUsed.Add(tempValue);
        }
        else if (tempValue.state == State.isLocked) {
            CardsLocked.Add(tempValue);
        }
        // Runs for every card, including one that joined no list.
        tempValue.SetCardComponentsBasedOnState();
    }

    /// <summary>
    /// Appends each card to the end of the available list and reparents it to the available
    /// container; a later OrderByCards restores the sort order.
    /// </summary>
    public void ClearCardsBeingUsedList() {
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            Card_Values tempValue = CardsBeingUsed[i];
            tempValue.state = State.isNotBeingUsed;
            tempValue.SetCardParent(ui_Manager.deck_Gui.notBeingUsedCards_Rect);
            CardsNotBeingUsed.Add(tempValue);
        }
        CardsBeingUsed.Clear();
    }

    /// <summary>
    /// Rebuilds the deck view for one stored deck and records it as the selected deck.
    /// </summary>
    public void LoadDeck(bool animate, int deckIndex) {
        // An out-of-range index returns before any state changes.
        if (PlayerInfos.Instance.MyDeck.AllDecks.Count <= deckIndex) return;

        ResetUseCard();
        if (PlayerInfos.Instance && PlayerInfos.Instance.MyDeck.SelectedDeck != deckIndex) {
            PlayerInfos.Instance.MyDeck.SelectedDeck = deckIndex;
        }

        // Every deck card goes back to the available list first, so the loop below can rebuild the
        // deck from the stored ids alone.
        ClearCardsBeingUsedList();

        // GET THE CURRENT CARDS WE HAVE ON THE DECK
        List<Card> cardsOnDeck = new List<Card>();
        // Only indexes 0 to 2 are read here; for any other index cardsOnDeck stays empty and no
        // card is moved into the deck.
        if (deckIndex == 0) {
            cardsOnDeck = PlayerInfos.Instance.MyDeck.AllDecks[0].AllCards;
        }
        else if (deckIndex == 1) {
            cardsOnDeck = PlayerInfos.Instance.MyDeck.AllDecks[1].AllCards;
        }
        else if (deckIndex == 2) {
            cardsOnDeck = PlayerInfos.Instance.MyDeck.AllDecks[2].AllCards;
        }

        for (int i = 0; i < cardsOnDeck.Count; ++i) {
            // The break stops after the first match, so each stored entry claims one card view. An
            // id with no available view is skipped.
            for (int j = 0; j < CardsNotBeingUsed.Count; ++j) {
                if (CardsNotBeingUsed[j].cardID == cardsOnDeck[i].itemId) {
                    Card_Values tempValue = CardsNotBeingUsed[j];
                    tempValue.state = State.isBeingUsed;
                    tempValue.SetCardParent(ui_Manager.deck_Gui.beingUsed_Rect);
                    CardsNotBeingUsed.RemoveAt(j);
                    CardsBeingUsed.Add(tempValue);
                    break;
                }
            }
        }
        ui_Manager.RefreshAverageElixirCost();

        // Shows the use button again if the selected card is still among the available ones after
        // the reload.
        for (int i = 0; i < CardsNotBeingUsed.Count; ++i) {
            if (CardsNotBeingUsed[i] == selectedCard) {
                ui_Manager.deck_Gui.use_Btn.gameObject.SetActive(true);
            }
        }

        // Staggers the fade of deck cards: each lasts 0.4 s, and card i starts 0.05·i s later, so
        // the third card starts at 0.1 s.
        float startTweenDur = 0.0f;
        float addTweenDur = 0.4f;
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            CardsBeingUsed[i].SetCanvasGroup(animate, addTweenDur, startTweenDur);
            startTweenDur += 0.05f;
        }

        // Lock overlays, sort order and change-deck buttons are refreshed after the lists are
        // final; card positions are not recomputed here.
        ReloadDeckLocks();
        OrderByCards();
        ui_Manager.SetChangeDeckButtons(deckIndex);
    }

    /// <summary>
    /// Editor context-menu action: fills the open slots, lays out every card without animation and
    /// refreshes the lock overlays.
    /// </summary>
    [ContextMenu("Unlock Slot")]
    public void UnlockSlot() {
        deckSlotsAvailable++;
        SetCardsBeingUsed();
        SetAllCardsPosition(false, 0);
        ReloadDeckLocks();
    }
    /// <summary>
    /// Fills each unlocked but empty slot with the first available card. For example, 5 unlocked
    /// slots and 3 deck cards move the first 2 available cards into the deck. When slotsMissing is
    /// zero or negative, nothing moves.
    /// </summary>
    public void SetCardsBeingUsed() {
        deckSlotsAvailable = PlayerInfos.Instance.DeckSlotsUnlocked();
        int slotsMissing = deckSlotsAvailable - CardsBeingUsed.Count;
        for (int i = 0; i < slotsMissing; ++i) {
            Card_Values tempValue = CardsNotBeingUsed[0];
            tempValue.state = State.isBeingUsed;
            tempValue.SetCardParent(ui_Manager.deck_Gui.beingUsed_Rect);
            CardsNotBeingUsed.RemoveAt(0);
            CardsBeingUsed.Add(tempValue);
        }
        ReloadDeckLocks();
    }
    /// <summary>
    /// Shows or hides the first child of each deck slot rect according to the unlocked slot count,
    /// then refreshes the average cost.
    /// </summary>
    void ReloadDeckLocks() {
        deckSlotsAvailable = PlayerInfos.Instance.DeckSlotsUnlocked();
        // Mathf.Min keeps the index inside DeckCardsRect when more slots are unlocked than there
        // are slot rects.
        for (int i = 0; i < Mathf.Min(deckSlotsAvailable, ui_Manager.deck_Gui.DeckCardsRect.Length); ++i) {
            if (ui_Manager.deck_Gui.DeckCardsRect[i].transform.childCount > 0) {
                My_General.GeneralCalls.DeactivateItem(ui_Manager.deck_Gui.DeckCardsRect[i].transform.GetChild(0).gameObject);
            }
        }
        // Slots from the unlocked count onward get their first child activated, the reverse of the
        // loop above.
        for (int i = deckSlotsAvailable; i < ui_Manager.deck_Gui.DeckCardsRect.Length; ++i) {
            if (ui_Manager.deck_Gui.DeckCardsRect[i].transform.childCount > 0) {
                My_General.GeneralCalls.ActivateItem(ui_Manager.deck_Gui.DeckCardsRect[i].transform.GetChild(0).gameObject);
            }
        }
        ui_Manager.RefreshAverageElixirCost();
    }

    /// <summary>
    /// The change-deck buttons are usable only in SetSelectedCard and CheckSelectedCard, that is,
    /// while no card is in use or being dragged.
    /// </summary>
    public void SetDeckState(DeckState tempState) {
        deckState = tempState;
        if (deckState == DeckState.SetSelectedCard || deckState == DeckState.CheckSelectedCard) {
            ui_Manager.SetChangeDeckButtonsState(true);
        }
        else {
            ui_Manager.SetChangeDeckButtonsState(false);
        }
    }

    /// <summary>
    /// Exchanges the selected available card with the deck card under it. The list exchange happens
    /// at once; the visible move is tweened, and AddCardToDeckOnComplete finishes the exchange.
    /// </summary>
    public void AddCardToDeck() {
        int cardBeingUsed = 0;
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            if (CardsBeingUsed[i] == mightBeChangedCard) {
                cardBeingUsed = i;
                break;
            }
        }

        int cardNotBeingUsed = 0;
        for (int i = 0, iMax = CardsNotBeingUsed.Count; i < iMax; ++i) {
            if (CardsNotBeingUsed[i] == selectedCard) {
                cardNotBeingUsed = i;
                break;
            }
        }

        PauseUseStateTween();
        // The loading panel is turned on at alpha 0 for the length of the animation and turned off
        // in the completion handler.
        ui_Manager.loading_Gui.SetPanel(true);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 0;

        // Current positions are captured before the exchange, because SetAllCardsPosition below
        // moves every card to its new spot instantly.
        Vector3 mightBeChangedCardPosition = mightBeChangedCard.GetCardLocalPosition();
        Vector3 selectedCardPosition = selectedCard.GetCardLocalPosition();

        // States and list entries are exchanged in place, so the incoming card takes the outgoing
        // card's exact slot index.
        CardsBeingUsed[cardBeingUsed].state = State.isNotBeingUsed;
        CardsNotBeingUsed[cardNotBeingUsed].state = State.isBeingUsed;

        Card_Values tempValue = CardsBeingUsed[cardBeingUsed];
        CardsBeingUsed[cardBeingUsed] = CardsNotBeingUsed[cardNotBeingUsed];
        CardsNotBeingUsed[cardNotBeingUsed] = tempValue;

        // Sorting gives the card that left the deck its place among the available cards.
        OrderByCards();

        SetAllCardsPosition(false, 0);

        float cardAnimDuration = 0.25f;
        Ease cardAnimEase = Ease.InOutQuad;
        // The incoming card is put back where it stood and tweened to its new start position. The
        // outgoing card gets the same treatment below, so only these two cards visibly move.
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            if (CardsBeingUsed[i] == selectedCard) {
                CardsBeingUsed[i].SetCardLocalPosition(selectedCardPosition, false, 0.0f);
                CardsBeingUsed[i].SetCardLocalPosition(CardsBeingUsed[i].GetCardStartPosition(), true, cardAnimDuration);
                CardsBeingUsed[i].SetStartPosition(CardsBeingUsed[i].GetCardStartPosition());
                break;
            }
        }
        for (int i = 0, iMax = CardsNotBeingUsed.Count; i < iMax; ++i) {
            if (CardsNotBeingUsed[i] == mightBeChangedCard) {
                CardsNotBeingUsed[i].SetCardLocalPosition(mightBeChangedCardPosition, false, 0.0f);
                CardsNotBeingUsed[i].SetCardLocalPosition(CardsNotBeingUsed[i].GetCardStartPosition(), true, cardAnimDuration);
                CardsNotBeingUsed[i].SetStartPosition(CardsNotBeingUsed[i].GetCardStartPosition());
                break;
            }
        }

        // Fading the groups back in ends the in-use view. The end of the locked-group fade (0.25
        // s) triggers AddCardToDeckOnComplete.
        ui_Manager.deck_Gui.notBeingUsedCards_Group.DOFade(1f, cardAnimDuration).SetEase(cardAnimEase);
        ui_Manager.deck_Gui.notBeingUsedCards_Group.blocksRaycasts = true;
        ui_Manager.deck_Gui.locked_Group.DOFade(1f, cardAnimDuration).SetEase(cardAnimEase).OnComplete(AddCardToDeckOnComplete);
        ui_Manager.deck_Gui.locked_Group.blocksRaycasts = true;

        selectedCard.SetCardNameState(false);
    }
    public void AddCardToDeckOnComplete() {
        ui_Manager.loading_Gui.SetPanel(false);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 1;

        // Each moved card is reparented to the container of its new list once the animation has
        // ended.
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            if (CardsBeingUsed[i] == selectedCard) {
                CardsBeingUsed[i].SetCardParent(ui_Manager.deck_Gui.beingUsed_Rect);
                break;
            }
        }
        for (int i = 0, iMax = CardsNotBeingUsed.Count; i < iMax; ++i) {
            if (CardsNotBeingUsed[i] == mightBeChangedCard) {
                CardsNotBeingUsed[i].SetCardParent(ui_Manager.deck_Gui.notBeingUsedCards_Rect);
                break;
            }
        }

        // Clearing all four selection fields returns the screen to plain browsing.
        selectedCard = null;
        mightBeChangedCard = null;
        draggingCard = null;
        draggingCardTarget = null;
        SetDeckState(DeckState.SetSelectedCard);
        if (PlayerInfos.Instance) {
            // The selected stored deck is replaced by a new Deck, filled in CardsBeingUsed order
            // by looking up each card id in the player's collection.
            PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck] = new Deck();
            for (int i = 0; i < CardsBeingUsed.Count; ++i) {
                PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Add(PlayerInfos.Instance.MyCards.RetCard(CardsBeingUsed[i].cardID).Card);
            }
            // Cancelling and rescheduling makes the save a debounce: several exchanges within 5 s
            // lead to a single SaveDecks call, made 5 s after the last one.
            if (PlayerInfos.Instance.IsInvoking("SaveDecks")) PlayerInfos.Instance.CancelInvoke("SaveDecks");
            PlayerInfos.Instance.Invoke("SaveDecks", 5);
        }
        ui_Manager.RefreshAverageElixirCost();
    }
    /// <summary>
    /// Exchanges two deck cards after a drag. Inside this method, the local ints selectedCard and
    /// mightBeChangedCard hide the fields of the same names and hold list indexes.
    /// </summary>
    public void SwapCardsOnDeck() {
        int selectedCard = 0;
        int mightBeChangedCard = 0;

        int iMax = CardsBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            if (draggingCard == CardsBeingUsed[i]) selectedCard = i;
            if (draggingCardTarget == CardsBeingUsed[i]) mightBeChangedCard = i;
        }

        ui_Manager.loading_Gui.SetPanel(true);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 0;

        // Start positions are exchanged before the entries. For example, with A at index a (start
        // Pa) and B at index b (start Pb), A gets Pb and then moves to index b, so slot order and
        // start positions stay in step.
        Vector3 selectedOldPosition = CardsBeingUsed[selectedCard].GetCardStartPosition();
        Vector3 mightBeChangedOldPosision = CardsBeingUsed[mightBeChangedCard].GetCardStartPosition();

        CardsBeingUsed[selectedCard].SetStartPosition(mightBeChangedOldPosision);
        CardsBeingUsed[mightBeChangedCard].SetStartPosition(selectedOldPosition);

        Card_Values tempValue = CardsBeingUsed[selectedCard];
        CardsBeingUsed[selectedCard] = CardsBeingUsed[mightBeChangedCard];
        CardsBeingUsed[mightBeChangedCard] = tempValue;

        float cardAnimDuration = 0.25f;
        CardsBeingUsed[selectedCard].SetCardLocalPosition(CardsBeingUsed[selectedCard].GetCardStartPosition(), true, cardAnimDuration);
        CardsBeingUsed[mightBeChangedCard].SetCardLocalPosition(CardsBeingUsed[mightBeChangedCard].GetCardStartPosition(), true, cardAnimDuration);

        // After the exchange this index holds the former target, which the hover highlight had
        // scaled up by 1.1.
        CardsBeingUsed[selectedCard].GetCardRect().localScale = new Vector3(1f, 1f, 1f);

        // Unity's Invoke runs the completion after the same 0.25 s that the move tweens take.
        Invoke("SwapCardsOnDeckOnComplete", (cardAnimDuration));
    }
    /// <summary>
    /// The state goes back to InUseSelectedCard and selectedCard is kept, so the player stays in
    /// use mode after the exchange.
    /// </summary>
    public void SwapCardsOnDeckOnComplete() {
        ui_Manager.loading_Gui.SetPanel(false);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 1;

        mightBeChangedCard = null;
        draggingCard = null;
        draggingCardTarget = null;
        SetDeckState(DeckState.InUseSelectedCard);
    }

    /// <summary>
    /// Lays out the deck cards on their slot rects, and the other cards on a grid of three columns
    /// below them. For example, a 600-wide content with 150-wide cards gives gaps of (600−450)/4 =
    /// 37.5 and column centres at −187.5, 0 and 187.5.
    /// </summary>
    public void SetAllCardsPosition(bool animate, float duration) {
        Vector2 deckSize = ui_Manager.deck_Gui.ReturnDeckContentSize();
        Vector2 cardDefaultSize = ui_Manager.deck_Gui.ReturnDefaultCardSize();
        int numberOfColumns = 3;
        float differenceBetweenCards = (deckSize.x - (numberOfColumns * cardDefaultSize.x)) / (numberOfColumns + 1);
        float distanceBetweenLines = 10f;
        float CardPositionX_A = cardDefaultSize.x / 2 + differenceBetweenCards;
        float cardPositionY = ui_Manager.deck_Gui.ReturnDefaultCardPosition().y;
        float halfOfItemsWidth = deckSize.x / 2f;
        float cardPositionX = 0;
        float cardPositionY_A = cardPositionY;
        int iMax = CardsBeingUsed.Count;
        float totalLines = cardDefaultSize.y + distanceBetweenLines;
        CardPositionX_A -= halfOfItemsWidth;
        // Deck cards are snapped to their slot rects without a tween, even when animate is true.
        for (int i = 0; i < iMax; ++i) {
            CardsBeingUsed[i].SetCardLocalPosition(ui_Manager.deck_Gui.DeckCardsRect[i].localPosition, false, 0f);
            CardsBeingUsed[i].SetStartPosition(ui_Manager.deck_Gui.DeckCardsRect[i].localPosition);
        }
        int c = 0;
        iMax = CardsNotBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            if (i % numberOfColumns == 0) {
                cardPositionX = CardPositionX_A + (0 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 1) {
                cardPositionX = CardPositionX_A + (1 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 2) {
                cardPositionX = CardPositionX_A + (2 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 3) {
                cardPositionX = CardPositionX_A + (3 * (cardDefaultSize.x + differenceBetweenCards));
            }
            // c counts the cards in the current row. The fourth card finds c == 3, so the row
            // drops by one card height plus 10 and c restarts.
            if (c == numberOfColumns) {
                cardPositionY_A -= totalLines;
                c = 0;
            }
            CardsNotBeingUsed[i].SetCardLocalPosition(new Vector3(cardPositionX, cardPositionY_A, 0f), animate, duration);
            CardsNotBeingUsed[i].SetStartPosition(new Vector3(cardPositionX, cardPositionY_A, 0f));
            c++;
            // The ghost card follows the selected card's new grid position.
            if (CardsNotBeingUsed[i] == selectedCard) {
                ui_Manager.deck_Gui.ghostCard.localPosition = CardsNotBeingUsed[i].GetCardStartPosition();
            }
        }
        c = 0;
        cardPositionX = 0;
        // Moves one row down plus 90 units to leave a gap before the locked section; the label
        // sits 170 units above that row.
        cardPositionY_A -= totalLines + 90f;
        float cardsLockedTextPosY = cardPositionY_A + 170f;
        iMax = CardsLocked.Count;
        ui_Manager.deck_Gui.cardsLocked_Txt.transform.localPosition = new Vector3(0, cardsLockedTextPosY, 0);
        // The locked-cards label is hidden when there are no locked cards.
        ui_Manager.deck_Gui.cardsLocked_Txt.gameObject.SetActive(iMax > 0);
        for (int i = 0; i < iMax; ++i) {
            if (i % numberOfColumns == 0) {
                cardPositionX = CardPositionX_A + (0 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 1) {
                cardPositionX = CardPositionX_A + (1 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 2) {
                cardPositionX = CardPositionX_A + (2 * (cardDefaultSize.x + differenceBetweenCards));
            }
            else if (i % numberOfColumns == 3) {
                cardPositionX = CardPositionX_A + (3 * (cardDefaultSize.x + differenceBetweenCards));
            }
            if (c == numberOfColumns) {
                cardPositionY_A -= totalLines;
                c = 0;
            }
            CardsLocked[i].SetCardLocalPosition(new Vector3(cardPositionX, cardPositionY_A, 0f), animate, duration);
            CardsLocked[i].SetStartPosition(new Vector3(cardPositionX, cardPositionY_A, 0f));
            c++;
        }
        // The content height reaches half a card below the lowest row, plus 110 units of padding,
        // so the scroll view can show the last row.
        ui_Manager.deck_Gui.SetDeckContentSize(deckSize.x, -cardPositionY_A + cardDefaultSize.y / 2 + distanceBetweenLines + 100);
    }
    /// <summary>
    /// Resets every card to unit scale, which clears any hover highlight.
    /// </summary>
    public void SetAllCardsScale() {
        int iMax = CardsBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            CardsBeingUsed[i].GetCardRect().localScale = Vector3.one;
        }
        iMax = CardsNotBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            CardsNotBeingUsed[i].GetCardRect().localScale = Vector3.one;
        }
        iMax = CardsLocked.Count;
        for (int i = 0; i < iMax; ++i) {
            CardsLocked[i].GetCardRect().localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Scrolls the deck view so the ghost card's content comes into view. The child is taken out of
    /// the ghost for the measurement and put back at the end.
    /// </summary>
    public void SnapDeckScrollOnUse() {
        RectTransform CardInGhostTempRect = ui_Manager.deck_Gui.ghostCard.GetChild(0).GetComponent<RectTransform>();
        CardInGhostTempRect.SetParent(ui_Manager.deck_Gui.ghostCard.parent);

        float recalculateForAspectRatio = 225f;
        // Shifts the snap target by 225 minus half the reference height; for example, a reference
        // height of 1920 gives 225 − 960 = −735.
        float addingMoreOffset = recalculateForAspectRatio - (ui_Manager.canvasScaler.referenceResolution.y / 2f);

        Vector2 initialPosition = ui_Manager.deck_Gui.deck_Scroll.content.localPosition;
        Vector2 snapPosition = ui_Manager.deck_Gui.deck_Scroll.GetSnapToPositionToBringChildIntoView(CardInGhostTempRect);
        snapPosition.y += addingMoreOffset;
        // Scrolls only when the target lies above the current content position and a card is
        // selected; otherwise the view stays put.
        if (snapPosition.y > initialPosition.y) {
            if (selectedCard != null) {
                float cardBackDuration = 0.25f;
                ui_Manager.deck_Gui.deck_Scroll.StopMovement();
                // DOKill(false) stops any running tween on the content without jumping it to its
                // end value, so the new tween starts from the current spot.
                ui_Manager.deck_Gui.deck_Scroll.content.DOKill(false);
                ui_Manager.deck_Gui.deck_Scroll.content.DOLocalMoveY(snapPosition.y, cardBackDuration, false).SetEase(Ease.InOutCirc);
            }
        }

        CardInGhostTempRect.SetParent(ui_Manager.deck_Gui.ghostCard);
    }
    /// <summary>
    /// Chooses the drag mode: dragging the selected card means placing it into the deck, and
    /// dragging any other card means reordering the deck.
    /// </summary>
    public void WhichCardIsBeingDragged() {
        if (draggingCard == selectedCard) {
            SetDeckState(DeckState.DraggingSelectedCard);
        }
        else {
            SetDeckState(DeckState.DraggingBeingUsedCard);
        }
    }

    /// <summary>
    /// Finds the deck card nearest to the dragged card by world distance, then marks it as the
    /// replacement target only if the dragged card's position lies inside its rect.
    /// </summary>
    public void DraggingSelectedCard() {
        int currentIndex = 0;
        float currentMinDist = 100000000f;
        float tempDist = 0;
        int iMax = CardsBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            // All deck cards are reset to unit scale every call, so only the current target keeps
            // the 1.1 highlight.
            CardsBeingUsed[i].GetCardRect().localScale = new Vector3(1f, 1f, 1f);
            tempDist = Vector3.Distance(draggingCard.GetCardPosition(), CardsBeingUsed[i].GetCardPosition());
            if (tempDist < currentMinDist) {
                currentMinDist = tempDist;
                currentIndex = i;
            }
        }

        Vector3 cardPos = draggingCard.GetCardPosition();
        Vector3[] fourCornersArray = new Vector3[4];
        CardsBeingUsed[currentIndex].GetCardRect().GetWorldCorners(fourCornersArray);

        // GetWorldCorners returns bottom-left, top-left, top-right and bottom-right, so corners 0
        // and 3 bound x and corners 0 and 1 bound y.
        bool insideTest_X = fourCornersArray[0].x < cardPos.x && fourCornersArray[3].x > cardPos.x;
        bool insideTest_Y = fourCornersArray[0].y < cardPos.y && fourCornersArray[1].y > cardPos.y;
        isInside = (insideTest_X && insideTest_Y);

        if (isInside) {
            mightBeChangedCard = CardsBeingUsed[currentIndex];
            RectTransform currentRectTemp = CardsBeingUsed[currentIndex].GetCardRect();
            currentRectTemp.localScale = currentRectTemp.localScale * 1.1f;
        }
    }
    /// <summary>
    /// Same nearest-then-inside test as DraggingSelectedCard, but it records the target in
    /// draggingCardTarget and cardIsInside.
    /// </summary>
    public void DraggingBeingUsedCard() {
        float currentMinDist = 100000000f;
        float tempDist = 0;
        int iMax = CardsBeingUsed.Count;
        for (int i = 0; i < iMax; ++i) {
            // The dragged card is skipped so it cannot pick itself as the nearest card.
            if (draggingCard == CardsBeingUsed[i]) continue;
            CardsBeingUsed[i].GetCardRect().localScale = new Vector3(1f, 1f, 1f);
            tempDist = Vector3.Distance(draggingCard.GetCardPosition(), CardsBeingUsed[i].GetCardPosition());
            if (tempDist < currentMinDist) {
                currentMinDist = tempDist;
                draggingCardTarget = CardsBeingUsed[i];
            }
        }
        // The selected card sits in the deck area while in use, so it is also a candidate target.
        selectedCard.GetCardRect().localScale = new Vector3(1f, 1f, 1f);
        tempDist = Vector3.Distance(draggingCard.GetCardPosition(), selectedCard.GetCardPosition());
        if (tempDist < currentMinDist) {
            currentMinDist = tempDist;
            draggingCardTarget = selectedCard;
        }

        Vector3 cardPos = draggingCard.GetCardPosition();
        Vector3[] fourCornersArray = new Vector3[4];
        draggingCardTarget.GetCardRect().GetWorldCorners(fourCornersArray);

        bool insideTest_X = fourCornersArray[0].x < cardPos.x && fourCornersArray[3].x > cardPos.x;
        bool insideTest_Y = fourCornersArray[0].y < cardPos.y && fourCornersArray[1].y > cardPos.y;
        isInside = (insideTest_X && insideTest_Y);

        if (isInside) {
            RectTransform currentRectTemp = draggingCardTarget.GetCardRect();
            currentRectTemp.localScale = currentRectTemp.localScale * 1.1f;
            if (draggingCardTarget == selectedCard) {
                cardIsInside = CardIsInside.SelectedCard;
            }
            else {
                cardIsInside = CardIsInside.BeingUsedCard;
            }
        }
    }
    public void InfoCard() {
        ui_Manager.OpenCardInfoPanel(selectedCard);
    }
    /// <summary>
    /// Enters use mode: the available and locked groups fade out and stop taking raycasts, the
    /// scroll jumps to the top and the selected card tweens to the default card spot in the deck
    /// area.
    /// </summary>
    public void UseCard() {
        PlayUseStateTween();
        float cardAnimDuration = 0.2f;
        Ease cardAnimEase = Ease.InOutQuad;

        ui_Manager.loading_Gui.SetPanel(true);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 0f;
        ui_Manager.deck_Gui.info_Btn.gameObject.SetActive(false);
        ui_Manager.deck_Gui.use_Btn.gameObject.SetActive(false);
        ui_Manager.deck_Gui.deck_Scroll.verticalNormalizedPosition = 1f;

        ui_Manager.deck_Gui.notBeingUsedCards_Group.DOFade(0f, cardAnimDuration).SetEase(cardAnimEase);
        ui_Manager.deck_Gui.notBeingUsedCards_Group.blocksRaycasts = false;
        ui_Manager.deck_Gui.locked_Group.DOFade(0f, cardAnimDuration).SetEase(cardAnimEase).OnComplete(UseCardOnComplete);
        ui_Manager.deck_Gui.locked_Group.blocksRaycasts = false;

        selectedCard.SetCardParent(ui_Manager.deck_Gui.beingUsed_Rect);
        selectedCard.SetCardLocalPosition(ui_Manager.deck_Gui.defaultCard_Rect.localPosition, true, cardAnimDuration);
    }
    /// <summary>
    /// Asks PlayerInfos to level up the selected card by id and hides the info and use buttons;
    /// without a PlayerInfos instance it does nothing.
    /// </summary>
    public void UpgradeCard() {
        if (PlayerInfos.Instance) {
            PlayerInfos.Instance.LevelUpTroop(selectedCard.cardID);
            ui_Manager.deck_Gui.info_Btn.gameObject.SetActive(false);
            ui_Manager.deck_Gui.use_Btn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Ends the UseCard fade and allows dragging in use mode.
    /// </summary>
    void UseCardOnComplete() {
        ui_Manager.loading_Gui.SetPanel(false);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 1f;
        SetDeckState(DeckState.InUseSelectedCard);
    }
    /// <summary>
    /// Cancels a selection. In CheckSelectedCard it clears at once. In use or dragging mode it
    /// fades the groups back in and returns the card, and ResetUseCardOnComplete finishes. In any
    /// other state it only turns off the card's name display.
    /// </summary>
    public void ResetUseCard() {
        if (selectedCard != null) {
            selectedCard.SetCardNameState(false);
        }
        if (deckState == DeckState.CheckSelectedCard) {
            ui_Manager.deck_Gui.info_Btn.gameObject.SetActive(false);
            ui_Manager.deck_Gui.use_Btn.gameObject.SetActive(false);
            selectedCard = null;
            SetDeckState(DeckState.SetSelectedCard);
        }
        else if (deckState == DeckState.InUseSelectedCard || deckState == DeckState.DraggingSelectedCard) {
            PauseUseStateTween();
            float cardAnimDuration = 0.2f;
            Ease cardAnimEase = Ease.InOutQuad;

            ui_Manager.loading_Gui.SetPanel(true);
            ui_Manager.loading_Gui.thisCanvasGroup.alpha = 0f;

            ui_Manager.deck_Gui.notBeingUsedCards_Group.DOFade(1f, cardAnimDuration).SetEase(cardAnimEase);
            ui_Manager.deck_Gui.notBeingUsedCards_Group.blocksRaycasts = true;
            ui_Manager.deck_Gui.locked_Group.DOFade(1f, cardAnimDuration).SetEase(cardAnimEase).OnComplete(ResetUseCardOnComplete);
            ui_Manager.deck_Gui.locked_Group.blocksRaycasts = true;

            // The selected card is still in CardsNotBeingUsed, so this call also takes it back out
            // of beingUsed_Rect.
            SetCardsNotBeingUsedParent(ui_Manager.deck_Gui.notBeingUsedCards_Rect);
            selectedCard.SetCardLocalPosition(selectedCard.GetCardStartPosition(), false, 0);
        }
    }
    /// <summary>
    /// Finishes ResetUseCard: hides the loading panel and clears the selection fields apart from
    /// draggingCardTarget.
    /// </summary>
    public void ResetUseCardOnComplete() {
        selectedCard.SetCardNameState(false);
        ui_Manager.loading_Gui.SetPanel(false);
        ui_Manager.loading_Gui.thisCanvasGroup.alpha = 1f;

        SetDeckState(DeckState.SetSelectedCard);
        selectedCard = null;
        mightBeChangedCard = null;
        draggingCard = null;
    }
    /// <summary>
    /// Cycles the sort mode RarityAscending -&gt; RarityDescending -&gt; EnergyCost -&gt; RarityAscending. It does
    /// not re-sort on its own.
    /// </summary>
    public void OrderByCardsChange() {
        if (orderBy == OrderBy.RarityAscending) {
            orderBy = OrderBy.RarityDescending;
        }
        else if (orderBy == OrderBy.RarityDescending) {
            orderBy = OrderBy.EnergyCost;
        }
        else if (orderBy == OrderBy.EnergyCost) {
            orderBy = OrderBy.RarityAscending;
        }
    }
    /// <summary>
    /// Sorts only the available and locked lists by the current mode. Ties keep their previous
    /// order because LINQ OrderBy is stable; the deck list keeps its slot order.
    /// </summary>
    public void OrderByCards() {
        if (orderBy == OrderBy.RarityAscending) {
            CardsNotBeingUsed = CardsNotBeingUsed
                .OrderBy(x => x.rarity)
                .ThenBy(x => x.energyCost)
                .ToList();

            CardsLocked = CardsLocked
                .OrderBy(x => x.rarity)
                .ThenBy(x => x.energyCost)
                .ToList();
        }
        else if (orderBy == OrderBy.RarityDescending) {
            CardsNotBeingUsed = CardsNotBeingUsed
                .OrderByDescending(x => x.rarity)
                .ThenBy(x => x.energyCost)
                .ToList();

            CardsLocked = CardsLocked
                .OrderByDescending(x => x.rarity)
                .ThenBy(x => x.energyCost)
                .ToList();
        }
        else if (orderBy == OrderBy.EnergyCost) {
            CardsNotBeingUsed = CardsNotBeingUsed
                .OrderBy(x => x.energyCost)
                .ThenBy(x => x.rarity)
                .ToList();

            CardsLocked = CardsLocked
                .OrderBy(x => x.energyCost)
                .ThenBy(x => x.rarity)
                .ToList();
        }
    }

    /// <summary>
    /// Reparents each card in the list to the given container.
    /// </summary>
    public void SetCardsBeingUsedParent(RectTransform tempRect) {
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            CardsBeingUsed[i].SetCardParent(tempRect);
        }
    }
    public void SetCardsNotBeingUsedParent(RectTransform tempRect) {
        for (int i = 0, iMax = CardsNotBeingUsed.Count; i < iMax; ++i) {
            CardsNotBeingUsed[i].SetCardParent(tempRect);
        }
    }
    public void SetCardsLockedParent(RectTransform tempRect) {
        for (int i = 0, iMax = CardsLocked.Count; i < iMax; ++i) {
            CardsLocked[i].SetCardParent(tempRect);
        }
    }
    /// <summary>
    /// Starts the per-card use-state tween on every deck card while a card is in use;
    /// PauseUseStateTween stops it again when use mode ends.
    /// </summary>
    public void PlayUseStateTween() {
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            CardsBeingUsed[i].PlayUseStateTween();
        }
    }
    public void PauseUseStateTween() {
        for (int i = 0, iMax = CardsBeingUsed.Count; i < iMax; ++i) {
            CardsBeingUsed[i].PauseUseStateTween();
        }
    }

    public void Sort() {

    }
    void SortAscending() {

    }
    void SortDescending() {

    }
}
