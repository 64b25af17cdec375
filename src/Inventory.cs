/*
 * Lists the cards a player owns as CardInfo records in a Unity asset, found by ItemId. An unknown
 * id gives a new empty CardInfo rather than null.
 */
using EpicSim3.Battle;
using My_General;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Inventory", menuName = "EpicBattleSim/Inventory", order = 1)]
public class InventoryLists : ScriptableObject
{
    public List<CardInfo> AllCards = new List<CardInfo>();

    public CardInfo RetCard(string cardId)
    {
        int cardPlace = AllCards.FindIndex((CardInfo card) => { return card.ItemId == cardId; });
        if (cardPlace != -1)
        {
            return AllCards[cardPlace];
        }

        return new CardInfo();
    }

    public bool HasCard(string cardId)
    {
        int cardPlace = AllCards.FindIndex((CardInfo card) => { return card.ItemId == cardId; });
        if (cardPlace != -1)
        {
            return true;
        }

        return false;
    }
}

[Serializable]
public class CardInfo
{
    public string ItemId;
    public string InstanceId;
    /// <summary>
    /// Copy count for this card; ConsumeItem in PlayerStats adds one for each copy earned.
    /// </summary>
    public int Ammount;
    public int Level = 1;

    public Card Card;
}
