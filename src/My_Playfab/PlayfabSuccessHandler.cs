/*
 * Turns PlayFab success callbacks into static C# events and clears the matching wait entry in
 * PlayfabErrorHandler. Each success method receives one result type, raises the event for that
 * result if anything has subscribed, and calls StopWaiting with one or more call names. Result
 * types come from both PlayFab.ClientModels and PlayFab.ServerModels, so many are written out in
 * full to pick the right namespace. The static Instance is set in Awake, and every success method
 * reaches PlayfabErrorHandler.Instance, so both components must be awake before any callback
 * arrives. OnEvaluateRandomResultTableSuccess raises no event; it queues a follow-up call through
 * PlayfabManager.
 */
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using My_Playfab;
using UnityEngine;
using PlayFab;
using My_General;

namespace My_Playfab
{
    /// <summary>
    /// A MonoBehaviour, so it exists only when attached to a GameObject in a loaded scene. Awake on
    /// that object is what makes Instance usable by other code.
    /// </summary>
    public class PlayfabSuccessHandler : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and never cleared. If more than one component of this type wakes, the last
        /// one to run Awake wins.
        /// </summary>
        public static PlayfabSuccessHandler Instance;
        /// <summary>
        /// Each result kind pairs a delegate type with a static event. Subscribers register on the
        /// class, not on Instance, so they can subscribe before the scene object exists. A
        /// subscription stays until it is removed, because nothing here clears the events.
        /// </summary>
        public delegate void PlayfabLogin(LoginResult result);
        public static event PlayfabLogin OnPlayfabLogin;

        public delegate void PlayfabGetUserInventory(PlayFab.ClientModels.GetUserInventoryResult result);
        public static event PlayfabGetUserInventory OnPlayfabGetUserInventory;

        public delegate void PlayfabAddUsernamePassword(AddUsernamePasswordResult result);
        public static event PlayfabAddUsernamePassword OnPlayfabAddUsernamePassword;

        public delegate void PlayfabAddOrUpdateContactEmail(AddOrUpdateContactEmailResult result);
        public static event PlayfabAddOrUpdateContactEmail OnPlayfabAddOrUpdateContactEmail;

        public delegate void PlayfabGetPlayerInfo(PlayFab.ClientModels.GetPlayerCombinedInfoResult result);
        public static event PlayfabGetPlayerInfo OnPlayfabGetPlayerInfo;

        public delegate void PlayfabLinkCustom(LinkCustomIDResult result);
        public static event PlayfabLinkCustom OnPlayfabLinkCustom;

        public delegate void PlayfabLinkAndroid(LinkAndroidDeviceIDResult result);
        public static event PlayfabLinkAndroid OnPlayfabLinkAndroid;

        public delegate void PlayfabLinkIOS(LinkIOSDeviceIDResult result);
        public static event PlayfabLinkIOS OnPlayfabLinkIOS;

        public delegate void PlayfabGetPlayerStatistics(PlayFab.ClientModels.GetPlayerStatisticsResult result);
        public static event PlayfabGetPlayerStatistics OnPlayfabGetPlayerStatistics;

        public delegate void PlayfabUpdatePlayerStatistics(PlayFab.ServerModels.UpdatePlayerStatisticsResult result);
        public static event PlayfabUpdatePlayerStatistics OnPlayfabUpdatePlayerStatistics;

        public delegate void PlayfabGetProfile(PlayFab.ClientModels.GetPlayerProfileResult result);
        public static event PlayfabGetProfile OnPlayfabGetProfile;

        public delegate void PlayfabUpdateUserData(PlayFab.ClientModels.UpdateUserDataResult result);
        public static event PlayfabUpdateUserData OnPlayfabUpdateUserData;

        public delegate void PlayfabGetUserData(PlayFab.ClientModels.GetUserDataResult result);
        public static event PlayfabGetUserData OnPlayfabGetUserData;

        public delegate void PlayfabGetTime(PlayFab.ClientModels.GetTimeResult result);
        public static event PlayfabGetTime OnPlayfabGetTime;

        public delegate void PlayfabOnModifyUserVirtualCurrency(PlayFab.ServerModels.ModifyUserVirtualCurrencyResult result);
        public static event PlayfabOnModifyUserVirtualCurrency OnPlayfabOnModifyUserVirtualCurrency;

        public delegate void PlayfabGetAccountInfo(GetAccountInfoResult result);
        public static event PlayfabGetAccountInfo OnPlayfabGetAccountInfo;

        public delegate void PlayfabOnGetTitleData(PlayFab.ClientModels.GetTitleDataResult result);
        public static event PlayfabOnGetTitleData OnPlayfabOnGetTitleData;

        public delegate void PlayfabOnUpdateUserTitleDisplayName(PlayFab.ClientModels.UpdateUserTitleDisplayNameResult result);
        public static event PlayfabOnUpdateUserTitleDisplayName OnPlayfabOnUpdateUserTitleDisplayName;

        /// <summary>
        /// Stores this component in the static field so that PlayFab request code can pass its
        /// success methods as callbacks.
        /// </summary>
        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Clears five login call names in one go, whichever login call produced the result; the
        /// result is not read to choose among them.
        /// </summary>
        public void OnLoginSuccess(LoginResult result)
        {
            // Unlike the other handlers, the waits are cleared here before subscribers run. Login
            // subscribers therefore see the login as no longer awaited.
            PlayfabErrorHandler.Instance.StopWaiting("LoginWithAndroidDeviceID");
            PlayfabErrorHandler.Instance.StopWaiting("LoginWithIOSDeviceID");
            PlayfabErrorHandler.Instance.StopWaiting("LoginWithCustomId");
            PlayfabErrorHandler.Instance.StopWaiting("LoginWithPlayFab");
            PlayfabErrorHandler.Instance.StopWaiting("LoginWithEmail");

            // Raising an event with no subscribers would throw a NullReferenceException, so every
            // handler first checks for null.
            if (OnPlayfabLogin != null)
                OnPlayfabLogin(result);
        }

        public void OnLinkCustomIDSuccess(LinkCustomIDResult result)
        {
            // Subscribers run first and StopWaiting second. If a subscriber throws, the exception
            // escapes this method and the StopWaiting call below it is not reached. The same order
            // holds in every handler after this one.
            if (OnPlayfabLinkCustom != null)
                OnPlayfabLinkCustom(result);
            // StopWaiting is keyed by this string only. Renaming it changes which wait entry is
            // cleared, even though the method and event names stay the same.
            PlayfabErrorHandler.Instance.StopWaiting("LinkCustomID");
        }

        /// <summary>
        /// The call name cleared is "LinkAndroidID". It is not derived from the method name, so
        /// keep it in step with the name used when the call was started.
        /// </summary>
        public void OnLinkAbdroidIDSuccess(LinkAndroidDeviceIDResult result)
        {
            if (OnPlayfabLinkAndroid != null)
                OnPlayfabLinkAndroid(result);
            PlayfabErrorHandler.Instance.StopWaiting("LinkAndroidID");
        }

        public void OnLinkIosIDSuccess(LinkIOSDeviceIDResult result)
        {
            if (OnPlayfabLinkIOS != null)
                OnPlayfabLinkIOS(result);
            PlayfabErrorHandler.Instance.StopWaiting("LinkIosID");
        }

        /// <summary>
        /// Subscribers get the full inventory result object; nothing here filters or copies it.
        /// </summary>
        public void OnGetUserInventorySuccess(PlayFab.ClientModels.GetUserInventoryResult result)
        {
            if (OnPlayfabGetUserInventory != null)
                OnPlayfabGetUserInventory(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetUserInventory");
        }

        public void OnAddUsernamePasswordSuccess(AddUsernamePasswordResult result)
        {
            if (OnPlayfabAddUsernamePassword != null)
                OnPlayfabAddUsernamePassword(result);
            PlayfabErrorHandler.Instance.StopWaiting("AddUsernamePassword");
        }

        public void OnAddOrUpdateContactEmailSuccess(AddOrUpdateContactEmailResult result)
        {
           if (OnPlayfabAddOrUpdateContactEmail != null)
                OnPlayfabAddOrUpdateContactEmail(result);
            PlayfabErrorHandler.Instance.StopWaiting("AddOrUpdateContactEmail");
        }

        /// <summary>
        /// The event is named OnPlayfabGetPlayerInfo, but the wait name is "GetPlayerCombinedInfo".
        /// The two names are independent.
        /// </summary>
        public void OnGetPlayerCombinedInfoSuccess(PlayFab.ClientModels.GetPlayerCombinedInfoResult result)
        {
            if (OnPlayfabGetPlayerInfo != null)
                OnPlayfabGetPlayerInfo(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetPlayerCombinedInfo");
        }

        public void OnGetPlayerProfileSuccess(PlayFab.ClientModels.GetPlayerProfileResult result)
        {
            if (OnPlayfabGetProfile != null)
                OnPlayfabGetProfile(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetPlayerProfile");
        }

        public void OnGetPlayerStatisticsSuccess(PlayFab.ClientModels.GetPlayerStatisticsResult result)
        {
            if (OnPlayfabGetPlayerStatistics != null)
                OnPlayfabGetPlayerStatistics(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetPlayerStatistics");
        }

        /// <summary>
        /// Takes a ServerModels result, unlike the statistics read above, which takes a
        /// ClientModels result.
        /// </summary>
        public void OnUpdatePlayerStatisticsSuccess(PlayFab.ServerModels.UpdatePlayerStatisticsResult result)
        {
            if (OnPlayfabUpdatePlayerStatistics != null)
                OnPlayfabUpdatePlayerStatistics(result);
            PlayfabErrorHandler.Instance.StopWaiting("UpdatePlayerStatistics");
        }

        public void OnUpdateUserDataSuccess(PlayFab.ClientModels.UpdateUserDataResult result)
        {
            if (OnPlayfabUpdateUserData != null)
                OnPlayfabUpdateUserData(result);
            PlayfabErrorHandler.Instance.StopWaiting("UpdateUserData");
        }

        public void OnGetUserDataSuccess(PlayFab.ClientModels.GetUserDataResult result)
        {
            if (OnPlayfabGetUserData != null)
                OnPlayfabGetUserData(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetUserData");
        }

        public void OnGetTimeSuccess(PlayFab.ClientModels.GetTimeResult result)
        {
            if (OnPlayfabGetTime != null)
                OnPlayfabGetTime(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetTime");
        }

        public void OnGetAccountInfoSuccess(GetAccountInfoResult result)
        {
            if (OnPlayfabGetAccountInfo != null)
                OnPlayfabGetAccountInfo(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetAccountInfo");
        }

        public void OnGetTitleDataSuccess(PlayFab.ClientModels.GetTitleDataResult result)
        {
            if (OnPlayfabOnGetTitleData != null)
                OnPlayfabOnGetTitleData(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetTitleData");
        }

        /// <summary>
        /// The wait name "UpdateDisplayName" is shorter than the method and event names. Use it
        /// exactly as written.
        /// </summary>
        public void OnUpdateUserTitleDisplayNameSuccess(PlayFab.ClientModels.UpdateUserTitleDisplayNameResult result)
        {
            if (OnPlayfabOnUpdateUserTitleDisplayName != null)
                OnPlayfabOnUpdateUserTitleDisplayName(result);
            PlayfabErrorHandler.Instance.StopWaiting("UpdateDisplayName");
        }

        public delegate void PlayfabGetCatalogItems(PlayFab.ClientModels.GetCatalogItemsResult result);
        public static event PlayfabGetCatalogItems OnPlayfabGetCatalogItems;
        /// <summary>
        /// The delegate and event are declared right beside their handler. The braces around the
        /// raise do not change the check-then-raise behaviour.
        /// </summary>
        public void GetCatalogItemsSuccess(PlayFab.ClientModels.GetCatalogItemsResult result)
        {
            if (OnPlayfabGetCatalogItems != null)
            {
                OnPlayfabGetCatalogItems(result);
            }
            PlayfabErrorHandler.Instance.StopWaiting("GetCatalogItems");
        }

        public delegate void PlayfabGetItem(GrantItemsToUserResult result);
        public static event PlayfabGetItem OnPlayfabGetItem;
        /// <summary>
        /// One grant result clears two call names, "GetItem" and "GetItemFromCatalog", so either
        /// request can finish through this handler.
        /// </summary>
        public void OnGetItemSuccess(GrantItemsToUserResult result)
        {
            if (OnPlayfabGetItem != null)
                OnPlayfabGetItem(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetItem");
            PlayfabErrorHandler.Instance.StopWaiting("GetItemFromCatalog");
        }

        public delegate void PlayfabUnlockContainer(PlayFab.ClientModels.UnlockContainerItemResult result);
        public static event PlayfabUnlockContainer OnUnlockContainer;

        public delegate void PlayfabGetRandomResultTables(PlayFab.ServerModels.GetRandomResultTablesResult result);
        public static event PlayfabGetRandomResultTables OnPlayfabGetRandomResultTables;

        /// <summary>
        /// EmptyResponse has no payload, so subscribers to this event learn only that the update
        /// succeeded.
        /// </summary>
        public delegate void PlayfabUpdateItem(PlayFab.ServerModels.EmptyResponse result);
        public static event PlayfabUpdateItem OnPlayfabUpdateItem;

        public delegate void PlayfabConsumeItem(PlayFab.ClientModels.ConsumeItemResult result);
        public static event PlayfabConsumeItem OnPlayfabConsumeItem;

        public delegate void PlayfabRevokeItem(PlayFab.ServerModels.RevokeInventoryResult result);
        public static event PlayfabRevokeItem OnPlayfabRevokeItem;

        public delegate void PlayfabPurchaseItem(PurchaseItemResult result);
        public static event PlayfabPurchaseItem OnPlayfabPurchaseItem;
        /// <summary>
        /// PurchaseItemResult is unqualified; the namespaces in scope decide which model type it
        /// is.
        /// </summary>
        public void OnPurchaseItemSuccess(PurchaseItemResult result)
        {
            if (OnPlayfabPurchaseItem != null)
                OnPlayfabPurchaseItem(result);
            PlayfabErrorHandler.Instance.StopWaiting("PurchaseItem");
        }

        public void OnUpdateUserInventoryItemSuccess(PlayFab.ServerModels.EmptyResponse result)
        {
            if(OnPlayfabUpdateItem != null)
                OnPlayfabUpdateItem(result);
            PlayfabErrorHandler.Instance.StopWaiting("UpdateUserInventoryItem");
        }

        /// <summary>
        /// Does not notify subscribers directly. Instead it passes the chosen item id on to a
        /// queued GetTime call.
        /// </summary>
        public void OnEvaluateRandomResultTableSuccess(EvaluateRandomResultTableResult result)
        {
            // The id is logged only when running inside the Unity editor; player builds skip the
            // log.
            if (Application.isEditor)
                Debug.Log(result.ResultItemId);
            // The id becomes the only string in a fresh MessageValues, so whatever handles the
            // queued call finds it at Strings[0].
            MessageValues values = new MessageValues();
            values.Strings.Add(result.ResultItemId);

            // Queues "GetTime" under the PlayfabCalls call type and passes the two boolean flags
            // as true. The wait for "EvaluateRandomResultTable" is cleared only after the queueing
            // returns.
            PlayfabManager.Instance.AddCall("GetTime", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, values, true, true);
            PlayfabErrorHandler.Instance.StopWaiting("EvaluateRandomResultTable");
        }

        /// <summary>
        /// The event is named OnUnlockContainer, without the OnPlayfab prefix used elsewhere, and
        /// the wait name is "UnlockContainerInstance".
        /// </summary>
        public void OnUnlockContainerInstanceSuccess(PlayFab.ClientModels.UnlockContainerItemResult result)
        {
            if (OnUnlockContainer != null)
                OnUnlockContainer(result);
            PlayfabErrorHandler.Instance.StopWaiting("UnlockContainerInstance");
        }

        public void OnGetRandomResultTablesSuccess(PlayFab.ServerModels.GetRandomResultTablesResult result)
        {
            if(OnPlayfabGetRandomResultTables != null)
                OnPlayfabGetRandomResultTables(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetRandomResultTables");
        }

        /// <summary>
        /// One result type serves both adding and subtracting currency, so both wait names are
        /// cleared whichever operation ran.
        /// </summary>
        public void OnModifyUserVirtualCurrencySuccess(PlayFab.ServerModels.ModifyUserVirtualCurrencyResult result)
        {
            if (OnPlayfabOnModifyUserVirtualCurrency != null)
                OnPlayfabOnModifyUserVirtualCurrency(result);
            PlayfabErrorHandler.Instance.StopWaiting("AddUserVirtualCurrency");
            PlayfabErrorHandler.Instance.StopWaiting("SubtractUserVirtualCurrency");
        }

        public void OnConsumeItemSuccess(PlayFab.ClientModels.ConsumeItemResult result)
        {
            if (OnPlayfabConsumeItem != null)
                OnPlayfabConsumeItem(result);
            PlayfabErrorHandler.Instance.StopWaiting("ConsumeItem");
        }

        /// <summary>
        /// The wait name is "RevokeItem", not the longer method name.
        /// </summary>
        public void OnRevokeInventoryItemSuccess(PlayFab.ServerModels.RevokeInventoryResult result)
        {
            if (OnPlayfabRevokeItem != null)
                OnPlayfabRevokeItem(result);
            PlayfabErrorHandler.Instance.StopWaiting("RevokeItem");
        }

        /// <summary>
        /// The two leaderboard events take ServerModels result types, so subscribers must use the
        /// ServerModels classes, not the ClientModels ones.
        /// </summary>
        public delegate void PlayfabOnGetLeaderboardAroundUser(PlayFab.ServerModels.GetLeaderboardAroundUserResult result);
        public static event PlayfabOnGetLeaderboardAroundUser OnPlayfabOnGetLeaderboardAroundUser;
        public delegate void PlayfabOnGetLeaderboard(PlayFab.ServerModels.GetLeaderboardResult result);
        public static event PlayfabOnGetLeaderboard OnPlayfabOnGetLeaderboard;
        /// <summary>
        /// Raises the around-user leaderboard event and then clears "GetLeaderboardAroundUser". The
        /// method has no On prefix, like GetCatalogItemsSuccess.
        /// </summary>
        public void GetLeaderboardAroundUserSuccess(PlayFab.ServerModels.GetLeaderboardAroundUserResult result)
        {
            if(OnPlayfabOnGetLeaderboardAroundUser != null)
                OnPlayfabOnGetLeaderboardAroundUser(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetLeaderboardAroundUser"); 
        }

        /// <summary>
        /// Same pattern for the full leaderboard: raise if subscribed, then clear "GetLeaderboard".
        /// </summary>
        public void GetLeaderboardSuccess(PlayFab.ServerModels.GetLeaderboardResult result)
        {
            if (OnPlayfabOnGetLeaderboard != null)
                OnPlayfabOnGetLeaderboard(result);
            PlayfabErrorHandler.Instance.StopWaiting("GetLeaderboard");
        }

    }
}
