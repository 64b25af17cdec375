// Stand-in for the PlayFab SDK's API entry points (PlayFabClientAPI, PlayFabServerAPI, settings, errors); not the real SDK.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using PlayFab.SharedModels;
using S = PlayFab.ServerModels;

namespace PlayFab
{
    /// <summary>
    /// Only TitleId exists here; the real PlayFabSettings also carries other settings, such as
    /// DeveloperSecretKey.
    /// </summary>
    public static class PlayFabSettings { public static string TitleId; }

    /// <summary>
    /// Members here take sequential values from zero, while the real enum gives them explicit
    /// server error numbers, so their integer values differ.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success, InvalidParams, NotAuthenticated, AccountNotFound, InvalidUsernameOrPassword, InvalidEmailOrPassword,
        InvalidUsername, InvalidPassword, InvalidEmailAddress, UsernameNotAvailable, EmailAddressNotAvailable, NameNotAvailable,
        AccountAlreadyLinked, LinkedAccountAlreadyClaimed, ItemNotFound, ItemIsNotContainer, NoRemainingUses,
        UnknownVirtualCurrency, WrongVirtualCurrency, WrongPrice, InsufficientFunds, InvalidDropTable
    }

    /// <summary>
    /// The real PlayFabError also offers GenerateErrorReport(); that method is absent from this
    /// stub.
    /// </summary>
    public class PlayFabError
    {
        public string ApiEndpoint, HttpStatus, ErrorMessage;
        public int HttpCode;
        public PlayFabErrorCode Error;
        public Dictionary<string, List<string>> ErrorDetails;
        public object CustomData;

    }

    public static class PlayFabClientAPI
    {
        // A device that has lost its connection (StandIn.Reachable off) holds no usable session.
        public static bool IsClientLoggedIn() => StandIn.Session != null && StandIn.Reachable;
        static void Run<TQ, TR>(string name, TQ q, Action<TR> ok, Action<PlayFabError> err, object cd, Func<TQ, TR> f, bool login = false)
            where TQ : PlayFabRequestCommon where TR : PlayFabResultCommon => StandIn.Run("/Client/" + name, q, ok, err, cd, f, login);

        /// <summary>
        /// extraHeaders is accepted and ignored by every call in both API classes; the real SDK
        /// adds these entries to the HTTP request as headers.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest q, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LoginWithAndroidDeviceID", q, ok, err, customData, StandIn.LoginAndroid, true);
        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest q, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LoginWithIOSDeviceID", q, ok, err, customData, StandIn.LoginIos, true);
        public static void LoginWithCustomID(LoginWithCustomIDRequest q, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LoginWithCustomID", q, ok, err, customData, StandIn.LoginCustom, true);
        public static void LoginWithPlayFab(LoginWithPlayFabRequest q, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LoginWithPlayFab", q, ok, err, customData, StandIn.LoginPlayFab, true);
        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest q, Action<LoginResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LoginWithEmailAddress", q, ok, err, customData, StandIn.LoginEmail, true);
        public static void LinkCustomID(LinkCustomIDRequest q, Action<LinkCustomIDResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LinkCustomID", q, ok, err, customData, StandIn.LinkCustom);
        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest q, Action<LinkAndroidDeviceIDResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LinkAndroidDeviceID", q, ok, err, customData, StandIn.LinkAndroid);
        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest q, Action<LinkIOSDeviceIDResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("LinkIOSDeviceID", q, ok, err, customData, StandIn.LinkIos);
        public static void AddUsernamePassword(AddUsernamePasswordRequest q, Action<AddUsernamePasswordResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("AddUsernamePassword", q, ok, err, customData, StandIn.AddUsernamePassword);
        public static void AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest q, Action<AddOrUpdateContactEmailResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("AddOrUpdateContactEmail", q, ok, err, customData, StandIn.AddContactEmail);
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest q, Action<GetPlayerCombinedInfoResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetPlayerCombinedInfo", q, ok, err, customData, StandIn.GetCombinedInfo);
        public static void GetPlayerProfile(GetPlayerProfileRequest q, Action<GetPlayerProfileResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetPlayerProfile", q, ok, err, customData, StandIn.GetProfile);
        public static void GetAccountInfo(GetAccountInfoRequest q, Action<GetAccountInfoResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetAccountInfo", q, ok, err, customData, StandIn.GetAccountInfo);
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest q, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("UpdateUserTitleDisplayName", q, ok, err, customData, StandIn.UpdateDisplayName);
        public static void GetPlayerStatistics(GetPlayerStatisticsRequest q, Action<GetPlayerStatisticsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetPlayerStatistics", q, ok, err, customData, StandIn.GetStatistics);
        public static void UpdateUserData(UpdateUserDataRequest q, Action<UpdateUserDataResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("UpdateUserData", q, ok, err, customData, StandIn.UpdateUserData);
        public static void GetUserData(GetUserDataRequest q, Action<GetUserDataResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetUserData", q, ok, err, customData, StandIn.GetUserData);
        public static void GetTime(GetTimeRequest q, Action<GetTimeResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetTime", q, ok, err, customData, _ => new GetTimeResult { Time = StandIn.Now });
        public static void GetTitleData(GetTitleDataRequest q, Action<GetTitleDataResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetTitleData", q, ok, err, customData, x => new GetTitleDataResult { Data = StandIn.TitleDataFor(x.Keys) });
        public static void GetUserInventory(GetUserInventoryRequest q, Action<GetUserInventoryResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetUserInventory", q, ok, err, customData, StandIn.GetInventory);
        public static void GetCatalogItems(GetCatalogItemsRequest q, Action<GetCatalogItemsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetCatalogItems", q, ok, err, customData, x => new GetCatalogItemsResult { Catalog = StandIn.Catalog(x.CatalogVersion) });
        public static void PurchaseItem(PurchaseItemRequest q, Action<PurchaseItemResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("PurchaseItem", q, ok, err, customData, StandIn.Purchase);
        public static void UnlockContainerInstance(UnlockContainerInstanceRequest q, Action<UnlockContainerItemResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("UnlockContainerInstance", q, ok, err, customData, StandIn.UnlockContainer);
        public static void ConsumeItem(ConsumeItemRequest q, Action<ConsumeItemResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("ConsumeItem", q, ok, err, customData, StandIn.Consume);
    }

    public static class PlayFabServerAPI
    {
        static void Run<TQ, TR>(string name, TQ q, Action<TR> ok, Action<PlayFabError> err, object cd, Func<TQ, TR> f)
            where TQ : PlayFabRequestCommon where TR : PlayFabResultCommon => StandIn.Run("/Server/" + name, q, ok, err, cd, f, false);

        public static void UpdatePlayerStatistics(S.UpdatePlayerStatisticsRequest q, Action<S.UpdatePlayerStatisticsResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("UpdatePlayerStatistics", q, ok, err, customData, StandIn.UpdateStatistics);
        public static void GrantItemsToUser(GrantItemsToUserRequest q, Action<GrantItemsToUserResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GrantItemsToUser", q, ok, err, customData, StandIn.GrantItems);
        public static void UpdateUserInventoryItemCustomData(UpdateUserInventoryItemDataRequest q, Action<EmptyResponse> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("UpdateUserInventoryItemCustomData", q, ok, err, customData, StandIn.UpdateItemData);
        public static void RevokeInventoryItem(RevokeInventoryItemRequest q, Action<RevokeInventoryResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("RevokeInventoryItem", q, ok, err, customData, StandIn.Revoke);
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest q, Action<ModifyUserVirtualCurrencyResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("AddUserVirtualCurrency", q, ok, err, customData, x => StandIn.ModifyCurrency(x.PlayFabId, x.VirtualCurrency, x.Amount, false));
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest q, Action<ModifyUserVirtualCurrencyResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("SubtractUserVirtualCurrency", q, ok, err, customData, x => StandIn.ModifyCurrency(x.PlayFabId, x.VirtualCurrency, x.Amount, true));
        public static void GetRandomResultTables(GetRandomResultTablesRequest q, Action<GetRandomResultTablesResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetRandomResultTables", q, ok, err, customData, StandIn.GetTables);
        public static void EvaluateRandomResultTable(EvaluateRandomResultTableRequest q, Action<EvaluateRandomResultTableResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("EvaluateRandomResultTable", q, ok, err, customData, x => new EvaluateRandomResultTableResult { ResultItemId = StandIn.Roll(x.TableId) });
        public static void GetLeaderboard(GetLeaderboardRequest q, Action<GetLeaderboardResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetLeaderboard", q, ok, err, customData, StandIn.Leaderboard);
        public static void GetLeaderboardAroundUser(GetLeaderboardAroundUserRequest q, Action<GetLeaderboardAroundUserResult> ok, Action<PlayFabError> err, object customData = null, Dictionary<string, string> extraHeaders = null)
            => Run("GetLeaderboardAroundUser", q, ok, err, customData, StandIn.LeaderboardAround);
    }
}
