/*
 * Holds the player's progress as a Unity asset and turns it into levels and crate rewards. The
 * level math reads the comma-separated PlayerLevelExpsMax stat from
 * PlayerInfos.Instance.MyGeneralStats on every call and compares it with Exps. ConsumeItem opens
 * an owned crate: it finds the crate's template in AllCrates and reads per-arena limits from the
 * template or from general stats. It then draws distinct cards from drop tables by rarity and
 * queues a PlayFab revoke for the crate and a grant for each copy. Finally it updates the
 * owned-card inventory, fires UI events through MainCallManager, removes the crate and adds the
 * coin reward.
 */
using My_General;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PlayerStats", menuName = "EpicBattleSim/Stats", order = 1)]
public class PlayerStats : ScriptableObject
{
    public PublicEnums.PlayerTestRank MyTestRank;
    /// <summary>
    /// Crate templates, looked up by CrateId; owned crates in MyCrates point to them through the
    /// same CrateId.
    /// </summary>
    public List<LootCrate> AllCrates = new List<LootCrate>();
    public List<MyLootCrate> MyCrates = new List<MyLootCrate>();
    /// <summary>
    /// When a crate is opened, each table's UID is matched against the crate template's RewardsIds.
    /// </summary>
    public List<DropTable> DropTables = new List<DropTable>();
    public List<Match> PastMatches = new List<Match>();
    public string LastCrateEarned = string.Empty;
    public string Nickname = string.Empty;
    public int Coins;
    public int Gems;
    public int Exps;
    public int CratesUnlocked = 0;
    public int CrownPoints = 0;
    public int TrophyPoints = 0;
    public DateTime TimeLastDailyChestOpened;
    public DateTime TimeLastCrownChestOpened;
    public TimeSpan TimeDifference = new TimeSpan(0, 0, 0, 0);

    public LootCrate GetCrateInfos(string crateId)
    {
        int cratePlace = AllCrates.FindIndex((LootCrate crate) => { return crate.CrateId == crateId; });
        if (cratePlace != -1)
        {
            return AllCrates[cratePlace];
        }
        return new LootCrate();
    }

    /// <summary>
    /// Level is one more than the last index in the list whose threshold Exps has reached, and it
    /// stays 1 when no entry parses or is reached. Example: with PlayerLevelExpsMax "0,100,300" and
    /// Exps 150, indexes 0 and 1 pass and index 2 does not, so the result is 2.
    /// </summary>
    public int RetLevel()
    {
        int Level = 1;

        int Value = 0;
        string Level_Exp_List = PlayerInfos.Instance.MyGeneralStats.RetValue("PlayerLevelExpsMax", string.Empty);
        string[] allLevel_ExpTexts = Level_Exp_List.Split(',');
        for (int i = 0; i < allLevel_ExpTexts.Length; i++)
        {
            if (int.TryParse(allLevel_ExpTexts[i], out Value) && Exps >= Value)
            {
                Level = i + 1;
            }
        }
        return Level;
    }

    /// <summary>
    /// Returns the value of the last listed entry, for example 300 for "0,100,300".
    /// </summary>
    public float RetFinalLevelMax()
    {
        string Level_Exp_List = PlayerInfos.Instance.MyGeneralStats.RetValue("PlayerLevelExpsMax", string.Empty);
        string[] allLevel_ExpTexts = Level_Exp_List.Split(',');
        return RetExpMax(allLevel_ExpTexts.Length - 1);
    }

    /// <summary>
    /// Progress toward the next level, computed as Exps divided by RetExpMax(). With Exps 150 and a
    /// next threshold of 300, the result is 0.5. The 1.0f factor forces float division.
    /// </summary>
    public float RetExpPercent()
    {
        return Exps / (RetExpMax() * 1.0f);
    }

    public float RetExpMax()
    {
        return RetExpMax(RetLevel());
    }

    /// <summary>
    /// Reads the entry at index Level, which under RetLevel's numbering is the threshold for the
    /// next level: level 2 in "0,100,300" gives 300. An index past the end falls back to the last
    /// entry. A value that does not parse gives 0, because TryParse writes 0 when it fails.
    /// </summary>
    public float RetExpMax(int Level)
    {
        float Level_Exp_To_Next = 0;
        string Level_Exp_List = PlayerInfos.Instance.MyGeneralStats.RetValue("PlayerLevelExpsMax", string.Empty);
        string[] allLevel_ExpTexts = Level_Exp_List.Split(',');
        if (Level < allLevel_ExpTexts.Length)
        {
            float.TryParse(allLevel_ExpTexts[Level], out Level_Exp_To_Next);
        }
        else
        {
            float.TryParse(allLevel_ExpTexts[allLevel_ExpTexts.Length - 1], out Level_Exp_To_Next);
        }
        return Level_Exp_To_Next;
    }

    /// <summary>
    /// Makes no check of its own and opens the crate at once through ConsumeItem.
    /// </summary>
    public void CanCrateBeConsumed(string crateInstanceId)
    {
        ConsumeItem(crateInstanceId);
    }

    /// <summary>
    /// Opens the owned crate with this instance id, and an unknown id does nothing. Every early
    /// return before the PlayFab revoke leaves the crate, the inventory and the coins untouched.
    /// </summary>
    public void ConsumeItem(string crateInstanceId)
    {
        int MyChestPlace = MyCrates.FindIndex((MyLootCrate crate) => { return crate.CratesInstanceId == crateInstanceId; });
        // Keeps the crate's index in MyCrates, which is needed for the removal and the
        // RefreshChest event. This copy is required because MyChestPlace is reused below for the
        // index in AllCrates.
        int MyChestPlaceOld = MyCrates.FindIndex((MyLootCrate crate) => { return crate.CratesInstanceId == crateInstanceId; });
        if (MyChestPlace != -1)
        {
            string CrateId = MyCrates[MyChestPlace].CrateId;
            // From here on, MyChestPlace indexes the crate template in AllCrates, found by
            // CrateId.
            MyChestPlace = AllCrates.FindIndex((LootCrate crate) => { return crate.CrateId == CrateId; });
            List<string> AllEarnedCardTexts = new List<string>();
            List<string> AllEarnedIds = new List<string>();
            List<int> AllNumberEarned = new List<int>();
            string[] seperaters = { "," };
            // A template field left empty falls back to the ChestDifferentTroopLimit or
            // ChestRarityChance general stat.
            string differentTroopLimitText = AllCrates[MyChestPlace].DifferentTroopLimit;
            string rarityChance = AllCrates[MyChestPlace].RarityChance;

            if (differentTroopLimitText == string.Empty)
                differentTroopLimitText = PlayerInfos.Instance.MyGeneralStats.RetValue("ChestDifferentTroopLimit", string.Empty);

            if (rarityChance == string.Empty)
                rarityChance = PlayerInfos.Instance.MyGeneralStats.RetValue("ChestRarityChance", string.Empty);

            // Both lists hold one comma-separated entry per arena.
            string[] allDifferentTroopEarned = differentTroopLimitText.Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
            string[] allRarityLimits = rarityChance.Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
            // Picks the entry for the crate's arena, clamped to the last one. Example: ArenaId 5
            // with three entries gives index min(4, 2) = 2.
            int ChestArenaValue = Mathf.Min(AllCrates[MyChestPlace].ArenaId - 1, allDifferentTroopEarned.Length - 1);
            int ChestArenaValue2 = Mathf.Min(AllCrates[MyChestPlace].ArenaId - 1, allRarityLimits.Length - 1);
            // Inner entries are dash-separated, so the shared separator array is switched after
            // the comma splits, and every Split that follows uses "-".
            seperaters[0] = "-";

            GeneralCalls.RandomSeed();
            int TotalAmountEarning = AllCrates[MyChestPlace].TroopAmmountLimit;
            // A template amount of 0 means the total copy count is rolled from the
            // ChestTroopAmmountLimit stat instead.
            if (AllCrates[MyChestPlace].TroopAmmountLimit == 0)
            {
                string troopAmountText = string.Empty;
                if (troopAmountText == string.Empty)
                    troopAmountText = PlayerInfos.Instance.MyGeneralStats.RetValue("ChestTroopAmmountLimit", string.Empty);

                string[] allTroopEarnedLimitTimes = troopAmountText.Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
                int chestArenaValue = Mathf.Min(AllCrates[MyChestPlace].ArenaId - 1, allTroopEarnedLimitTimes.Length - 1);
                string[] minAndMaxEarnedCardRepetition = allTroopEarnedLimitTimes[chestArenaValue].Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
                int minValue = 0;
                int maxValue = 0;
                int.TryParse(minAndMaxEarnedCardRepetition[0], out minValue);
                int.TryParse(minAndMaxEarnedCardRepetition[1], out maxValue);

                TotalAmountEarning = GeneralCalls.RandomNum(minValue, maxValue);
            }

            // The number of distinct cards is rolled by GeneralCalls.RandomNum from the arena's
            // min and max, for example 2 and 4 for "2-4".
            string[] minAndMaxEarnedCard = allDifferentTroopEarned[ChestArenaValue].Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
            int minValue2 = 0;
            int maxValue2 = 0;
            int.TryParse(minAndMaxEarnedCard[0], out minValue2);
            int.TryParse(minAndMaxEarnedCard[1], out maxValue2);
            int TotalAmountsOfCardsEarned = GeneralCalls.RandomNum(minValue2, maxValue2);
            int CoinReward = AllCrates[MyChestPlace].CoinsReward;

            //Rarity
            string[] RarityLimits = allRarityLimits[ChestArenaValue2].Split(seperaters, StringSplitOptions.RemoveEmptyEntries);
            // The arena's rarity thresholds become integers, so "0-60-90" becomes [0, 60, 90].
            int[] RarityPercentChance = new int[RarityLimits.Length];
            for (int i = 0; i < RarityPercentChance.Length; i++)
            {
                RarityPercentChance[i] = int.Parse(RarityLimits[i]);
            }

            // A zero copy count or a zero distinct count stops opening before anything is revoked
            // or granted, and the error is logged only in the editor.
            if (TotalAmountEarning == 0)
            {
                if (Application.isEditor)
                    Debug.LogError("Something went wrong in opening chest. Ammount of cards is 0");
                return;
            }

            if (TotalAmountsOfCardsEarned == 0)
            {
                if (Application.isEditor)
                    Debug.LogError("Something went wrong in opening chest. Ammount of different cards is 0");
                return;
            }

            if (Application.isEditor)
                Debug.Log("Chest Opening for " + TotalAmountEarning + "total Troops but " + TotalAmountsOfCardsEarned + "different cards and rarity chances " + allRarityLimits[ChestArenaValue2]);

            // Draws distinct cards until the rolled distinct count is reached, for at most 1000
            // passes.
            int Tries = 0;
            do
            {
                // Each pass picks a random reward id of the crate and looks up the drop table with
                // that UID. A missing table ends the loop, and the count check after the loop then
                // stops opening.
                int RandomReward = GeneralCalls.RandomNum(0, AllCrates[MyChestPlace].RewardsIds.Count);
                int DropTablePlace = DropTables.FindIndex((DropTable table) => { return table.UID == AllCrates[MyChestPlace].RewardsIds[RandomReward]; });
                if (DropTablePlace != -1)
                {
                    int RandomRarityChance = GeneralCalls.RandomNum(1, 101);
                    int RarityPicked = 0;

                    // Walks the thresholds from the top down to index 1, so the value left is i +
                    // 1 for the smallest index whose threshold the roll exceeds, or 0 if there is
                    // none. Index 0 is never compared. Example: with [0, 60, 90], a roll of 75
                    // fails at index 2 and passes at index 1, giving rarity 2.
                    for (int i = RarityPercentChance.Length - 1; i > 0; i--)
                    {
                        if (RandomRarityChance > RarityPercentChance[i])
                        {
                            RarityPicked = i + 1;
                        }
                    }

                    // Steps the rarity down until the drop table lists it among ItemRaritys,
                    // compared as text. The string check runs before the bound check, and reaching
                    // -1 stops the loop.
                    while (!DropTables[DropTablePlace].ItemRaritys.Contains(RarityPicked.ToString()) && RarityPicked >= 0)
                    {
                        RarityPicked--;
                    }

                    // When no listed rarity is at or below the rolled one, opening stops with
                    // nothing revoked or granted.
                    if (RarityPicked < 0)
                    {
                        return;
                    }

                    // Rerolls the card until its catalog Rarity value equals the chosen rarity.
                    // After 40 rerolls it gives up and keeps the last pick, whatever its rarity.
                    int RandomCard = GeneralCalls.RandomNum(0, DropTables[DropTablePlace].ItemUIDs.Count);
                    int LengthOfLoading = 0;
                    while (PlayerInfos.Instance.AllCards.RetCard(DropTables[DropTablePlace].ItemUIDs[RandomCard]).DataValue("Rarity", string.Empty) != RarityPicked.ToString())
                    {
                        RandomCard = GeneralCalls.RandomNum(0, DropTables[DropTablePlace].ItemUIDs.Count);
                        LengthOfLoading++;
                        if (LengthOfLoading >= 40)
                        {
                            break;
                        }
                    }
                    // Cards are deduplicated by display name, so a repeat pick only uses up a
                    // pass.
                    if (!AllEarnedCardTexts.Contains(PlayerInfos.Instance.AllCards.RetCard(DropTables[DropTablePlace].ItemUIDs[RandomCard]).TheName))
                    {
                        AllEarnedCardTexts.Add(PlayerInfos.Instance.AllCards.RetCard(DropTables[DropTablePlace].ItemUIDs[RandomCard]).TheName);
                        AllEarnedIds.Add(PlayerInfos.Instance.AllCards.RetCard(DropTables[DropTablePlace].ItemUIDs[RandomCard]).itemId);
                        AllNumberEarned.Add(0);
                        if (Application.isEditor)
                            Debug.Log("Will earn " + PlayerInfos.Instance.AllCards.RetCard(DropTables[DropTablePlace].ItemUIDs[RandomCard]).TheName);
                    }
                }
                else
                {
                    Debug.Log("Problem");
                    break;
                }
            } while (AllEarnedCardTexts.Count < TotalAmountsOfCardsEarned && ++Tries < 1000);
            // If the loop ends with fewer distinct cards than were rolled, opening stops before
            // the revoke.
            if (AllEarnedCardTexts.Count < TotalAmountsOfCardsEarned)
            {
                Debug.Log("Problem");
                return;
            }

            //Revokes Items. REQUIRED TO FIX DUPING BUG
            MessageValues values = new MessageValues();
            // The crate revoke is queued on PlayFab before any card is granted. values is then
            // replaced so it can collect the granted ids.
            values.Strings.Add(crateInstanceId);
            My_Playfab.PlayfabManager.Instance.AddCall("RevokeItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values, false, true);
            values = new MessageValues();

            // Spreads the total copies over the chosen cards at random, so one card can receive
            // several copies and another none. Example: 5 copies over 2 cards might end as 3 and
            // 2.
            for (int i = 0; i < TotalAmountEarning; i++)
            {
                int RandomReward = GeneralCalls.RandomNum(0, AllEarnedCardTexts.Count);
                // An owned card gains one copy. An unowned card gets a new CardInfo with Ammount 1
                // that references the catalog Card.
                int Place = PlayerInfos.Instance.MyCards.AllCards.FindIndex((CardInfo card) => { return card.ItemId == AllEarnedIds[RandomReward]; });
                if (Place != -1)
                {
                    PlayerInfos.Instance.MyCards.AllCards[Place].Ammount++;
                }
                else
                {
                    Place = PlayerInfos.Instance.AllCards.AllCards.FindIndex((Card card) => { return card.itemId == AllEarnedIds[RandomReward]; });

                    // An id missing from the catalog is skipped: it is neither counted nor sent to
                    // PlayFab.
                    if (Place == -1)
                    {
                        continue;
                    }
                    CardInfo newEarnedCard = new CardInfo
                    {
                        Card = PlayerInfos.Instance.AllCards.AllCards[Place],
                        ItemId = PlayerInfos.Instance.AllCards.AllCards[Place].itemId,
                        Ammount = 1
                    };
                    PlayerInfos.Instance.MyCards.AllCards.Add(newEarnedCard);
                }
                // Each copy adds its id once, so the GetItem call receives one entry per copy.
                values.Strings.Add(AllEarnedIds[RandomReward]);
                AllNumberEarned[RandomReward]++;
            }

            {
                // UI events go out in this order: first the troop-earned window opens, then each
                // distinct card sends a notification and a TroopEarned event with its copy count,
                // and last comes the coin amount.
                CallValues tempValues = new CallValues { ID = "EnableWindow" };
                tempValues.values.Integers.Add((int)UiEnums.WindowEvents.TroopEarned);
                MainCallManager.Instance.CallTheMethod(tempValues);
            }
            for (int i = 0; i < AllEarnedCardTexts.Count; i++)
            {
                {
                    CallValues tempValues = new CallValues { ID = "NotificationText" };
                    string dataValue = AllEarnedCardTexts[i] + " x " + AllNumberEarned[i] + " \n";
                    tempValues.values.Strings.Add(dataValue);
                    MainCallManager.Instance.CallTheMethod(tempValues);
                }
                {
                    CallValues tempValues = new CallValues { ID = "TroopEarned" };
                    tempValues.values.Strings.Add(AllEarnedCardTexts[i]);
                    tempValues.values.Integers.Add(AllNumberEarned[i]);
                    MainCallManager.Instance.CallTheMethod(tempValues);
                }
            }
            {
                CallValues tempValues = new CallValues { ID = "EarnedCoins" };
                tempValues.values.Integers.Add(CoinReward);
                MainCallManager.Instance.CallTheMethod(tempValues);
            }
            // GetItem is queued only when at least one copy was granted.
            if (values.Strings.Count > 0)
            {
                My_Playfab.PlayfabManager.Instance.AddCall("GetItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values, false, true);
            }
            // Removal uses the MyCrates index saved at the start. RefreshChest is then raised for
            // that index, followed by the placeId of every remaining crate.
            MyCrates.RemoveAt(MyChestPlaceOld);
            Ui_Manager.Instance.RefreshChests();
            {
                CallValues tempValues = new CallValues { ID = "RefreshChest" };
                tempValues.values.Integers.Add(MyChestPlaceOld);
                MainCallManager.Instance.CallTheMethod(tempValues);
            }
            for (int i = 0; i < MyCrates.Count; i++)
            {
                CallValues tempValues = new CallValues { ID = "RefreshChest" };
                tempValues.values.Integers.Add(MyCrates[i].placeId);
                MainCallManager.Instance.CallTheMethod(tempValues);
            }
            // Coins are added last, after all events and the removal.
            PlayerInfos.Instance.AddCoins(CoinReward);
        }
    }
}

[Serializable]
public class Match
{
    public string EnemyNickname;
    public int MyPercent;
    public int EnemyPercent;
}

[Serializable]
public class LootCrate
{
    public string CrateName;
    public string CrateId;
    public string CratesInstanceId;
    public string Rarity;
    public int hoursNeedToUnlock;
    public int ArenaId;
    /// <summary>
    /// Comma-separated per-arena min-max ranges for the number of distinct cards, for example
    /// "1-2,2-3". When empty, the general stat is used.
    /// </summary>
    public string DifferentTroopLimit = string.Empty;
    /// <summary>
    /// Comma-separated per-arena rarity thresholds, each one dash-separated. When empty, the
    /// general stat is used.
    /// </summary>
    public string RarityChance = string.Empty;
    public int CoinsReward;
    /// <summary>
    /// A value of 0 takes the copy count from the ChestTroopAmmountLimit stat instead.
    /// </summary>
    public int TroopAmmountLimit = 0;
    public Sprite PackImage;
    /// <summary>
    /// Drop table UIDs that this crate can draw from.
    /// </summary>
    public List<string> RewardsIds = new List<string>();
}

[Serializable]
public class MyLootCrate
{
    public string CrateId;
    public string CrateName;
    public string CratesInstanceId;
    public string TimeStartedUnlock = string.Empty;
    public int hoursNeedToUnlock;
    /// <summary>
    /// Sent with RefreshChest for each crate still held after another one is opened.
    /// </summary>
    public int placeId;
}
[Serializable]
public class DropTable
{
    public string UID;
    public bool HasNonAvailableCards;
    public List<string> ItemUIDs = new List<string>();
    /// <summary>
    /// The rarities, written as numbers in text, that ConsumeItem accepts from this table.
    /// </summary>
    public List<string> ItemRaritys = new List<string>();
}
