/*
 * Binds one card UI object to its PlayerInfos data and to the shared Deck_Manager and Ui_Manager,
 * and handles its selection, dragging and display. InitValues must run first: it looks the card
 * up, caches children by fixed index, sizes the rect, wires the click and fills the text and
 * images. Clicks and pointer-ups are routed by Deck_Manager.deckState to private handlers. These
 * set selectedCard, mightBeChangedCard or the drag fields and call AddCardToDeck, ResetUseCard or
 * SwapCardsOnDeck. The display getters derive the level label and next-level progress from the
 * owned CardInfo, and they also show or hide the arrow and amount background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Globalization;


[System.Serializable]
public class Card_Values
{
    // strings -----------------------------------------------
    [Header ("Values")]
    public string cardName = string.Empty;
    public string cardDescription = string.Empty;

    // Enums -------------------------------------------------
    public State state;
    /// <summary>
    /// Filled in InitValues by casting the catalog's numeric "Rarity" value to this enum.
    /// SetCardValuesOnce uses it to pick the level text color and background, and GetRarity returns
    /// its name.
    /// </summary>
    public Rarity rarity;

    // Other variables ---------------------------------------
    public string cardID;
    /// <summary>
    /// Found by tag in InitValues. The click, drag and display methods below dereference ui_Manager
    /// or deck_Manager, so calling them before InitValues throws.
    /// </summary>
    private Ui_Manager ui_Manager;
    private Deck_Manager deck_Manager;
    private DragCard dragCard;

    // GameObject variables ----------------------------------
    public GameObject card_GO; // Key
    private RectTransform card_Rect; // Key
    private CanvasGroup card_Group; // Key
    private Button card_Btn; // Key

    [HideInInspector]
    public CanvasGroup thisGroup;
    [HideInInspector]
    public GameObject cardAmountBG_GO;
    [HideInInspector]
    public GameObject cardEnergyCostBG_GO;
    [HideInInspector]
    public GameObject arrow_GO;
    [HideInInspector]
    public Image card_Img;
    [HideInInspector]
    public Image cardAmount_Img;
    [HideInInspector]
    public Image cardLevelBackground_Img;
    [HideInInspector]
    public Text cardName_Txt;
    [HideInInspector]
    public Text cardLevel_Txt;
    [HideInInspector]
    public Text cardEnergyCost_Txt;
    [HideInInspector]
    public Text cardAmount_Txt;
    /// <summary>
    /// DOTweenAnimation on the card's root object; PlayUseStateTween and PauseUseStateTween drive
    /// its tween directly.
    /// </summary>
    private DOTweenAnimation useState_Tween;


    // int variables -----------------------------------------
    public int energyCost;

    // float variables ---------------------------------------
    public float damage;
    /// <summary>
    /// damagePerSecond and the stat fields around it stay at zero until SetCardStats parses them.
    /// </summary>
    public float damagePerSecond;
    public float health;
    public float hitSpeed;
    public float speed;
    public float range;

    // RectTransform variables -------------------------------
    private RectTransform info_Rect;
    /// <summary>
    /// use_Rect (child 6) and info_Rect (child 5) serve only as position markers: SetSelectedCard
    /// moves the shared use and info buttons onto their world positions.
    /// </summary>
    private RectTransform use_Rect;

    // Vector3 variables -------------------------------------
    private Vector3 startPosition; // Key

    // My Other Scripts --------------------------------------
    private Card MyCard; // Key

    // Methods -----------------------------------------------

    /// <summary>
    /// Initialize its values.
    /// </summary>
    /// <param name="tempCard"></param>
    public void InitValues (GameObject tempCard, float sizeX, float sizeY)
    {
        // Static card data comes from the AllCards catalog by cardID, which must already be set.
        // int.Parse throws a FormatException if the stored "Rarity" value is not a whole number.
        MyCard = PlayerInfos.Instance.AllCards.RetCard(cardID);
        cardName = MyCard.TheName;
        rarity = (Rarity)int.Parse(MyCard.DataValue ("Rarity", string.Empty));
        // GameObject.FindWithTag returns null when no active object has the tag, and the chained
        // GetComponent call then throws, so both tagged managers must exist in the scene.
        ui_Manager = GameObject.FindWithTag ("Ui_Manager").GetComponent<Ui_Manager>();
        deck_Manager = GameObject.FindWithTag ("Deck_Manager").GetComponent<Deck_Manager>();
        
        dragCard = tempCard.GetComponent<DragCard>();
        card_GO = tempCard;
        card_Rect = tempCard.GetComponent<RectTransform>();
        card_Group = tempCard.GetComponent<CanvasGroup>();
        card_Btn = tempCard.GetComponent<Button>();

        thisGroup = tempCard.transform.GetComponent<CanvasGroup>();
        thisGroup = tempCard.transform.GetComponent<CanvasGroup>();
        // Fixed child layout: 0 is the amount background (fill image at 0/0, text at 0/1), 1 the
        // card image, 2 the name text, 3 the level background with its text, 4 the energy cost
        // background with its text, 5 the info marker, 6 the use marker and 7 the arrow.
        // Reordering the card object's children breaks these lookups.
        cardAmountBG_GO = tempCard.transform.GetChild(0).gameObject;
        cardEnergyCostBG_GO = tempCard.transform.GetChild(4).gameObject;
        arrow_GO = tempCard.transform.GetChild(7).gameObject;
        card_Img = tempCard.transform.GetChild(1).GetComponent<Image>();
        cardAmount_Img = tempCard.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        cardLevelBackground_Img = tempCard.transform.GetChild (3).GetComponent<Image> ();
        cardName_Txt = tempCard.transform.GetChild(2).GetComponent<Text>();
        cardLevel_Txt = tempCard.transform.GetChild(3).GetChild(0).GetComponent<Text>();
        cardEnergyCost_Txt = tempCard.transform.GetChild(4).GetChild(0).GetComponent<Text>();
        cardAmount_Txt = tempCard.transform.GetChild(0).GetChild(1).GetComponent<Text>();
        info_Rect = tempCard.transform.GetChild(5).GetComponent<RectTransform>();
        use_Rect = tempCard.transform.GetChild(6).GetComponent<RectTransform>();

        useState_Tween = tempCard.GetComponent<DOTweenAnimation> ();

        // Sets the rect's width and height to the given sizes while keeping its current anchors.
        card_Rect.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, sizeX);
        card_Rect.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, sizeY);
        // Each InitValues call adds one more listener, so calling it again on the same object
        // makes one click run CardLogicButton more than once.
        card_Btn.onClick.AddListener ( () =>
        {
            // Select!--------------------
            CardLogicButton();
        });
        // DragCard receives this instance before the displayed values are filled in.
        dragCard.InitCardValue (this);
        
        // SetCardValues refreshes the level and amount display, and SetCardValuesOnce sets the
        // name, cost, rarity colors and sprite. Both rely on MyCard, deck_Manager and the cached
        // children assigned above.
        SetCardValues();
        SetCardValuesOnce();
    }

    /// <summary>
    /// Sets its RectTransform parent.
    /// </summary>
    /// <param name="tempParent"></param>
    public void SetCardParent(Transform tempParent)
    {
        // worldPositionStays is true, so the card keeps its on-screen position and only its local
        // position changes under the new parent.
        card_Rect.SetParent (tempParent,true);
    }

    /// <summary>
    /// Sets its RectTransform position.
    /// </summary>
    /// <param name="tempPos"></param>
    /// <param name="animate"></param>
    /// <param name="duration"></param>
    public void SetCardLocalPosition (Vector3 tempPos,bool animate,float duration)
    {
        if (animate)
        {
            // Killing running tweens first keeps an earlier move from still pulling the card
            // toward an old target while the new one runs.
            card_Rect.DOKill();
            // Animate!--------------------
            card_Rect.DOLocalMove (tempPos,duration).SetEase (Ease.InOutQuad);
        }
        else
        {
            card_Rect.localPosition = tempPos;
        }
    }

    /// <summary>
    /// Stores the position that SetDraggingBeingUsedCard animates back to when a drag ends outside
    /// the deck. It stays Vector3.zero until this is called.
    /// </summary>
    public void SetStartPosition (Vector3 tempPos)
    {
        startPosition = tempPos;    
    }

    public void SetCanvasGroup (bool animate ,float duration, float delay)
    {
        // Alpha drops to zero on both paths. With animate it fades back to 1 over duration after
        // delay; otherwise it is set straight back to 1 in the same call.
        card_Group.alpha = 0;
        if (animate)
        {
            card_Group.DOKill();
            card_Group.DOFade (1,duration).SetEase (Ease.InOutQuad).SetDelay (delay);

        }
        else
        {
            card_Group.alpha = 1;
        }
        
    }

    public RectTransform GetCardRect()
    {
        return card_Rect;
    }

    public Vector3 GetCardPosition()
    {
        // World position, unlike GetCardLocalPosition, which is relative to the current parent.
        return card_Rect.position;
    }

    public Vector3 GetCardLocalPosition()
    {
        return card_Rect.localPosition;
    }

    public Vector3 GetCardStartPosition()
    {
        return startPosition;
    }

    /// <summary>
    /// Click handling depends on the deck state. In SetSelectedCard a click selects this card. In
    /// CheckSelectedCard a second click on the same card resets the selection, and a click on
    /// another card selects that one instead. Other states ignore clicks.
    /// </summary>
    public void CardLogicButton ()
    {   
        switch (deck_Manager.deckState)
        {
            case DeckState.SetSelectedCard:
                SetSelectedCard(); 
                break;
            
            case DeckState.CheckSelectedCard:
                CheckSelectedCard();
                break;
        }        
    }
    
    /// <summary>
    /// Pointer-up handling for the in-use and dragging states; any other deck state does nothing.
    /// </summary>
    public void CardLogicOnPointerUp ()
    {
        switch (deck_Manager.deckState)
        {
            case DeckState.InUseSelectedCard:
                SetSelectedCardInUse(); 
            break;

            case DeckState.DraggingSelectedCard:
                SetDraggingSelectedCard();
            break;

            case DeckState.DraggingBeingUsedCard:
                SetDraggingBeingUsedCard();
            break;
        }
    }

    /// <summary>
    /// Selects this card: resets the shared buttons and swaps which card shows its name. It picks
    /// buttons by state, shows an upgrade sprite and coin cost when the owned copies suffice, moves
    /// the buttons onto this card and switches the deck to CheckSelectedCard.
    /// </summary>
    private void SetSelectedCard()
    {
        //Sets its values and animations
        ui_Manager.deck_Gui.info_Btn.gameObject.SetActive (false);
        ui_Manager.deck_Gui.use_Btn.gameObject.SetActive (false);
        // Resetting the buttons, info sprite and cost text first keeps the previous card's upgrade
        // look from carrying over; the code below turns back on only what applies to this card.
        ui_Manager.deck_Gui.info_Btn.image.sprite = ui_Manager.deck_Gui.info_SR;
        ui_Manager.deck_Gui.upgradeCost_Txt.text = string.Empty;
        // Card Rect stuff
        card_Rect.SetAsLastSibling();
        // Deck Manager Stuff
        if (deck_Manager.selectedCard != null)
        {   // Sets the formerly selectedCard name off
            // The old selection's name is hidden before selectedCard is overwritten below.
            deck_Manager.selectedCard.SetCardNameState (false);
        }

        // Owned-card data (level and copy count), separate from the catalog Card held in MyCard.
        CardInfo tempCard = PlayerInfos.Instance.MyCards.RetCard (cardID); // Key                    

        switch (state)
        {
            case State.isBeingUsed:
                deck_Manager.selectedCard = this;
                ui_Manager.deck_Gui.info_Btn.gameObject.SetActive (true); 
            break;

            case State.isNotBeingUsed:
                deck_Manager.selectedCard = this;
                ui_Manager.deck_Gui.info_Btn.gameObject.SetActive (true); 
                ui_Manager.deck_Gui.use_Btn.gameObject.SetActive (true);
            break;
            
            // A locked card clears the selection and shows neither button, and the final check
            // below then leaves its name hidden.
            case State.isLocked:
                deck_Manager.selectedCard = null; 
            break;
        }

        // If has a card then call the right info
        if (PlayerInfos.Instance && (PlayerInfos.Instance.MyCards.HasCard (tempCard.ItemId)))
        {
            int tempReqCounter = 0;

            // A rarity value of 1, 2 or 3 maps to an offset of 2, 5 or 8, and any other value
            // keeps 0. GetAmount and GetAmountText repeat the same mapping, so all three must
            // change together.
            if (tempCard.Card.DataValueNum("Rarity", 0)== 1)
            {
                tempReqCounter = 2;
            }
            else if (tempCard.Card.DataValueNum("Rarity", 0) == 2)
            {
                tempReqCounter = 5;
            }
            else if (tempCard.Card.DataValueNum("Rarity", 0) == 3)
            {
                tempReqCounter = 8;
            }
            // Change image if card has enough cards
            int tempLevelCounter = tempCard.Level - tempReqCounter;

            // An upgrade is offered when the level is at most the max level and the copies reach
            // the requirement for Level minus the offset. For example, rarity 2 at level 7 asks
            // AmmountNeededFoLevelUp(2), and 10 copies against a result of 10 qualify.
            if (tempCard.Level <= PlayerInfos.Instance.GetMaxLevel() && tempCard.Ammount >= PlayerInfos.Instance.AmmountNeededFoLevelUp (tempLevelCounter))
            {
                ui_Manager.deck_Gui.info_Btn.image.sprite = ui_Manager.deck_Gui.upgrade_SR;
                // The coin cost is looked up with the unadjusted level, and appending string.Empty
                // turns the number into text.
                ui_Manager.deck_Gui.upgradeCost_Txt.text = PlayerInfos.Instance.CoinsNeededFoLevelUp (tempCard.Level) + string.Empty; 
            }
        }
        
        // Set the info button parent to this card
        ui_Manager.deck_Gui.Set_Info_Use_Buttons_Parent (card_Rect);
        // The buttons are reparented to the card first, then placed at the world positions of its
        // info and use markers.
        ui_Manager.deck_Gui.info_Btn.GetComponent<RectTransform>().position = info_Rect.position;
        ui_Manager.deck_Gui.use_Btn.GetComponent<RectTransform>().position = use_Rect.position;
        // The ghost card takes this card's local position value as is, applied relative to the
        // ghost's own parent.
        ui_Manager.deck_Gui.ghostCard.localPosition = card_Rect.localPosition ;
        // Snaps Deck scrool to certain position
        deck_Manager.SnapDeckScrollOnUse();
        // Switching to CheckSelectedCard makes the next click on any card go through
        // CheckSelectedCard.
        deck_Manager.SetDeckState (DeckState.CheckSelectedCard);
        // Turn on the selectedCard Name
        if (deck_Manager.selectedCard != null){ SetCardNameState (true);}
    }
    
    /// <summary>
    /// Clicking the already selected card hands off to ResetUseCard; clicking another card selects
    /// it instead.
    /// </summary>
    private void CheckSelectedCard ()
    {
        if (deck_Manager.selectedCard == this)
        {
            deck_Manager.ResetUseCard();
        }
        else
        {
            SetSelectedCard();
        }
    }

    /// <summary>
    /// Pointer-up in InUseSelectedCard. A card already in the deck becomes mightBeChangedCard and
    /// AddCardToDeck runs, a card not in the deck resets the use state, and a locked card does
    /// nothing.
    /// </summary>
    private void SetSelectedCardInUse ()
    {
        //Sets its values and animations
        switch (state)
        {
            case State.isBeingUsed:
                deck_Manager.mightBeChangedCard = this;
                deck_Manager.AddCardToDeck();
            break;

            case State.isNotBeingUsed:
                deck_Manager.ResetUseCard();
            break;
        } 
    }

    /// <summary>
    /// Ends a drag of the selected card: released inside the deck area it is added, otherwise the
    /// use state resets.
    /// </summary>
    private void SetDraggingSelectedCard ()
    {
        if (deck_Manager.isInside)
        {
            deck_Manager.AddCardToDeck();
        }
        else
        {
            deck_Manager.ResetUseCard();
        }
    }

    /// <summary>
    /// Ends a drag of a card that is already in the deck. Inside the deck, the kind of card it is
    /// over decides the outcome: the selected card or another in-use card.
    /// </summary>
    private void SetDraggingBeingUsedCard ()
    {
        if (deck_Manager.isInside)
        {
            switch (deck_Manager.cardIsInside)
            {
            case CardIsInside.SelectedCard:
                // Pausing the selected card's tween also resets its rotation and scale before it
                // is swapped in for this card.
                deck_Manager.selectedCard.PauseUseStateTween();
                deck_Manager.mightBeChangedCard = this;
                deck_Manager.AddCardToDeck();
            break;
            
            case CardIsInside.BeingUsedCard:
                // Dropping onto another in-use card swaps the two cards in the deck.
                deck_Manager.SwapCardsOnDeck();
            break;
            }      
        }
        else
        {
            // Released outside the deck: the drag references are cleared, the state returns to
            // InUseSelectedCard and the card eases back to startPosition over 0.2 seconds.
            deck_Manager.mightBeChangedCard = null;
            deck_Manager.draggingCard = null;
            deck_Manager.draggingCardTarget = null;
            deck_Manager.SetDeckState (DeckState.InUseSelectedCard);
            SetCardLocalPosition (startPosition,true,0.2f);        
        }
    }

    public void PlayUseStateTween ()
    {
        // Plays the tween held by the card's DOTweenAnimation.
        useState_Tween.tween.Play();
    }

    public void PauseUseStateTween ()
    {
        // After pausing, rotation and scale are set back to identity and one, so the card does not
        // keep whatever rotation or scale it had at that moment.
        useState_Tween.tween.Pause();
        card_Rect.rotation = Quaternion.identity;
        card_Rect.localScale = Vector3.one;
    }

    /// <summary>
    /// Sets its values, it should consistently update.
    /// </summary>
    public void SetCardValues ()
    {
        // Each getter also shows or hides the amount background and arrow. They run in this order,
        // so GetAmount has the last say over the arrow.
        cardLevel_Txt.text = GetLevel();
        cardAmount_Txt.text = GetAmountText();
        cardAmount_Img.fillAmount = GetAmount();
    }

    public void SetCardValuesOnce ()
    {
        // The description comes from the AllCards catalog, while the cost is parsed from MyCard;
        // int.Parse throws if "Cost" is not a whole number.
        cardDescription = PlayerInfos.Instance.AllCards.RetCard (cardID).Description;
        energyCost = int.Parse(MyCard.DataValue ("Cost", string.Empty));

        cardName_Txt.text = cardName;
        // The name text is hidden here and shown through SetCardNameState only while the card is
        // selected.
        cardName_Txt.gameObject.SetActive (false);
        cardEnergyCost_Txt.text = energyCost + string.Empty;
        // Set colors and backgrounds-------------------
        if (rarity == Rarity.Common)
        {
            cardLevel_Txt.color = deck_Manager.LevelCommon_Color;
            cardLevelBackground_Img.sprite = deck_Manager.levelBackground_Common;
        }
        else if (rarity == Rarity.Rare)
        {
            cardLevel_Txt.color = deck_Manager.LevelRare_Color;
            cardLevelBackground_Img.sprite = deck_Manager.levelBackground_Rare;
        }
        else if (rarity == Rarity.Legendary)
        {
            cardLevel_Txt.color = deck_Manager.LevelLegendary_Color;
            cardLevelBackground_Img.sprite = deck_Manager.levelBackground_Legendary;
        }

        // Hero is checked on its own after the chain. A rarity that none of the four cases match
        // keeps the level text's existing color and background sprite.
        if (rarity == Rarity.Hero)
        {
            cardLevel_Txt.color = deck_Manager.LevelHero_Color;
            cardLevelBackground_Img.sprite = deck_Manager.levelBackground_Hero;
        }
        // Sets Image-----------------------------------
        for (int i = 0, j = deck_Manager.CardsSprites.Length; i < j; i++)
        {
            // The loop does not stop at a match, so if several entries share the ID, the last
            // one's sprite is used. With no match, the image keeps its current sprite.
            if (cardID == deck_Manager.CardsSprites[i].cardID)
            {
                card_Img.sprite = deck_Manager.CardsSprites[i].cardSprite;
            }
        }
    }

    /// <summary>
    /// Sets the cardName GameObject's state
    /// </summary>
    /// <param name="state"></param>
    public void SetCardNameState (bool state)
    {
        // The null check lets this run on a card whose cardName_Txt has not been assigned by
        // InitValues yet.
        if (cardName_Txt != null){ cardName_Txt.gameObject.SetActive (state);}
    }

    public void SetCardStats ()
    {
        // Invariant culture makes a value like "1.5" parse the same on devices whose locale uses a
        // comma as the decimal separator. The owned card is looked up again for each stat.
        float tempDamge = float.Parse(PlayerInfos.Instance.MyCards.RetCard (cardID).Card.DataValue ("Damage", string.Empty), CultureInfo.InvariantCulture);
        float tempHealth = float.Parse(PlayerInfos.Instance.MyCards.RetCard (cardID).Card.DataValue ("Health", string.Empty), CultureInfo.InvariantCulture);
        float tempHitSpeed = float.Parse(PlayerInfos.Instance.MyCards.RetCard (cardID).Card.DataValue ("Delay", string.Empty), CultureInfo.InvariantCulture);
        float tempSpeed = float.Parse(PlayerInfos.Instance.MyCards.RetCard (cardID).Card.DataValue ("Speed", string.Empty), CultureInfo.InvariantCulture);
        float tempRange = float.Parse(PlayerInfos.Instance.MyCards.RetCard (cardID).Card.DataValue ("Range", string.Empty), CultureInfo.InvariantCulture);
        // Set the values
        float tempDamagePerSecond = tempDamge/tempHitSpeed;
        // Damage per second is damage divided by the Delay value; for example, damage 100 with
        // delay 1.25 gives 80.
        damage = tempDamge;
        damagePerSecond = tempDamagePerSecond;
        health = tempHealth;
        hitSpeed = tempHitSpeed;
        speed = tempSpeed;
        range = tempRange;
    }

    /// <summary>
    /// Sets the card's look from its state. Owned states show at full alpha with the cost and level
    /// backgrounds. A locked card shows at half alpha with those backgrounds and the arrow hidden.
    /// </summary>
    public void SetCardComponentsBasedOnState ()
    {
        switch (state)
        {
            case State.isBeingUsed: // State #1
            case State.isNotBeingUsed:
                // Set sprites --------------------------
                thisGroup.alpha = 1;
                CardInfo tempCard = PlayerInfos.Instance.MyCards.RetCard (cardID);

                // The arrow and amount background are shown only while the level is at most the
                // max level, matching GetLevel, which labels a card above it as MAX LEVEL.
                if (tempCard.Level <= PlayerInfos.Instance.GetMaxLevel())
                {
                    My_General.GeneralCalls.ActivateItem (arrow_GO);                    
                    My_General.GeneralCalls.ActivateItem (cardAmountBG_GO);                    
                }
                else
                {
                    My_General.GeneralCalls.DeactivateItem (cardAmountBG_GO);                    
                    My_General.GeneralCalls.DeactivateItem (arrow_GO);                    
                }

                cardEnergyCostBG_GO.SetActive (true);
                cardLevelBackground_Img.gameObject.SetActive (true);
            break;

            case State.isLocked:  // State #2 
                thisGroup.alpha = .5f;
                cardAmountBG_GO.SetActive (false);
                cardEnergyCostBG_GO.SetActive (false);
                cardLevelBackground_Img.gameObject.SetActive (false);
                arrow_GO.SetActive (false);
            break;
        }
    }

    public Sprite GetSprite ()
    {
        return card_Img.sprite;
    }

    /// <summary>
    /// Returns the progress fill toward the next level, from 0 upward.
    /// </summary>
    public float GetAmount()
    {
        if (PlayerInfos.Instance)
        {
            if (PlayerInfos.Instance.MyCards.HasCard (cardID))
            {
                CardInfo tempCard = PlayerInfos.Instance.MyCards.RetCard (cardID);

                if (tempCard.Level <= PlayerInfos.Instance.GetMaxLevel())
                {
                    My_General.GeneralCalls.ActivateItem (arrow_GO);

                    int tempReqCounter = 0;

                    if (tempCard.Card.DataValueNum("Rarity", 0)== 1)
                    {
                        tempReqCounter = 2;
                    }
                    else if (tempCard.Card.DataValueNum("Rarity", 0) == 2)
                    {
                        tempReqCounter = 5;
                    }
                    else if (tempCard.Card.DataValueNum("Rarity", 0) == 3)
                    {
                        tempReqCounter = 8;
                    }
                    int tempLevelCounter = tempCard.Level - tempReqCounter;

                    // The float cast avoids integer division, so 3 copies against a requirement of
                    // 10 give 0.3. The value is not capped here, but Image.fillAmount clamps it to
                    // 0-1 when SetCardValues assigns it.
                    return (float) tempCard.Ammount / PlayerInfos.Instance.AmmountNeededFoLevelUp (tempLevelCounter);
                }
            }
        }
        // Reached when PlayerInfos is absent, the card is not owned or its level is above the max.
        // In each case the arrow is hidden and the fill is 0.
        My_General.GeneralCalls.DeactivateItem (arrow_GO);
        return 0;
    }

    public string GetName()
    {
        return cardName;        
    }

    public string GetRarity()
    {
        // Returns the enum member name, not the numeric catalog value.
        return rarity.ToString();
    }

    public string GetDescription()
    {
        return cardDescription;
    }

    public string GetLevel ()
    {
        CardInfo tempCard = PlayerInfos.Instance.MyCards.RetCard (cardID);
        // Levels below 1 are shown as 1, so Level 0 reads "LEVEL : 1".
        int tempLvl = Mathf.Max (1, tempCard.Level);

        // Above the max level the label reads "MAX LEVEL" and the amount background and arrow are
        // hidden; otherwise both are shown.
        if (tempLvl > PlayerInfos.Instance.GetMaxLevel())
        {
            My_General.GeneralCalls.DeactivateItem (cardAmountBG_GO);
            My_General.GeneralCalls.DeactivateItem (arrow_GO);
            return "MAX LEVEL" ;
        }
        else
        {
            My_General.GeneralCalls.ActivateItem (cardAmountBG_GO);
            My_General.GeneralCalls.ActivateItem (arrow_GO);
            return "LEVEL : " + Mathf.Max (1, tempCard.Level);
        }
    }

    public string GetAmountText ()
    {
        if (PlayerInfos.Instance)
        {
            if (PlayerInfos.Instance.MyCards.HasCard (cardID))
            {
                CardInfo tempCard = PlayerInfos.Instance.MyCards.RetCard (cardID);

                int tempReqCounter = 0;

                if (tempCard.Card.DataValueNum("Rarity", 0)== 1)
                {
                    tempReqCounter = 2;
                }
                else if (tempCard.Card.DataValueNum("Rarity", 0) == 2)
                {
                    tempReqCounter = 5;
                }
                else if (tempCard.Card.DataValueNum("Rarity", 0) == 3)
                {
                    tempReqCounter = 8;
                }
                // Bottom bar text
                int tempLevelCounter = tempCard.Level - tempReqCounter;

                if (tempCard.Level <= PlayerInfos.Instance.GetMaxLevel())
                {
                    My_General.GeneralCalls.ActivateItem (cardAmountBG_GO);
                    My_General.GeneralCalls.ActivateItem (arrow_GO);
                    // Uses the same offset mapping and level check as GetAmount; for example, 3
                    // owned copies against a requirement of 10 yield "3/10".
                    return tempCard.Ammount + "/" + PlayerInfos.Instance.AmmountNeededFoLevelUp (tempLevelCounter).ToString();
                }
                else
                {
                    My_General.GeneralCalls.DeactivateItem (cardAmountBG_GO);
                    My_General.GeneralCalls.DeactivateItem (arrow_GO);
                    return string.Empty;
                }
            }
            // An unowned card, or a missing PlayerInfos below, gives an empty string and leaves
            // the amount text blank.
            return string.Empty;
        }
        return string.Empty;
    }

}
