/*
 * Turns PlayFab inventory and item-grant results into the local PlayerInfos model. Cards get
 * levels by rarity and crates get unlock data and a chest place; any value missing on the server
 * is queued back with "UpdateUserInventoryItem" calls. GotInventory is the full load path: it
 * rebuilds cards and crates, assigns free places, repairs every deck through ReCheckDecks, then
 * refreshes the card, chest and currency UI. GotItem handles newly granted crates only, and
 * DeckSlotsUnlocked turns a list of levels into the deck size that ReCheckDecks enforces.
 */
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using System;
using My_General;
using My_Playfab;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the last instance that awoke.
    /// </summary>
    public static InventoryManager Instance;

    void Awake()
    {
        Instance = this;
    }
    
    void OnEnable()
    {
        // Removing before adding keeps one subscription per handler even if OnEnable runs again
        // without a matching removal.
        PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
        PlayfabSuccessHandler.OnPlayfabGetItem -= GotItem;
        PlayfabSuccessHandler.OnPlayfabGetUserInventory += GotInventory;
        PlayfabSuccessHandler.OnPlayfabGetItem += GotItem;
    }

    void OnDestroy()
    {
        PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
        PlayfabSuccessHandler.OnPlayfabGetItem -= GotItem;
    }

    void GotItem(GrantItemsToUserResult result)
    {
        // Granted items that are not known crates are skipped; this method adds no cards.
        for (int a = 0; a < result.ItemGrantResults.Count; a++)
        {
            bool isCrate = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(Crate => Crate.CrateId == result.ItemGrantResults[a].ItemId) != -1;

            if (isCrate)
            {
                // A crate with the same instance id is updated in place; otherwise a new entry is
                // appended with placeId -1, meaning it has no chest place yet.
                int slot = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(Crate => Crate.CratesInstanceId == result.ItemGrantResults[a].ItemInstanceId);
                int newCrateIndex = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(Crate => Crate.CrateId == result.ItemGrantResults[a].ItemId);

                if (slot == -1)
                {
                    slot = PlayerInfos.Instance.MyStats.MyCrates.Count;

                    MyLootCrate crate = new MyLootCrate()
                    {
                        CrateName = PlayerInfos.Instance.MyStats.AllCrates[newCrateIndex].CrateName,
                        CrateId = result.ItemGrantResults[a].ItemId,
                        CratesInstanceId = result.ItemGrantResults[a].ItemInstanceId,
                        placeId = -1,
                    };
                    PlayerInfos.Instance.MyStats.MyCrates.Add(crate);
                }

                // Unlock hours always come from the crate definition and overwrite any earlier
                // value.
                PlayerInfos.Instance.MyStats.MyCrates[slot].hoursNeedToUnlock = PlayerInfos.Instance.MyStats.AllCrates[newCrateIndex].hoursNeedToUnlock;

                if (result.ItemGrantResults[a].CustomData != null)
                {
                    foreach (var customData in result.ItemGrantResults[a].CustomData)
                    {
                        if (customData.Key == "TimeStartedUnlocking")
                        {
                            PlayerInfos.Instance.MyStats.MyCrates[slot].TimeStartedUnlock = customData.Value;
                        }
                        if (customData.Key == "ChestPlaceId")
                        {
                            // int.Parse throws on a non-numeric ChestPlaceId.
                            PlayerInfos.Instance.MyStats.MyCrates[slot].placeId = int.Parse(customData.Value);
                        }
                    }
                }
            }

        }

        // Gives each unplaced crate the lowest place index below ChestsLimit (default 4) that no
        // crate holds, and queues that place to the server. With places 0 and 2 taken, a new crate
        // gets 1; when all places are taken it stays at -1.
        for (int a = 0; a < PlayerInfos.Instance.MyStats.MyCrates.Count; a++)
        {
            for (int b = 0; b < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); b++)
            {
                // After assignment placeId is no longer -1, so the rest of the b loop leaves this
                // crate alone.
                if (PlayerInfos.Instance.MyStats.MyCrates[a].placeId == -1 &&
                PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == b) == -1)
                {
                    PlayerInfos.Instance.MyStats.MyCrates[a].placeId = b;

                    MessageValues values1 = new MessageValues();
                    values1.Strings.Add(PlayerInfos.Instance.MyStats.MyCrates[a].CratesInstanceId);
                    values1.Strings.Add("ChestPlaceId");
                    values1.Strings.Add(b.ToString());
                    PlayfabManager.Instance.AddCall("UpdateUserInventoryItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values1);
                }
            }
        }

        // Sends one RefreshChest call for each place index from 0 to ChestsLimit - 1, whether or
        // not a crate sits there.
        for (int a = 0; a < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); a++)
        {
            CallValues values = new CallValues() { ID = "RefreshChest" };
            values.values.Integers.Add(a);
            MainCallManager.Instance.CallTheMethod(values);
        }
    }

    public int DeckSlotsUnlocked()
    {
        int deckSlotsUnlocked = 0;
        // DeckSlotsUnlock holds comma-separated player levels, and each one at or below the
        // current level unlocks a slot; with "1,1,3,5" at level 3 the result is 3.
        string unlockLevels = PlayerInfos.Instance.MyGeneralStats.RetValue("DeckSlotsUnlock", string.Empty);
        string[] levels = unlockLevels.Split(',');

        int decksLevel = 0;

        for (int a = 0; a < levels.Length; a++)
        {
            // Entries that fail to parse count for nothing, including the single empty entry that
            // an empty setting splits into, so a missing setting gives 0.
            if (int.TryParse(levels[a], out decksLevel) && decksLevel <= PlayerInfos.Instance.MyStats.RetLevel())
            {
                deckSlotsUnlocked++;
            }
        }

        return deckSlotsUnlocked;
    }

    public void ReCheckDecks()
    {

        if (Application.isEditor)
            Debug.Log("ReCheckDecks " + PlayerInfos.Instance.MyDeck.AllDecks.Count);

        bool addedCard = false;

        // Each deck is trimmed to the unlocked slot count, cleared of repeated cards, then topped
        // up from owned cards.
        for (int a = 0; a < PlayerInfos.Instance.MyDeck.AllDecks.Count; a++)
        {
            // d is decremented and incremented on each pass, so it stays at the slot count and the
            // card at that index is removed until the deck has no more cards than slots; 8 cards
            // with 6 slots loses original indices 6 and 7.
            for (int d = DeckSlotsUnlocked(); d < PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.Count; d--, d++)
            {
                PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.RemoveAt(d);
            }

            // For each card, every other card with the same itemId is removed and d2 is stepped
            // back to recheck the shifted index; copies before d were removed on earlier passes,
            // so the first copy of each id survives.
            for (int d = 0; d < PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.Count; d++)
            {
                for (int d2 = 0; d2 < PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.Count; d2++)
                {
                    if (d != d2 && PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards[d].itemId == PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards[d2].itemId)
                    {
                        PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.RemoveAt(d2);
                        d2--;
                    }
                }
            }

            int counter = 0;
            // For each empty slot, the first card in catalog order that the player owns and the
            // deck lacks is added; if none qualifies, the slot stays empty. DeckSlotsUnlocked is
            // recomputed on each check.
            for (int b = PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.Count; b < DeckSlotsUnlocked(); b++)
            {
                for (int d = 0; d < PlayerInfos.Instance.AllCards.AllCards.Count; d++)
                {
                    int CardIndex = d;
                    bool IsCardInDeck = PlayerInfos.Instance.MyDeck.AllDecks[a].IsCardInDeck(PlayerInfos.Instance.AllCards.AllCards[d].itemId);
                    bool HasCard = PlayerInfos.Instance.MyCards.HasCard(PlayerInfos.Instance.AllCards.AllCards[d].itemId);

                    if (CardIndex != -1 && !IsCardInDeck)
                    {
                        if (HasCard)
                        {
                            if (Application.isEditor)
                                Debug.Log("Auto-equiped " + PlayerInfos.Instance.AllCards.AllCards[CardIndex].TheName + "to deck " + (a + 1));

                            PlayerInfos.Instance.MyDeck.AllDecks[a].AllCards.Add(PlayerInfos.Instance.AllCards.AllCards[CardIndex]);
                            addedCard = true;
                            break;
                        }
                    }
                }
                counter += 1;
            }
        }

        // Decks are saved only when a card was added; trimming or removing duplicates alone does
        // not call SaveDecks.
        if (PlayerInfos.Instance.MyDeck.AllDecks.Count > 0)
        {
            Ui_Manager.Instance.Reload();

            if (addedCard)
            {
                PlayerInfos.Instance.SaveDecks();
            }
        }
    }

    void GotInventory(GetUserInventoryResult result)
    {
        // An empty inventory requests the "Starting Troops" random result table instead of loading
        // anything.
        if (result.Inventory.Count == 0)
        {
            MessageValues values = new MessageValues();
            values.Strings.Add("Starting Troops");
            PlayfabManager.Instance.AddCall("GetRandomResultTables", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values);
        }
        else
        {
            for (int a = 0; a < result.Inventory.Count; a++)
            {
                // An item id may match both the card catalog and the crate list; each match is
                // handled on its own.
                bool isCard = PlayerInfos.Instance.AllCards.AllCards.FindIndex(TheCard => TheCard.itemId == result.Inventory[a].ItemId) != -1;
                bool isCrate = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(Crate => Crate.CrateId == result.Inventory[a].ItemId) != -1;

                if (isCard)
                {
                    int cardIndex = PlayerInfos.Instance.MyCards.AllCards.FindIndex(Card => Card.ItemId == result.Inventory[a].ItemId);
                    Card theCard = PlayerInfos.Instance.AllCards.RetCard(result.Inventory[a].ItemId);

                    // Rarity sets the floor level, with defaults 1 for rarity 0 or any unlisted
                    // value, 3 for 1, 6 for 2 and 9 for 3.
                    int startingLevel = PlayerInfos.Instance.MyGeneralStats.RetValueNum("CommonStartingLevel", 1);

                    if (theCard.DataValueNum("Rarity", 0f) == 1)
                        startingLevel = PlayerInfos.Instance.MyGeneralStats.RetValueNum("RareStartingLevel", 3);
                    else if (theCard.DataValueNum("Rarity", 0f) == 2)
                        startingLevel = PlayerInfos.Instance.MyGeneralStats.RetValueNum("LegendaryStartingLevel", 6);
                    else if (theCard.DataValueNum("Rarity", 0f) == 3)
                        startingLevel = PlayerInfos.Instance.MyGeneralStats.RetValueNum("HeroStartingLevel", 9);

                    // A card not yet in MyCards is appended, and the same record is refreshed on
                    // every later load.
                    if (cardIndex == -1)
                    {
                        cardIndex = PlayerInfos.Instance.MyCards.AllCards.Count;
                        CardInfo newCard = new CardInfo()
                        {
                            ItemId = theCard.itemId,
                            Level = startingLevel,
                            InstanceId = result.Inventory[a].ItemInstanceId,
                        };
                        PlayerInfos.Instance.MyCards.AllCards.Add(newCard);
                    }

                    PlayerInfos.Instance.MyCards.AllCards[cardIndex].Card = theCard;
                    PlayerInfos.Instance.MyCards.AllCards[cardIndex].InstanceId = result.Inventory[a].ItemInstanceId;
                    // RemainingUses must be set, since .Value on a null Nullable throws; the
                    // amount is one less than the uses, so 5 uses give 4.
                    PlayerInfos.Instance.MyCards.AllCards[cardIndex].Ammount = result.Inventory[a].RemainingUses.Value - 1;
                    // The starting level stands until a stored Level at or above it is read below.
                    PlayerInfos.Instance.MyCards.AllCards[cardIndex].Level = startingLevel;

                    if (result.Inventory[a].CustomData != null)
                    {
                        bool foundLevel = false;

                        foreach (var customData in result.Inventory[a].CustomData)
                        {
                            if (customData.Key == "Level")
                            {
                                // int.Parse throws on a non-numeric Level.
                                int lvl = int.Parse(customData.Value);

                                if (lvl >= startingLevel)
                                {
                                    PlayerInfos.Instance.MyCards.AllCards[cardIndex].Level = int.Parse(customData.Value);
                                    foundLevel = true;
                                }
                            }
                        }
                        // A missing Level, or one below the rarity floor, queues the floor level
                        // back to the server; a rarity-1 card stored at 2 is shown and saved as 3.
                        if (!foundLevel)
                        {
                            MessageValues values1 = new MessageValues();
                            values1.Strings.Add(result.Inventory[a].ItemInstanceId);
                            values1.Strings.Add("Level");
                            values1.Strings.Add(startingLevel.ToString());
                            PlayfabManager.Instance.AddCall("UpdateUserInventoryItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values1);
                        }
                    }
                    else
                    {
                        // With no custom data at all, the starting level is written to the server.
                        MessageValues values1 = new MessageValues();
                        values1.Strings.Add(result.Inventory[a].ItemInstanceId);
                        values1.Strings.Add("Level");
                        values1.Strings.Add(startingLevel.ToString());
                        PlayfabManager.Instance.AddCall("UpdateUserInventoryItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values1);
                    }
                }

                // Same crate merge as in GotItem: match by instance id or append unplaced, copy
                // the unlock hours, then read the stored unlock time and place.
                if (isCrate)
                {
                    int slot = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(Crate => Crate.CratesInstanceId == result.Inventory[a].ItemInstanceId);
                    int newCrateIndex = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(Crate => Crate.CrateId == result.Inventory[a].ItemId);

                    if (slot == -1)
                    {
                        slot = PlayerInfos.Instance.MyStats.MyCrates.Count;

                        MyLootCrate crate = new MyLootCrate()
                        {
                            CrateName = PlayerInfos.Instance.MyStats.AllCrates[newCrateIndex].CrateName,
                            CrateId = result.Inventory[a].ItemId,
                            CratesInstanceId = result.Inventory[a].ItemInstanceId,
                            placeId = -1,
                        };
                        PlayerInfos.Instance.MyStats.MyCrates.Add(crate);
                    }

                    PlayerInfos.Instance.MyStats.MyCrates[slot].hoursNeedToUnlock = PlayerInfos.Instance.MyStats.AllCrates[newCrateIndex].hoursNeedToUnlock;

                    if (result.Inventory[a].CustomData != null)
                    {
                        foreach (var customData in result.Inventory[a].CustomData)
                        {
                            if (customData.Key == "TimeStartedUnlocking")
                            {
                                PlayerInfos.Instance.MyStats.MyCrates[slot].TimeStartedUnlock = customData.Value;
                            }
                            if (customData.Key == "ChestPlaceId")
                            {
                                PlayerInfos.Instance.MyStats.MyCrates[slot].placeId = int.Parse(customData.Value);
                            }
                        }
                    }
                }

            }

            // Place assignment runs after every item is read, so the places already stored on any
            // crate are known before free ones are handed out.
            for (int a = 0; a < PlayerInfos.Instance.MyStats.MyCrates.Count; a++)
            {
                for (int b = 0; b < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); b++)
                {
                    if (PlayerInfos.Instance.MyStats.MyCrates[a].placeId == -1 &&
                    PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == b) == -1)
                    {
                        PlayerInfos.Instance.MyStats.MyCrates[a].placeId = b;

                        MessageValues values1 = new MessageValues();
                        values1.Strings.Add(PlayerInfos.Instance.MyStats.MyCrates[a].CratesInstanceId);
                        values1.Strings.Add("ChestPlaceId");
                        values1.Strings.Add(b.ToString());
                        PlayfabManager.Instance.AddCall("UpdateUserInventoryItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values1);
                    }
                }
            }

            if (PlayerInfos.Instance.MyDeck.AllDecks.Count > 0)
            {
                Ui_Manager.Instance.Reload();
            }

            // Runs after the cards are loaded, because the deck top-up checks owned cards through
            // MyCards.HasCard.
            ReCheckDecks();

            for (int a = 0; a < Ui_Manager.Instance.deck_Manager.Cards_Values.Count; a++)
            {
                Ui_Manager.Instance.deck_Manager.Cards_Values[a].SetCardValues();
            }

            // Shows the owned card count over the catalog size, e.g. "Found 12/40".
            Ui_Manager.Instance.deck_Gui.cardsFound_Txt.text = "Found " + PlayerInfos.Instance.MyCards.AllCards.Count + "/" + PlayerInfos.Instance.AllCards.AllCards.Count;

            // Only the EC and EG currency keys are read, into Coins and Gems.
            foreach (var vc in result.VirtualCurrency)
            {
                if (vc.Key == "EC")
                {
                    PlayerInfos.Instance.MyStats.Coins = vc.Value;
                }
                else if (vc.Key == "EG")
                {
                    PlayerInfos.Instance.MyStats.Gems = vc.Value;
                }
            }

            Ui_Manager.Instance.RefreshChests();

            for (int a = 0; a < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); a++)
            {
                CallValues values = new CallValues() { ID = "RefreshChest" };
                values.values.Integers.Add(a);
                MainCallManager.Instance.CallTheMethod(values);
            }

            // These texts are set after the currency loop, so they show the values just read.
            Ui_Manager.Instance.SetCoinsText(PlayerInfos.Instance.MyStats.Coins.ToString());
            Ui_Manager.Instance.SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());
        }
    }
}
