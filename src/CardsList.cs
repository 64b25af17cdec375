/*
 * Holds the game's card catalog as a Unity asset and answers lookups by id. CardsList keeps four
 * lists (cards, summons, abilities and feats). Each Has and Ret method scans its list in order and
 * takes the first entry whose id matches exactly. Card and Summon keep their extra properties as
 * name/value string pairs in CardInfos, which DataValue reads and DataValueNum parses as numbers.
 * Ability and Feat pair an id and a name with a data object.
 */
using EpicSim3.Battle;
using My_General;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[CreateAssetMenu(fileName = "Cards", menuName = "EpicBattleSim/Cards", order = 1)]
public class CardsList : ScriptableObject
{
    public List<Card> AllCards = new List<Card>();
    public List<Summon> AllSummons = new List<Summon>();
    public List<Ability> Abilities = new List<Ability>();
    public List<Feat> Feats = new List<Feat>();

    /// <summary>
    /// Returns the description of the first card with this itemId, or an empty string when no card
    /// matches.
    /// </summary>
    public string GetCardsDescription(string cardId)
    {
        int cardPlace = AllCards.FindIndex((Card card) => { return card.itemId == cardId; });
        if (cardPlace != -1)
        {
            return AllCards[cardPlace].Description;
        }
        else
            return string.Empty;
    }

    public bool HasCard(string cardId)
    {
        if (AllCards.FindIndex((Card card) => { return card.itemId == cardId; }) == -1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// A missing id yields a new default Card rather than null, and that object is not added to
    /// AllCards. Callers that must tell a missing card apart from a real one should call HasCard
    /// first.
    /// </summary>
    public Card RetCard(string cardId)
    {
        int cardPlace = AllCards.FindIndex((Card card) => { return card.itemId == cardId; });
        if (cardPlace != -1)
        {
            return AllCards[cardPlace];
        }

        return new Card();
    }

    public bool HasAbility(string abilityId)
    {
        if (Abilities.FindIndex((Ability ability) => { return ability.Id == abilityId; }) == -1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Works like RetCard: an unknown id gives a new default Ability rather than null.
    /// </summary>
    public Ability RetAbility(string abilityId)
    {
        int cardPlace = Abilities.FindIndex((Ability ability) => { return ability.Id == abilityId; });
        if (cardPlace != -1)
        {
            return Abilities[cardPlace];
        }

        return new Ability();
    }

    public bool HasFeat(string featId)
    {
        if (Feats.FindIndex((Feat feat) => { return feat.Id == featId; }) == -1)
            return false;
        else
            return true;
    }

    public Feat RetFeat(string featId)
    {
        int cardPlace = Feats.FindIndex((Feat feat) => { return feat.Id == featId; });
        if (cardPlace != -1)
        {
            return Feats[cardPlace];
        }

        return new Feat();
    }

    /// <summary>
    /// Summons are matched on itemId, and an unknown id returns a new default Summon.
    /// </summary>
    public Summon RetSummon(string summonId)
    {
        int cardPlace = AllSummons.FindIndex((Summon summon) => { return summon.itemId == summonId; });
        if (cardPlace != -1)
        {
            return AllSummons[cardPlace];
        }

        return new Summon();
    }
}

[Serializable]
public class Card
{
    public string Description = string.Empty;
    public string TheName;
    public string itemId;
    public GameObject ResourceObject;
    /// <summary>
    /// Name/value pairs are looked up by DataName; when two entries share a name, only the first
    /// counts.
    /// </summary>
    public List<Data> CardInfos = new List<Data>();

    public string DataValue(string dataName, string defaultValue = "")
    {
        int cardPlace = CardInfos.FindIndex((Data theCard) => { return theCard.DataName == dataName; });
        if (cardPlace != -1)
        {
            return CardInfos[cardPlace].DataValue;
        }
        return defaultValue;
    }

    /// <summary>
    /// Parses with the invariant culture, so "2.5" reads as 2.5 on any device. A card whose Rarity
    /// entry is "3" gives 3 for DataValueNum("Rarity"). A missing entry, or text such as "abc",
    /// gives defaultValue.
    /// </summary>
    public float DataValueNum(string dataName, float defaultValue = 0)
    {
        float tempNum = defaultValue;
        int cardPlace = CardInfos.FindIndex((Data theCard) => { return theCard.DataName == dataName; });
        if (cardPlace != -1)
        {
            // TryParse writes 0 to tempNum when it fails, so the default has to be restored
            // afterwards.
            if (!float.TryParse(CardInfos[cardPlace].DataValue, NumberStyles.Float, CultureInfo.InvariantCulture, out tempNum))
                tempNum = defaultValue;
        }
        return tempNum;
    }
}

[Serializable]
public class Summon
{
    public string TheName;
    public string itemId;
    public List<Data> CardInfos = new List<Data>();

    public string DataValue(string dataName, string defaultValue = "")
    {
        int cardPlace = CardInfos.FindIndex((Data theCard) => { return theCard.DataName == dataName; });
        if (cardPlace != -1)
        {
            return CardInfos[cardPlace].DataValue;
        }
        return defaultValue;
    }
}

[Serializable]
public class Data
{
    public string DataName = string.Empty;
    public string DataValue = string.Empty;
}

[Serializable]
public class Ability
{
    public string Id = string.Empty;
    public string Name = string.Empty;
    public AbilityData Data;
}

[Serializable]
public class Feat
{
    public string Id = string.Empty;
    public string Name = string.Empty;
    public FeatData Data;
}
