// Enums shared by the menu, match flow and cards; the numbers are sent over the network and stored in card data.
public static class PublicEnums
{
    public enum GameState { Waiting, ArmySpawning, Battle, GameOver }
    public enum ChestType { Locked, ReadyToStartCountdown, OnCountdown, ReadyToOpen }
    // A card whose availability arena is above rank + 1 is not offered.
    public enum PlayerTestRank { Arena1, Arena2, Arena3, Arena4 }
}

public static class UiEnums
{
    // Window ids sent with "EnableWindow"/"DisableWindow"; 0, 1 and 6 are used as bare numbers elsewhere.
    public enum WindowEvents { TroopEarned = 7 }
}

public enum App_Stores { Google, IOS, Amazon }

public enum WhichGuiIsOpen { CanQuit, Between }

public enum OrderBy { RarityAscending, RarityDescending, EnergyCost }

public enum State { isBeingUsed, isNotBeingUsed, isLocked }

// Card data "Rarity" 0..3.
public enum Rarity { Common, Rare, Legendary, Hero }
