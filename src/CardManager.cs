/*
 * Fills the in-game card bar from the player's selected deck each time a room is joined. JoinRoom
 * walks the deck and the DeckUI image slots by the same index, giving each slot a sprite and, for
 * cards with a resource object, wiring the matching CardSoldier with its soldier prefab, energy
 * cost and level. Slots past the end of the deck are locked and emptied.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CardManager : MonoBehaviour
{
    public static CardManager Instance;

    /// <summary>
    /// Matched by index to DeckUI.CardsImages; the second loop in JoinRoom reads Cards[i] for every
    /// image slot, so this list needs at least as many entries as there are images.
    /// </summary>
    public List<CardSoldier> Cards = new List<CardSoldier>();

    public InGameDeck_Gui DeckUI;

    Deck_Manager deckManag;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        // Removed before it is added, so a disable/enable cycle keeps one JoinRoom handler; it is
        // dropped on destroy.
        My_Network.NetworkManager.OnRoomJoined -= JoinRoom;
        My_Network.NetworkManager.OnRoomJoined += JoinRoom;

        // Both references are read from Ui_Manager.Instance on every enable, so Ui_Manager must
        // already exist by then.
        DeckUI = Ui_Manager.Instance.inGameDeck_Gui;

        deckManag = Ui_Manager.Instance.deck_Manager;
    }

    void OnDestroy()
    {
        My_Network.NetworkManager.OnRoomJoined -= JoinRoom;
    }


    void JoinRoom()
    {
        Ui_Manager.Instance.ResetInGameDeck();

        // Clears any soldier or card still selected from an earlier match before the slots are
        // rebuilt.
        SpawnManager.Instance.SelectedSoldier = null;
        SpawnManager.Instance.SelectedCard = new CardInfo();

        for (int i = 0; i < PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Count; i++)
        {
            // Deck cards beyond the number of image slots are skipped; with 10 cards and 8 images,
            // cards 8 and 9 are never shown.
            if (DeckUI.CardsImages.Count > i)
            {
                DeckUI.CardsImages[i].sprite = deckManag.RetCardSprite(PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards[i].itemId) ?? DeckUI.locked_Card;

                Card ThisDeckCard = PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards[i];

                GameObject obj = ThisDeckCard.ResourceObject;
                // A card with no resource object gets its sprite, but its CardSoldier is left as
                // it was.
                if (obj != null)
                {
                    Cards[i].EnergyBackground.enabled = false;
                    Cards[i].EnergyCountdown.enabled = false;
                    Cards[i].GetComponent<Toggle>().isOn = false;

                    CardSoldier ThisCardSoldier = Cards[i];

                    Cards[i].GetComponent<Toggle>().targetGraphic = DeckUI.CardsImages[i];
                    DeckUI.CardsImages[i].raycastTarget = true;

                    if (ThisCardSoldier != null)
                    {
                        ThisCardSoldier.SoldierObj = obj;

                        if (ThisCardSoldier.SoldierObj.GetComponent<AiSpawnController>())
                        {
                            // int.Parse throws on a non-numeric Cost, which ends JoinRoom for this
                            // slot and every later one.
                            ThisCardSoldier.SoldierObj.GetComponent<AiSpawnController>().EnergyCost = int.Parse(ThisDeckCard.DataValue("Cost", "2"));
                            Cards[i].EnergyText.text = ThisDeckCard.DataValue("Cost", "2");

                            ThisCardSoldier.SoldierObj.GetComponent<AiSpawnController>().Level = PlayerInfos.Instance.MyCards.RetCard(ThisDeckCard.itemId).Level; 
                            My_General.GeneralCalls.ActivateItem(Cards[i].EnergyHolder);
                        }

                        ThisCardSoldier.CardLevel = PlayerInfos.Instance.MyCards.RetCard(ThisDeckCard.itemId).Level;
                        ThisCardSoldier.ItemId = ThisDeckCard.itemId;
                    }
                }
            }
        }

        // Starts where the deck ends: 6 cards and 8 images lock slots 6 and 7, while a deck at
        // least as long as the images runs this zero times.
        for (int i = PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Count; i < DeckUI.CardsImages.Count; i++)
        {
            My_General.GeneralCalls.DeactivateItem(Cards[i].EnergyHolder);
            Cards[i].EnergyBackground.enabled = false;
            Cards[i].EnergyCountdown.enabled = false;
            Cards[i].GetComponent<Toggle>().isOn = false;

            DeckUI.CardsImages[i].sprite = DeckUI.locked_Card;

            // Here the CardSoldier is taken from the image object, not from Cards[i].
            CardSoldier ThisCardSoldier = DeckUI.CardsImages[i].GetComponent<CardSoldier>();
            if (ThisCardSoldier != null)
            {
                ThisCardSoldier.SoldierObj = null;
            }
        }
    }
}
