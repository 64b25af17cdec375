/*
 * Turns positional MessageValues payloads into PlayFab requests for login, account linking,
 * account updates, statistics, user data and title queries. Each public method reads its arguments
 * by index from the payload's Strings, Booleans or Integers lists, builds one request and sends
 * it, so results arrive later through callbacks rather than as return values. Successes go to
 * named methods on the PlayfabSuccessHandler singleton, and failures go to
 * PlayfabErrorHandler.Instance.OnFailure. The class holds no fields of its own. The profile and
 * statistics calls read the static PlayfabCalls.PlayfabId, so they see whatever value it holds at
 * call time.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

namespace My_Playfab
{ 
    public class PlayfabUserCalls : MonoBehaviour
    {

        #region LOGIN

        #region Android Device ID
        /// <summary>
        /// Logs in with a device identifier. Booleans[0] is the create-account flag. Strings may
        /// hold any of the ten flag names below, in any position. Matching is exact and
        /// case-sensitive, and a string that matches no name is ignored.
        /// </summary>
        public void LoginWithAndroidDeviceID(My_General.MessageValues values)
        {
            // Booleans[0] is read before anything else, so an empty Booleans list throws here and
            // no login is attempted.
            bool CreateAccount = values.Booleans[0];

            // Every combined-info flag starts unset, so only the names found in Strings ask the
            // login response for extra data. Example: Strings = ["GetUserData", "GetTitleData"]
            // sets just those two flags and leaves the other eight off.
            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();

            if (values.Strings.Contains("GetCharacterInventories"))
            {
                param.GetCharacterInventories = true;
            }
            if (values.Strings.Contains("GetCharacterList"))
            {
                param.GetCharacterList = true;
            }
            if (values.Strings.Contains("GetPlayerProfile"))
            {
                param.GetPlayerProfile = true;
            }
            if (values.Strings.Contains("GetPlayerStatistics"))
            {
                param.GetPlayerStatistics = true;
            }
            if (values.Strings.Contains("GetTitleData"))
            {
                param.GetTitleData = true;
            }
            if (values.Strings.Contains("GetUserAccountInfo"))
            {
                param.GetUserAccountInfo = true;
            }
            if (values.Strings.Contains("GetUserData"))
            {
                param.GetUserData = true;
            }
            if (values.Strings.Contains("GetUserInventory"))
            {
                param.GetUserInventory = true;
            }
            if (values.Strings.Contains("GetUserReadOnlyData"))
            {
                param.GetUserReadOnlyData = true;
            }
            if (values.Strings.Contains("GetUserVirtualCurrency"))
            {
                param.GetUserVirtualCurrency = true;
            }

            // In the editor, the device identifier is replaced by
            // PlayfabCalls.Instance.EditorTestId whenever that differs from string.Empty. Editor
            // runs then log in under that ID rather than the machine's own identifier.
            string ID = SystemInfo.deviceUniqueIdentifier;
            if (Application.isEditor && PlayfabCalls.Instance.EditorTestId != string.Empty)
                ID = PlayfabCalls.Instance.EditorTestId;

            // If the ID is unknown, the CreateAccount value from the payload decides whether a new
            // account is made or the login fails.
            var request = new LoginWithAndroidDeviceIDRequest()
            {
                AndroidDeviceId = ID,
                CreateAccount = CreateAccount,
                InfoRequestParameters = param,
            };
            // Returns at once. OnLoginSuccess or OnFailure runs later, when the call completes.
            PlayFabClientAPI.LoginWithAndroidDeviceID(request, PlayfabSuccessHandler.Instance.OnLoginSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion Android Device ID

        #region Ios Device ID
        /// <summary>
        /// Uses the same flag handling as the Android login. The identifier is always
        /// SystemInfo.deviceUniqueIdentifier, with no editor override.
        /// </summary>
        public void LoginWithIOSDeviceID(My_General.MessageValues values)
        {
            bool CreateAccount = values.Booleans[0];

            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();

            if (values.Strings.Contains("GetCharacterInventories"))
            {
                param.GetCharacterInventories = true;
            }
            if (values.Strings.Contains("GetCharacterList"))
            {
                param.GetCharacterList = true;
            }
            if (values.Strings.Contains("GetPlayerProfile"))
            {
                param.GetPlayerProfile = true;
            }
            if (values.Strings.Contains("GetPlayerStatistics"))
            {
                param.GetPlayerStatistics = true;
            }
            if (values.Strings.Contains("GetTitleData"))
            {
                param.GetTitleData = true;
            }
            if (values.Strings.Contains("GetUserAccountInfo"))
            {
                param.GetUserAccountInfo = true;
            }
            if (values.Strings.Contains("GetUserData"))
            {
                param.GetUserData = true;
            }
            if (values.Strings.Contains("GetUserInventory"))
            {
                param.GetUserInventory = true;
            }
            if (values.Strings.Contains("GetUserReadOnlyData"))
            {
                param.GetUserReadOnlyData = true;
            }
            if (values.Strings.Contains("GetUserVirtualCurrency"))
            {
                param.GetUserVirtualCurrency = true;
            }

            var request = new LoginWithIOSDeviceIDRequest()
            {
                DeviceId = SystemInfo.deviceUniqueIdentifier,
                CreateAccount = CreateAccount,
                InfoRequestParameters = param
            };
            PlayFabClientAPI.LoginWithIOSDeviceID(request, PlayfabSuccessHandler.Instance.OnLoginSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion Ios Device ID

        #region Custom ID
        /// <summary>
        /// Strings[0] is the custom ID and Booleans[0] is the create flag. The flag checks below
        /// search the whole Strings list, index 0 included, so flag names can follow the ID in any
        /// order.
        /// </summary>
        public void LoginWithCustomId(My_General.MessageValues values)
        {
            string customID = values.Strings[0];
            bool CreateAccount = values.Booleans[0];

            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();

            if (values.Strings.Contains("GetCharacterInventories"))
            {
                param.GetCharacterInventories = true;
            }
            if (values.Strings.Contains("GetCharacterList"))
            {
                param.GetCharacterList = true;
            }
            if (values.Strings.Contains("GetPlayerProfile"))
            {
                param.GetPlayerProfile = true;
            }
            if (values.Strings.Contains("GetPlayerStatistics"))
            {
                param.GetPlayerStatistics = true;
            }
            if (values.Strings.Contains("GetTitleData"))
            {
                param.GetTitleData = true;
            }
            if (values.Strings.Contains("GetUserAccountInfo"))
            {
                param.GetUserAccountInfo = true;
            }
            if (values.Strings.Contains("GetUserData"))
            {
                param.GetUserData = true;
            }
            if (values.Strings.Contains("GetUserInventory"))
            {
                param.GetUserInventory = true;
            }
            if (values.Strings.Contains("GetUserReadOnlyData"))
            {
                param.GetUserReadOnlyData = true;
            }
            if (values.Strings.Contains("GetUserVirtualCurrency"))
            {
                param.GetUserVirtualCurrency = true;
            }

            var request = new LoginWithCustomIDRequest()
            {
                CustomId = customID,
                CreateAccount = CreateAccount,
                InfoRequestParameters = param
            };
            PlayFabClientAPI.LoginWithCustomID(request, PlayfabSuccessHandler.Instance.OnLoginSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion

        #region PlayFab Account
        /// <summary>
        /// Strings[0] is the username and Strings[1] is the password, with flag names after them.
        /// Example: ["player1", "pw", "GetUserInventory"] logs in and asks for the inventory only.
        /// Fewer than two strings throws before any request is built.
        /// </summary>
        public void LoginWithPlayFab(My_General.MessageValues values)
        {
            string username = values.Strings[0];
            string pass = values.Strings[1];

            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();

            if (values.Strings.Contains("GetCharacterInventories"))
            {
                param.GetCharacterInventories = true;
            }
            if (values.Strings.Contains("GetCharacterList"))
            {
                param.GetCharacterList = true;
            }
            if (values.Strings.Contains("GetPlayerProfile"))
            {
                param.GetPlayerProfile = true;
            }
            if (values.Strings.Contains("GetPlayerStatistics"))
            {
                param.GetPlayerStatistics = true;
            }
            if (values.Strings.Contains("GetTitleData"))
            {
                param.GetTitleData = true;
            }
            if (values.Strings.Contains("GetUserAccountInfo"))
            {
                param.GetUserAccountInfo = true;
            }
            if (values.Strings.Contains("GetUserData"))
            {
                param.GetUserData = true;
            }
            if (values.Strings.Contains("GetUserInventory"))
            {
                param.GetUserInventory = true;
            }
            if (values.Strings.Contains("GetUserReadOnlyData"))
            {
                param.GetUserReadOnlyData = true;
            }
            if (values.Strings.Contains("GetUserVirtualCurrency"))
            {
                param.GetUserVirtualCurrency = true;
            }

            // TitleId is taken from PlayFabSettings.TitleId, the title the SDK is configured for,
            // rather than from the payload.
            var request = new LoginWithPlayFabRequest()
            {
                Username = username,
                Password = pass,
                TitleId = PlayFabSettings.TitleId,
                InfoRequestParameters = param
            };
            PlayFabClientAPI.LoginWithPlayFab(request, PlayfabSuccessHandler.Instance.OnLoginSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Uses the same layout as LoginWithPlayFab, with an email address in Strings[0] instead of
        /// a username. The success and failure callbacks are the same shared login handlers.
        /// </summary>
        public void LoginWithEmail(My_General.MessageValues values)
        {
            string email = values.Strings[0];
            string pass = values.Strings[1];

            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();

            if (values.Strings.Contains("GetCharacterInventories"))
            {
                param.GetCharacterInventories = true;
            }
            if (values.Strings.Contains("GetCharacterList"))
            {
                param.GetCharacterList = true;
            }
            if (values.Strings.Contains("GetPlayerProfile"))
            {
                param.GetPlayerProfile = true;
            }
            if (values.Strings.Contains("GetPlayerStatistics"))
            {
                param.GetPlayerStatistics = true;
            }
            if (values.Strings.Contains("GetTitleData"))
            {
                param.GetTitleData = true;
            }
            if (values.Strings.Contains("GetUserAccountInfo"))
            {
                param.GetUserAccountInfo = true;
            }
            if (values.Strings.Contains("GetUserData"))
            {
                param.GetUserData = true;
            }
            if (values.Strings.Contains("GetUserInventory"))
            {
                param.GetUserInventory = true;
            }
            if (values.Strings.Contains("GetUserReadOnlyData"))
            {
                param.GetUserReadOnlyData = true;
            }
            if (values.Strings.Contains("GetUserVirtualCurrency"))
            {
                param.GetUserVirtualCurrency = true;
            }

            var request = new LoginWithEmailAddressRequest()
            {
                Email = email,
                Password = pass,
                TitleId = PlayFabSettings.TitleId,
                InfoRequestParameters = param
            };
            PlayFabClientAPI.LoginWithEmailAddress(request, PlayfabSuccessHandler.Instance.OnLoginSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion PlayFab Account

        #endregion

        #region LINK

        /// <summary>
        /// Strings[0] is the ID to link and Booleans[0] is sent as ForceLink. Both lists must have
        /// an entry, or indexing throws before anything is sent.
        /// </summary>
        public void LinkCustomID(My_General.MessageValues values)
        {
            string customID = values.Strings[0];
            bool ForceLink = values.Booleans[0];

            var request = new LinkCustomIDRequest { CustomId = customID, ForceLink = ForceLink };
            PlayFabClientAPI.LinkCustomID(request, PlayfabSuccessHandler.Instance.OnLinkCustomIDSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Links the ID given in Strings[0], not this device's own identifier. Success reaches
        /// OnLinkAbdroidIDSuccess.
        /// </summary>
        public void LinkAndroidID(My_General.MessageValues values)
        {
            string androidID = values.Strings[0];
            bool ForceLink = values.Booleans[0];

            var request = new LinkAndroidDeviceIDRequest { AndroidDeviceId = androidID, ForceLink = ForceLink };
            PlayFabClientAPI.LinkAndroidDeviceID(request, PlayfabSuccessHandler.Instance.OnLinkAbdroidIDSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Same shape as the Android link: the ID comes from Strings[0] and ForceLink from
        /// Booleans[0]. Success reaches OnLinkIosIDSuccess.
        /// </summary>
        public void LinkIosID(My_General.MessageValues values)
        {
            string iosID = values.Strings[0];
            bool ForceLink = values.Booleans[0];

            var request = new LinkIOSDeviceIDRequest { DeviceId = iosID, ForceLink = ForceLink };
            PlayFabClientAPI.LinkIOSDeviceID(request, PlayfabSuccessHandler.Instance.OnLinkIosIDSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        #endregion

        #region INVENTORY

        /// <summary>
        /// Sends a request with no fields set for the logged-in user's inventory. Results reach
        /// OnGetUserInventorySuccess.
        /// </summary>
        public void GetUserInventory(My_General.MessageValues values)
        {
            var request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, PlayfabSuccessHandler.Instance.OnGetUserInventorySuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion

        #region Update User Account

        /// <summary>
        /// Reads three strings in a fixed order: email, then password, then username. Nothing here
        /// checks their form, so swapped positions in the payload go into the wrong request fields.
        /// </summary>
        public void AddUsernamePassword(My_General.MessageValues values)
        {
            string AccountEmail = values.Strings[0];
            string AccountPassword = values.Strings[1];
            string Username = values.Strings[2];

            var request = new AddUsernamePasswordRequest()
            {
                Email = AccountEmail,
                Password = AccountPassword,
                Username = Username
            };
            PlayFabClientAPI.AddUsernamePassword(request, PlayfabSuccessHandler.Instance.OnAddUsernamePasswordSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Only Strings[0] is read. It becomes the contact email sent to PlayFab.
        /// </summary>
        public void AddOrUpdateContactEmail(My_General.MessageValues values)
        {
            string EmailAddress  = values.Strings[0];
            var request = new AddOrUpdateContactEmailRequest
            {
                EmailAddress = EmailAddress
            };
            PlayFabClientAPI.AddOrUpdateContactEmail(request, PlayfabSuccessHandler.Instance.OnAddOrUpdateContactEmailSuccess, PlayfabErrorHandler.Instance.OnFailure);
            
        }
        #endregion

        #region PlayerData
        /// <summary>
        /// Requests combined info with only the profile flag set, whatever the payload holds. The
        /// login methods, by contrast, take their flags from Strings.
        /// </summary>
        public void GetPlayerCombinedInfo(My_General.MessageValues values)
        {
            GetPlayerCombinedInfoRequestParams param = new GetPlayerCombinedInfoRequestParams();
            param.GetPlayerProfile = true;

            var request = new GetPlayerCombinedInfoRequest()
            {
                InfoRequestParameters = param,
            };

            PlayFabClientAPI.GetPlayerCombinedInfo(request, PlayfabSuccessHandler.Instance.OnGetPlayerCombinedInfoSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }


        /// <summary>
        /// Asks for the profile of the player whose ID is in the static PlayfabCalls.PlayfabId,
        /// with contact emails and linked accounts included in the view.
        /// </summary>
        public void GetPlayerProfile(My_General.MessageValues values)
        {
            PlayerProfileViewConstraints viewConstraints = new PlayerProfileViewConstraints();

            viewConstraints.ShowContactEmailAddresses = true;//returns a list of contact email addresses linked to the player's account
            viewConstraints.ShowLinkedAccounts = true;

            var request = new GetPlayerProfileRequest()
            {
                PlayFabId = PlayfabCalls.PlayfabId,
                ProfileConstraints = viewConstraints
            };
            PlayFabClientAPI.GetPlayerProfile(request, PlayfabSuccessHandler.Instance.OnGetPlayerProfileSuccess, PlayfabErrorHandler.Instance.OnFailure);

        }

        #endregion

        #region PlayerStats
        /// <summary>
        /// Sends a request with no fields set. The statistics arrive in
        /// OnGetPlayerStatisticsSuccess.
        /// </summary>
        public void GetPlayerStatistics(My_General.MessageValues values)
        {
            var request = new GetPlayerStatisticsRequest();
            PlayFabClientAPI.GetPlayerStatistics(request, PlayfabSuccessHandler.Instance.OnGetPlayerStatisticsSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Builds one statistic update per entry in Strings, using Strings[i] as the name and
        /// Integers[i] as the value. Integers needs at least as many entries as Strings, or
        /// indexing throws, and extra integers are never read. Example: Strings = ["Kills", "Wins"]
        /// with Integers = [12, 3] gives Kills = 12 and Wins = 3.
        /// </summary>
        public void UpdatePlayerStatistics(My_General.MessageValues values)
        {
            List<PlayFab.ServerModels.StatisticUpdate> param = new List<PlayFab.ServerModels.StatisticUpdate>();
            for (int i = 0; i < values.Strings.Count; i++)
            {
                PlayFab.ServerModels.StatisticUpdate stat;
                stat = new PlayFab.ServerModels.StatisticUpdate();
                stat.StatisticName = values.Strings[i];
                stat.Value = values.Integers[i];
                param.Add(stat);
            }
            // Unlike the other calls here, this uses the server models and PlayFabServerAPI. The
            // player ID comes from PlayfabCalls.PlayfabId.
            var request = new PlayFab.ServerModels.UpdatePlayerStatisticsRequest()
            {
                Statistics = param,
                PlayFabId = PlayfabCalls.PlayfabId
            };
            PlayFabServerAPI.UpdatePlayerStatistics(request, PlayfabSuccessHandler.Instance.OnUpdatePlayerStatisticsSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        #endregion

        #region PlayerData

        /// <summary>
        /// Reads Strings as alternating keys and values. Example: ["level", "4", "coins", "120"]
        /// becomes level = 4 and coins = 120. An empty list sends an empty Data dictionary.
        /// </summary>
        public void UpdateUserData(My_General.MessageValues values)
        {
            Dictionary<string, string> DataDict = new Dictionary<string, string>();

            // Stepping by two keeps i on key positions. An odd count makes the last Strings[i + 1]
            // out of range, and a repeated key makes Dictionary.Add throw. Either way, no request
            // is sent.
            for (int i = 0; i < values.Strings.Count; i += 2)
            {
                DataDict.Add(values.Strings[i], values.Strings[i + 1]);
            }

            var request = new UpdateUserDataRequest()
            {
                Data = DataDict
            };
            PlayFabClientAPI.UpdateUserData(request, PlayfabSuccessHandler.Instance.OnUpdateUserDataSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }


        /// <summary>
        /// Every string in the payload becomes a key to fetch, in the same order. An empty Strings
        /// list sends an empty Keys list.
        /// </summary>
        public void GetUserData(My_General.MessageValues values)
        {
            List<string> param = new List<string>();
            for (int i = 0; i < values.Strings.Count; i++)
            {
                param.Add(values.Strings[i]);
            }

            var request = new GetUserDataRequest()
            {
                Keys = param
            };
            PlayFabClientAPI.GetUserData(request, PlayfabSuccessHandler.Instance.OnGetUserDataSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion

        #region PlayerAccount
        /// <summary>
        /// Sends a request with no fields set. The server time reaches OnGetTimeSuccess.
        /// </summary>
        public void GetTime(My_General.MessageValues values)
        {
            var request = new GetTimeRequest();
            PlayFabClientAPI.GetTime(request, PlayfabSuccessHandler.Instance.OnGetTimeSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        
        /// <summary>
        /// Sends a request with no keys set. The reply is handled by OnGetTitleDataSuccess.
        /// </summary>
        public void GetTitleData(My_General.MessageValues values)
        {
            var request = new GetTitleDataRequest();
            PlayFabClientAPI.GetTitleData(request, PlayfabSuccessHandler.Instance.OnGetTitleDataSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        /// <summary>
        /// Looks up the account whose PlayFab ID is in Strings[0]. That ID comes from the payload,
        /// not from PlayfabCalls.PlayfabId.
        /// </summary>
        public void GetAccountInfo(My_General.MessageValues values)
        {
            var request = new GetAccountInfoRequest() { PlayFabId = values.Strings[0] };
            PlayFabClientAPI.GetAccountInfo(request, PlayfabSuccessHandler.Instance.OnGetAccountInfoSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
        #endregion

        #region User
        /// <summary>
        /// Sets the title display name to Strings[0]. The result reaches
        /// OnUpdateUserTitleDisplayNameSuccess, and failures reach the shared error handler.
        /// </summary>
        public void UpdateDisplayName(My_General.MessageValues values)
        {
            var request = new UpdateUserTitleDisplayNameRequest() { DisplayName = values.Strings[0] };
            PlayFabClientAPI.UpdateUserTitleDisplayName(request, PlayfabSuccessHandler.Instance.OnUpdateUserTitleDisplayNameSuccess, PlayfabErrorHandler.Instance.OnFailure);

        }
        #endregion
    }
}
