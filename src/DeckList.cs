/*
 * Stores the player's decks in a Unity asset as a list of Deck objects plus an integer
 * SelectedDeck. A deck can report whether it holds a card, matched by itemId.
 */
using My_General;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Deck", menuName = "EpicBattleSim/DeckList", order = 1)]
public class DeckList : ScriptableObject
{
    public int SelectedDeck = 0;
    public List<Deck> AllDecks = new List<Deck>();
}

[Serializable]
public class Deck
{
    public List<Card> AllCards = new List<Card>();

    public bool IsCardInDeck(string CardId)
    {
        int cardPlace = AllCards.FindIndex((Card card) => { return card.itemId == CardId; });
        if(cardPlace == -1)
        {
            return false;
        }
        return true;
    }

}
