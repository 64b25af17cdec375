// Stand-in for the PlayFab SDK's request/result model classes (only the fields the game uses); not the real SDK.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    /// <summary>
    /// The real request base class carries an AuthenticationContext field; this stub has no fields.
    /// </summary>
    public class PlayFabRequestCommon { }
    public class PlayFabResultCommon { public PlayFabRequestCommon Request; public object CustomData; }
}

namespace PlayFab.Json
{
    public static class PlayFabSimpleJson
    {
        static readonly System.Text.Json.JsonSerializerOptions Opt = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        public static T DeserializeObject<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, Opt);
    }
}

namespace PlayFab.CloudScriptModels { public static class CloudScriptModelsNamespace { } }
namespace PlayFab.GroupsModels { public static class GroupsModelsNamespace { } }

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only five providers exist here, so IOSDevice and AndroidDevice are 3 and 4. The real enum
    /// lists more providers between Custom and IOSDevice, so their integer values differ.
    /// </summary>
    public enum LoginIdentityProvider { Unknown, PlayFab, Custom, IOSDevice, AndroidDevice }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetCharacterInventories, GetCharacterList, GetPlayerProfile, GetPlayerStatistics, GetTitleData,
            GetUserAccountInfo, GetUserData, GetUserInventory, GetUserReadOnlyData, GetUserVirtualCurrency;
    }
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public List<StatisticValue> PlayerStatistics;
        public Dictionary<string, string> TitleData;
        public Dictionary<string, UserDataRecord> UserData, UserReadOnlyData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
    }
    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithIOSDeviceIDRequest : PlayFabRequestCommon { public string DeviceId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithPlayFabRequest : PlayFabRequestCommon { public string Username, Password, TitleId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginWithEmailAddressRequest : PlayFabRequestCommon { public string Email, Password, TitleId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class LoginResult : PlayFabResultCommon { public string PlayFabId, SessionTicket; public bool NewlyCreated; public DateTime? LastLoginTime; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    public class LinkCustomIDRequest : PlayFabRequestCommon { public string CustomId; public bool? ForceLink; }
    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon { public string AndroidDeviceId; public bool? ForceLink; }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDRequest : PlayFabRequestCommon { public string DeviceId; public bool? ForceLink; }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }

    public class AddUsernamePasswordRequest : PlayFabRequestCommon { public string Email, Password, Username; }
    public class AddUsernamePasswordResult : PlayFabResultCommon { public string Username; }
    public class AddOrUpdateContactEmailRequest : PlayFabRequestCommon { public string EmailAddress; }
    public class AddOrUpdateContactEmailResult : PlayFabResultCommon { }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public class GetPlayerCombinedInfoResult : PlayFabResultCommon { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
    public class PlayerProfileViewConstraints { public bool ShowContactEmailAddresses, ShowLinkedAccounts, ShowDisplayName; }
    public class GetPlayerProfileRequest : PlayFabRequestCommon { public string PlayFabId; public PlayerProfileViewConstraints ProfileConstraints; }
    public class GetPlayerProfileResult : PlayFabResultCommon { public PlayerProfileModel PlayerProfile; }
    public class PlayerProfileModel { public string PlayerId, DisplayName; public List<ContactEmailInfoModel> ContactEmailAddresses; public List<LinkedPlatformAccountModel> LinkedAccounts; }
    public class ContactEmailInfoModel { public string EmailAddress; }
    public class LinkedPlatformAccountModel { public string Email, Username, PlatformUserId; public LoginIdentityProvider? Platform; }

    public class UserAccountInfo { public string PlayFabId, Username; public DateTime Created; public UserTitleInfo TitleInfo; public UserPrivateAccountInfo PrivateInfo; }
    public class UserTitleInfo { public string DisplayName; public DateTime Created; }
    public class UserPrivateAccountInfo { public string Email; }
    public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId; }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }
    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class StatisticValue { public string StatisticName; public int Value; public uint Version; }
    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { public List<string> StatisticNames; }
    public class GetPlayerStatisticsResult : PlayFabResultCommon { public List<StatisticValue> Statistics; }

    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class UpdateUserDataResult : PlayFabResultCommon { public uint DataVersion; }
    public class GetUserDataRequest : PlayFabRequestCommon { public string PlayFabId; public List<string> Keys; }
    public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; public uint DataVersion; }

    public class GetTimeRequest : PlayFabRequestCommon { }
    public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }
    public class GetTitleDataRequest : PlayFabRequestCommon { public List<string> Keys; }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    public class ItemInstance
    {
        public string ItemId, ItemInstanceId, ItemClass, CatalogVersion, DisplayName, Annotation, BundleParent;
        public int? RemainingUses, UsesIncrementedBy;
        public Dictionary<string, string> CustomData;
        public DateTime? PurchaseDate, Expiration;
    }
    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    public class GetUserInventoryResult : PlayFabResultCommon { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }

    public class CatalogItemBundleInfo { public List<string> BundledItems, BundledResultTables; public Dictionary<string, uint> BundledVirtualCurrencies; }
    public class CatalogItemContainerInfo { public List<string> ItemContents, ResultTableContents; public Dictionary<string, uint> VirtualCurrencyContents; public string KeyItemId; }
    public class CatalogItemConsumableInfo { public uint? UsageCount, UsagePeriod; }
    public class CatalogItem
    {
        public string ItemId, ItemClass, CatalogVersion, DisplayName, Description, CustomData, ItemImageUrl;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public List<string> Tags;
        public bool IsStackable;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemContainerInfo Container;
        public CatalogItemConsumableInfo Consumable;
    }
    public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class PurchaseItemRequest : PlayFabRequestCommon { public string ItemId, VirtualCurrency, CatalogVersion; public int Price; }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }
    public class UnlockContainerInstanceRequest : PlayFabRequestCommon { public string ContainerItemInstanceId, CatalogVersion; }
    public class UnlockContainerItemResult : PlayFabResultCommon { public List<ItemInstance> GrantedItems; public string UnlockedItemInstanceId; public Dictionary<string, uint> VirtualCurrency; }
    public class ConsumeItemRequest : PlayFabRequestCommon { public string ItemInstanceId; public int ConsumeCount; }
    public class ConsumeItemResult : PlayFabResultCommon { public string ItemInstanceId; public int RemainingUses; }
}

namespace PlayFab.ServerModels
{
    public class StatisticUpdate { public string StatisticName; public int Value; public uint? Version; }
    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public string PlayFabId; public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class GrantedItemInstance
    {
        public string PlayFabId, ItemId, ItemInstanceId, ItemClass, CatalogVersion, DisplayName, Annotation, BundleParent;
        public bool Result;
        public int? RemainingUses, UsesIncrementedBy;
        public Dictionary<string, string> CustomData;
        public DateTime? PurchaseDate, Expiration;
    }
    public class GrantItemsToUserRequest : PlayFabRequestCommon { public string PlayFabId, CatalogVersion, Annotation; public List<string> ItemIds; }
    public class GrantItemsToUserResult : PlayFabResultCommon { public List<GrantedItemInstance> ItemGrantResults; }
    public class UpdateUserInventoryItemDataRequest : PlayFabRequestCommon { public string PlayFabId, CharacterId, ItemInstanceId; public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public class EmptyResponse : PlayFabResultCommon { }
    public class RevokeInventoryItemRequest : PlayFabRequestCommon { public string PlayFabId, CharacterId, ItemInstanceId; }
    public class RevokeInventoryResult : PlayFabResultCommon { }

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon { public string PlayFabId, VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest : PlayFabRequestCommon { public string PlayFabId, VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { public string PlayFabId, VirtualCurrency; public int BalanceChange, Balance; }

    public enum ResultTableNodeType { ItemId, TableId }
    public class ResultTableNode { public ResultTableNodeType ResultItemType; public string ResultItem; public int Weight; }
    public class RandomResultTableListing { public string TableId, CatalogVersion; public List<ResultTableNode> Nodes; }
    public class GetRandomResultTablesRequest : PlayFabRequestCommon { public string CatalogVersion; public List<string> TableIDs; }
    public class GetRandomResultTablesResult : PlayFabResultCommon { public Dictionary<string, RandomResultTableListing> Tables; }
    public class EvaluateRandomResultTableRequest : PlayFabRequestCommon { public string TableId, CatalogVersion; }
    public class EvaluateRandomResultTableResult : PlayFabResultCommon { public string ResultItemId; }

    public class PlayerLeaderboardEntry { public string PlayFabId, DisplayName; public int Position, StatValue; }
    public class GetLeaderboardRequest : PlayFabRequestCommon { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundUserRequest : PlayFabRequestCommon { public string PlayFabId, StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundUserResult : PlayFabResultCommon { public List<PlayerLeaderboardEntry> Leaderboard; }
}
