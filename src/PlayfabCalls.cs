/*
 * Drives PlayFab sign-in and account linking and shows the results on the loading screen and
 * account UI. Start subscribes the success callbacks, picks the platform, resets the loading
 * slider and, with AutoLogin, calls LoginAtDevice, which chooses a saved username/password login
 * or a device login. Every request goes to PlayfabManager.Instance.AddCall by name, with its
 * arguments packed in a MessageValues, and results return through PlayfabSuccessHandler events,
 * some of which chain further requests. UI requests arrive through MainCallManager.OnCallMethod
 * and are dispatched on their ID in UICall, while HasLogin and NoInternet decide when the
 * no-internet window appears.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using My_General;
using My_Playfab;
using UnityEngine.UI;

/// <summary>
/// The PlayfabSuccessHandler subscriptions made in Start are removed only in OnDestroy, while the
/// UI subscription follows OnEnable and OnDisable.
/// </summary>
public class PlayfabCalls : MonoBehaviour
{
    public static string PlayfabId = "";

    /// <summary>
    /// Assigned in Start rather than Awake, so it stays null until this component's Start has run;
    /// scripts that read it earlier get null.
    /// </summary>
    public static PlayfabCalls Instance = null;

    /// <summary>
    /// Passed to PlayfabManager.SetPlayfabTitleId in Start, before any login request can be sent.
    /// </summary>
    public string GameId;

    /// <summary>
    /// When true, Start logs in at once with create set to true. Otherwise login waits for an
    /// explicit LoginAtDevice call, and the 5-second check still shows the no-internet window if no
    /// login has succeeded by then.
    /// </summary>
    public bool AutoLogin;
    /// <summary>
    /// Start overwrites this only outside the editor, so in the editor the inspector value decides
    /// which login and link requests are sent.
    /// </summary>
    public My_General.PlayfabEnums.PlayfabAppliccationPlatform CurPlatform = My_General.PlayfabEnums.PlayfabAppliccationPlatform.Android;

    [HideInInspector]
    public GameObject RegisterButton, LinkAccountButton;

    [HideInInspector]
    public Button RegisterWindowButton, LinkAccountWindowButton;//Windows buttons

    /// <summary>
    /// Filled by UICall when a registration is sent, and written to SPrefs only after
    /// AddUsernamePassword succeeds.
    /// </summary>
    [HideInInspector]
    public string LastSendUsername, LastSendPassword, LastSendEmail;

    //if the user register/link
    public bool SendToLink = false;

    /// <summary>
    /// Only honoured in the editor: LoginAtDevice clears it in builds, so stored credentials are
    /// always used there whenever a username is saved.
    /// </summary>
    public bool ignoreSavedata = false;//Ignore saving data for testing

    [HideInInspector]
    public string PhotonName;

    //Called to retrieve the current player's ID
    public string RetPhotonName()
    {
        return PhotonName;
    }

    //Extra information requested at login
    public bool GetCharacterInventories, GetCharacterList, GetPlayerProfile, GetPlayerStatistics, GetTitleData, GetUserAccountInfo, GetUserData, GetUserInventory, GetUserReadOnlyData, GetUserVirtualCurrency;

    /// <summary>
    /// Sends GetTime at once and then again every 600 seconds (10 minutes) for as long as the
    /// coroutine runs. PlayfabLogin starts it by name so it can also be stopped by name.
    /// </summary>
    IEnumerator ResetTime()
    {
        // A single empty MessageValues is reused for every GetTime call in the loop.
        MessageValues sendValues = new MessageValues();

        while (true)
        {
            PlayfabManager.Instance.AddCall("GetTime", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

            yield return new WaitForSeconds(600);
        }
    }

    /// <summary>
    /// The order matters: the title id and the callbacks are set up before AutoLogin sends
    /// anything, so the login result always finds its handler subscribed.
    /// </summary>
    private void Start()
    {
        if (Audio_Manager.Instance)
        {
            Audio_Manager.Instance.PlayMenuMusic();
        }
        Instance = this;

        //Title number
        PlayfabManager.SetPlayfabTitleId(GameId);

        #region Register Playfab Calls
        // These subscriptions are removed in OnDestroy, not OnDisable, so a disabled component
        // still receives PlayFab results.
        PlayfabSuccessHandler.OnPlayfabLogin += new PlayfabSuccessHandler.PlayfabLogin(PlayfabLogin);
        PlayfabSuccessHandler.OnPlayfabGetPlayerInfo += new PlayfabSuccessHandler.PlayfabGetPlayerInfo(GetPlayerInfo);

        PlayfabSuccessHandler.OnPlayfabAddUsernamePassword += new PlayfabSuccessHandler.PlayfabAddUsernamePassword(AddedUsernamePassword);
        PlayfabSuccessHandler.OnPlayfabAddOrUpdateContactEmail += new PlayfabSuccessHandler.PlayfabAddOrUpdateContactEmail(AddedContactEmail);
        PlayfabSuccessHandler.OnPlayfabGetProfile += new PlayfabSuccessHandler.PlayfabGetProfile(GetPlayerProfileCall);

        PlayfabSuccessHandler.OnPlayfabLinkAndroid += new PlayfabSuccessHandler.PlayfabLinkAndroid(LinkAndroid);
        PlayfabSuccessHandler.OnPlayfabLinkCustom += new PlayfabSuccessHandler.PlayfabLinkCustom(LinkCustom);
        PlayfabSuccessHandler.OnPlayfabLinkIOS += new PlayfabSuccessHandler.PlayfabLinkIOS(LinkIos);
        #endregion

        //Target platform
        if (!Application.isEditor)
        {
            // Any runtime platform other than Android or iPhone falls back to PC, which uses the
            // custom-ID login and link.
            if (Application.platform == RuntimePlatform.Android)
            {
                CurPlatform = My_General.PlayfabEnums.PlayfabAppliccationPlatform.Android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                CurPlatform = My_General.PlayfabEnums.PlayfabAppliccationPlatform.Ios;
            }
            else
            {
                CurPlatform = My_General.PlayfabEnums.PlayfabAppliccationPlatform.PC;
            }
        }

        // Hidden at start; in this class only NoInternetWindow shows it again.
        LoadingController.Instance.ReconnectButton.gameObject.SetActive(false);

        //Set loading bar
        CallValues sendCall = new CallValues();
        // SetLoadingSlider is sent with integer 0 and boolean true; NoInternetWindow sends the
        // same values to reset the bar.
        sendCall.ID = "SetLoadingSlider";
        sendCall.values = new MessageValues();
        sendCall.values.Integers.Add(0);
        sendCall.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(sendCall);

        if (AutoLogin)
        {
            LoginAtDevice(true);
        }

        // Started by name. The coroutine waits 5 seconds and then checks HasLogin exactly once.
        StartCoroutine("CheckingInternetConnection");
    }

    IEnumerator CheckingInternetConnection()
    {
        yield return new WaitForSeconds(5);

        // HasLogin is set only by PlayfabLogin, so any login that has not succeeded within 5
        // seconds, whatever the cause, is shown as no internet access.
        if (!HasLogin)
        {
            NoInternetWindow();
        }
    }

    /// <summary>
    /// Puts the loading screen into the offline state: disables Ui_Manager.Instance.mainGR, resets
    /// the slider and bar to 0, shows the message and the reconnect button, and stops StartCalls on
    /// PlayerInfosCalls when that instance exists.
    /// </summary>
    public void NoInternetWindow()
    {
        Ui_Manager.Instance.mainGR.enabled = false;
        // Nothing in this class clears NoInternet, so once it is set Update never calls this
        // window again.
        NoInternet = true;
        CallValues sendCall = new CallValues();
        sendCall.ID = "SetLoadingSlider";
        sendCall.values = new MessageValues();
        sendCall.values.Integers.Add(0);
        sendCall.values.Booleans.Add(true);
        MainCallManager.Instance.CallTheMethod(sendCall);

        LoadingController.Instance.LoadingBar.fillAmount = 0;
        LoadingController.Instance.LoadingText.text = "NO INTERNET ACCESS";
        LoadingController.Instance.ReconnectButton.gameObject.SetActive(true);
        if (PlayerInfosCalls.Instance)
        {
            // StopCoroutine with a string only stops a coroutine that was started with the same
            // string name.
            PlayerInfosCalls.Instance.StopCoroutine("StartCalls");
        }
    }

    public bool HasLogin = false;

    bool NoInternet = false;

    /// <summary>
    /// Catches a session lost after a successful login: HasLogin is true while PlayFabClientAPI
    /// reports no logged-in client. The check runs every frame until the window has been shown.
    /// </summary>
    private void Update()
    {
        if (HasLogin && !PlayFabClientAPI.IsClientLoggedIn() && !NoInternet)
        {
            NoInternetWindow();
        }
    }

    //Called at the reconnect button on the loading scene
    void ReConnect()
    {
        // Reloads the scene at build index 0; it is reached from UICall with the ID Reconnect.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The Android, custom and iOS link callbacks all do the same thing: they close window 1 with a
    /// DisableWindow call, while the registration path closes window 0.
    /// </summary>
    void LinkAndroid(LinkAndroidDeviceIDResult results)
    {
        CallValues sendCall = new CallValues();
        sendCall.ID = "DisableWindow";
        sendCall.values.Integers.Add(1);
        MainCallManager.Instance.CallTheMethod(sendCall);
    }
    void LinkCustom(LinkCustomIDResult result)
    {
        CallValues sendCall = new CallValues();
        sendCall.ID = "DisableWindow";
        sendCall.values.Integers.Add(1);
        MainCallManager.Instance.CallTheMethod(sendCall);
    }

    void LinkIos(LinkIOSDeviceIDResult result)
    {
        CallValues sendCall = new CallValues();
        sendCall.ID = "DisableWindow";
        sendCall.values.Integers.Add(1);
        MainCallManager.Instance.CallTheMethod(sendCall);
    }


    //login at PlayFab
    public void LoginAtDevice(bool create)
    {
        // Builds force ignoreSavedata off, so only editor sessions can skip stored credentials.
        if (!Application.isEditor)
        {
            ignoreSavedata = false;
        }

        // A stored username selects the username/password login. Otherwise the device login for
        // CurPlatform is used, and the create flag reaches only that branch.
        if (SPrefs.HasKey("username") && !ignoreSavedata)
        {
            MessageValues sendMessageValues = new MessageValues();
            sendMessageValues.Strings.Add(SPrefs.GetString("username"));
            sendMessageValues.Strings.Add(SPrefs.GetString("password"));

            #region Advanced player settings login
            // The flags checked below append their names, in this fixed order, after the username
            // and password. For example, with only GetPlayerProfile and GetUserData on, the
            // strings are username, password, GetPlayerProfile, GetUserData.
            if (GetCharacterList)
            {
                sendMessageValues.Strings.Add("GetCharacterList");
            }
            if (GetPlayerProfile)
            {
                sendMessageValues.Strings.Add("GetPlayerProfile");
            }
            if (GetPlayerStatistics)
            {
                sendMessageValues.Strings.Add("GetPlayerStatistics");
            }
            if (GetTitleData)
            {
                sendMessageValues.Strings.Add("GetTitleData");
            }
            if (GetUserAccountInfo)
            {
                sendMessageValues.Strings.Add("GetUserAccountInfo");
            }
            if (GetUserData)
            {
                sendMessageValues.Strings.Add("GetUserData");
            }
            if (GetUserInventory)
            {
                sendMessageValues.Strings.Add("GetUserInventory");
            }
            if (GetUserReadOnlyData)
            {
                sendMessageValues.Strings.Add("GetUserReadOnlyData");
            }
            if (GetUserVirtualCurrency)
            {
                sendMessageValues.Strings.Add("GetUserVirtualCurrency");
            }
            #endregion

            PlayfabManager.Instance.AddCall("LoginWithPlayFab", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
        }
        else
        {
            // A CurPlatform value other than Android, Ios or PC sends no login request at all.
            if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Android)
            {
                //Sending the login message
                MessageValues sendMessageValues = new MessageValues();
                sendMessageValues.Booleans.Add(create);
                //send the call
                PlayfabManager.Instance.AddCall("LoginWithAndroidDeviceID", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
            }
            else if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Ios)
            {
                //Sending the login message
                MessageValues sendMessageValues = new MessageValues();
                sendMessageValues.Booleans.Add(create);
                //send the call
                PlayfabManager.Instance.AddCall("LoginWithIOSDeviceID", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
            }
            else if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.PC)
            {
                //Sending the login message
                MessageValues sendMessageValues = new MessageValues();
                // In the editor, a non-empty EditorTestId replaces the device identifier so a
                // tester can log in under a chosen custom ID. Otherwise
                // SystemInfo.deviceUniqueIdentifier is sent.
                if (Application.isEditor && EditorTestId != "")
                {
                    sendMessageValues.Strings.Add(EditorTestId);
                }
                else
                {
                    sendMessageValues.Strings.Add(SystemInfo.deviceUniqueIdentifier);
                }
                sendMessageValues.Booleans.Add(create);
                //send the call
                PlayfabManager.Instance.AddCall("LoginWithCustomId", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
            }
        }
    }

    //Linking a device to your playfab account
    public void LinkPlatform(bool forceLink)
    {
        // Links SystemInfo.deviceUniqueIdentifier to the logged-in account under the call name for
        // CurPlatform, passing forceLink through. Unlike the PC login, the PC link never uses
        // EditorTestId. PlayfabLogin calls this with true when SendToLink is set, and success
        // closes window 1 through the matching link callback.
        if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Android)
        {
            MessageValues sendMessageValues = new MessageValues();
            sendMessageValues.Strings.Add(SystemInfo.deviceUniqueIdentifier);
            sendMessageValues.Booleans.Add(forceLink);
            //send the call
            PlayfabManager.Instance.AddCall("LinkAndroidID", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
        }
        else if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Ios)
        {
            MessageValues sendMessageValues = new MessageValues();
            sendMessageValues.Strings.Add(SystemInfo.deviceUniqueIdentifier);
            sendMessageValues.Booleans.Add(forceLink);
            //send the call
            PlayfabManager.Instance.AddCall("LinkIosID", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
        }
        else if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.PC)
        {
            MessageValues sendMessageValues = new MessageValues();
            sendMessageValues.Strings.Add(SystemInfo.deviceUniqueIdentifier);
            sendMessageValues.Booleans.Add(forceLink);
            //send the call
            PlayfabManager.Instance.AddCall("LinkCustomID", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
        }
    }

    /// <summary>
    /// Read only in the editor, by the PC branch of LoginAtDevice.
    /// </summary>
    public string EditorTestId;

    #region Callback methods

    /// <summary>
    /// Takes effect only in the editor, inside PlayfabLogin.
    /// </summary>
    public bool DeveloperMode = false;

    /// <summary>
    /// Sets HasLogin for the 5-second check and for Update, then runs the link step requested by a
    /// LinkToDevice UI call. In editor developer mode it swaps the PlayerInfos data for their Dev
    /// copies, sets the loading slider to 100 and restarts ResetTime; stopping first leaves only
    /// one GetTime loop running.
    /// </summary>
    void PlayfabLogin(LoginResult result)
    {
        HasLogin = true;
        if (SendToLink)
        {
            LinkPlatform(true);
        }

        if (Application.isEditor && DeveloperMode)
        {
            PlayerInfos.Instance.AllCards = PlayerInfos.Instance.DevAllCards;
            PlayerInfos.Instance.MyCards = PlayerInfos.Instance.DevMyCards;
            PlayerInfos.Instance.MyDeck = PlayerInfos.Instance.DevMyDeck;
            PlayerInfos.Instance.MyStats = PlayerInfos.Instance.DevMyStats;
            PlayerInfos.Instance.MyGeneralStats = PlayerInfos.Instance.DevMyGeneralStats;
            MessageValues sendValues = new MessageValues();
            sendValues.Integers.Add(100);
            PlayfabManager.Instance.AddCall("SetLoadingSlider", PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false);
            StopCoroutine("ResetTime");
            StartCoroutine("ResetTime");
            sendValues = new MessageValues();
            return;
        }
    }

    /// <summary>
    /// Runs after a registration succeeds. The credentials held from UICall are stored in SPrefs
    /// only now, so later LoginAtDevice calls take the username/password path. The email is then
    /// sent as a contact email, and that request's success ends in AddedContactEmail.
    /// </summary>
    void AddedUsernamePassword(AddUsernamePasswordResult result)
    {
        SPrefs.SetString("username", LastSendUsername);
        SPrefs.SetString("password", LastSendPassword);
        SPrefs.SetString("email", LastSendEmail);
        //add email
        My_General.MessageValues sendMessageValues = new My_General.MessageValues();
        sendMessageValues.Strings.Add(LastSendEmail);
        My_Playfab.PlayfabManager.Instance.AddCall("AddOrUpdateContactEmail", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMessageValues, false);
    }

    /// <summary>
    /// Final step of registration: closes window 0.
    /// </summary>
    void AddedContactEmail(AddOrUpdateContactEmailResult result)
    {
        CallValues sendCall = new CallValues();
        sendCall.ID = "DisableWindow";
        sendCall.values.Integers.Add(0);
        MainCallManager.Instance.CallTheMethod(sendCall);
    }

    /// <summary>
    /// Rebuilds the visibility of the register and link buttons from the profile. Both are hidden
    /// first and each is shown only when its condition holds, so a null profile leaves both hidden.
    /// </summary>
    void GetPlayerProfileCall(GetPlayerProfileResult result)
    {
        GeneralCalls.DeactivateItem(RegisterButton);

        GeneralCalls.DeactivateItem(LinkAccountButton);

        //check if the user has a contact email connected
        if (result.PlayerProfile != null)
        {
            if (result.PlayerProfile.ContactEmailAddresses != null)
            {
                // The register button appears only for a non-null, empty email list; a null list
                // leaves it hidden.
                if (result.PlayerProfile.ContactEmailAddresses.Count == 0)
                {
                    GeneralCalls.ActivateItem(RegisterButton);
                }
                else
                {
                    for (int i = 0; i < result.PlayerProfile.ContactEmailAddresses.Count; i++)
                    {
                        Debug.Log(result.PlayerProfile.ContactEmailAddresses[i].EmailAddress);
                    }
                }
            }

            if (result.PlayerProfile.LinkedAccounts != null)
            {
                // done becomes true when a linked account carries this device's identifier and the
                // provider that matches CurPlatform: AndroidDevice, IOSDevice or Custom.
                bool done = false;
                for (int i = 0; i < result.PlayerProfile.LinkedAccounts.Count; i++)
                {
                    if (result.PlayerProfile.LinkedAccounts[i].PlatformUserId == SystemInfo.deviceUniqueIdentifier)
                    {
                        if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Android)
                        {
                            if (result.PlayerProfile.LinkedAccounts[i].Platform == LoginIdentityProvider.AndroidDevice && result.PlayerProfile.LinkedAccounts[i].Platform != null)
                            {
                                done = true;
                                break;
                            }
                        }
                        if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.Ios)
                        {
                            if (result.PlayerProfile.LinkedAccounts[i].Platform == LoginIdentityProvider.IOSDevice && result.PlayerProfile.LinkedAccounts[i].Platform != null)
                            {
                                done = true;
                                break;
                            }
                        }
                        if (CurPlatform == My_General.PlayfabEnums.PlayfabAppliccationPlatform.PC)
                        {
                            if (result.PlayerProfile.LinkedAccounts[i].Platform == LoginIdentityProvider.Custom && result.PlayerProfile.LinkedAccounts[i].Platform != null)
                            {
                                done = true;
                                break;
                            }
                        }
                    }
                }
                // Shows the link button when this device is not linked or the account has no
                // contact email. Example: on Android with one email and an AndroidDevice entry for
                // this device, done is true and the count is 1, so the button stays hidden. A null
                // LinkedAccounts skips this block entirely.
                if (!done || result.PlayerProfile.ContactEmailAddresses == null || result.PlayerProfile.ContactEmailAddresses.Count == 0)
                {
                    GeneralCalls.ActivateItem(LinkAccountButton);
                }
            }

        }
    }

    /// <summary>
    /// Mostly logs the combined info's emails and linked accounts. Its only UI effect is showing
    /// RegisterButton when the profile has no LinkedAccounts list.
    /// </summary>
    void GetPlayerInfo(GetPlayerCombinedInfoResult result)
    {
        if (result.InfoResultPayload != null)
        {
            if (result.InfoResultPayload.PlayerProfile != null)
            {
                if (result.InfoResultPayload.PlayerProfile.ContactEmailAddresses != null)
                {
                    Debug.Log(result.InfoResultPayload.PlayerProfile.ContactEmailAddresses.Count);
                    for (int i = 0; i < result.InfoResultPayload.PlayerProfile.ContactEmailAddresses.Count; i++)
                    {
                        Debug.Log(result.InfoResultPayload.PlayerProfile.ContactEmailAddresses[i].EmailAddress);
                    }
                }
                else
                {
                    Debug.Log("No contact email");
                }
                if (result.InfoResultPayload.PlayerProfile.LinkedAccounts != null)
                {
                    for (int i = 0; i < result.InfoResultPayload.PlayerProfile.LinkedAccounts.Count; i++)
                    {
                        Debug.Log(result.InfoResultPayload.PlayerProfile.LinkedAccounts[i].Email);
                        Debug.Log(result.InfoResultPayload.PlayerProfile.LinkedAccounts[i].Username);
                        Debug.Log(result.InfoResultPayload.PlayerProfile.LinkedAccounts[i].Platform);
                        Debug.Log(result.InfoResultPayload.PlayerProfile.LinkedAccounts[i].PlatformUserId);
                    }
                }
                else
                {
                    RegisterButton.SetActive(true);
                    Debug.Log("LinkedAccounts is null");
                }
            }
            else
            {
                Debug.Log("PlayerProfile is null");
            }
        }
        else
        {
            Debug.Log("InfoResultPayload is null");
        }
    }
    #endregion

    /// <summary>
    /// UI calls are received only while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        MainCallManager.OnCallMethod += new MainCallManager.CallMethod(UICall);
    }
    private void OnDisable()
    {
        // Removing a newly built delegate works because delegates compare equal by target and
        // method. The second removal in OnDestroy does nothing when no match remains.
        MainCallManager.OnCallMethod -= new MainCallManager.CallMethod(UICall);
    }
    private void OnDestroy()
    {
        MainCallManager.OnCallMethod -= new MainCallManager.CallMethod(UICall);

        #region Register Playfab Calls
        PlayfabSuccessHandler.OnPlayfabLogin -= new PlayfabSuccessHandler.PlayfabLogin(PlayfabLogin);
        PlayfabSuccessHandler.OnPlayfabGetPlayerInfo -= new PlayfabSuccessHandler.PlayfabGetPlayerInfo(GetPlayerInfo);

        PlayfabSuccessHandler.OnPlayfabAddUsernamePassword -= new PlayfabSuccessHandler.PlayfabAddUsernamePassword(AddedUsernamePassword);
        PlayfabSuccessHandler.OnPlayfabAddOrUpdateContactEmail -= new PlayfabSuccessHandler.PlayfabAddOrUpdateContactEmail(AddedContactEmail);
        PlayfabSuccessHandler.OnPlayfabGetProfile -= new PlayfabSuccessHandler.PlayfabGetProfile(GetPlayerProfileCall);

        PlayfabSuccessHandler.OnPlayfabLinkAndroid -= new PlayfabSuccessHandler.PlayfabLinkAndroid(LinkAndroid);
        PlayfabSuccessHandler.OnPlayfabLinkCustom -= new PlayfabSuccessHandler.PlayfabLinkCustom(LinkCustom);
        PlayfabSuccessHandler.OnPlayfabLinkIOS -= new PlayfabSuccessHandler.PlayfabLinkIOS(LinkIos);
        #endregion
    }

    //calls from the ui
    void UICall(CallValues values)
    {
        // Only the four IDs below are handled; any other call ID is ignored.
        if (values.ID == "AddUsernamePassword")
        {
            // Anything other than exactly three strings (e-mail, password, username) is ignored,
            // and the error text is left as it was.
            if (values.values.Strings.Count == 3)
            {
                //clear the error text
                CallValues sendCall = new CallValues();
                sendCall.ID = "RegisterErrorText";
                sendCall.values.Strings.Add("");
                MainCallManager.Instance.CallTheMethod(sendCall);
                //Setting up callvalues
                MessageValues sendValues = new MessageValues();
                // The order of the strings sent here is e-mail, password, username. The Last* fields
                // keep the values to save once the call succeeds.
                sendValues.Strings.Add(values.values.Strings[0]);
                sendValues.Strings.Add(values.values.Strings[1]);
                sendValues.Strings.Add(values.values.Strings[2]);
                PlayfabManager.Instance.AddCall("AddUsernamePassword", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, false);
                LastSendEmail = values.values.Strings[0];
                LastSendPassword = values.values.Strings[1];
                LastSendUsername = values.values.Strings[2];
            }
        }
        else if (values.ID == "LinkToDevice")
        {
            // Needs exactly two strings, which are passed in order to LoginWithEmail. SendToLink
            // makes the resulting PlayfabLogin callback link this device with forceLink true.
            if (values.values.Strings.Count == 2)
            {
                SendToLink = true;
                //clear the error text
                CallValues sendCall = new CallValues();
                sendCall.ID = "LinkErrorText";
                sendCall.values.Strings.Add("");
                MainCallManager.Instance.CallTheMethod(sendCall);
                //Setting up callvalues
                MessageValues sendValues = new MessageValues();
                sendValues.Strings.Add(values.values.Strings[0]);
                sendValues.Strings.Add(values.values.Strings[1]);
                PlayfabManager.Instance.AddCall("LoginWithEmail", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, false);

            }
        }
        else if (values.ID == "GiveRandomCrate")
        {
            // The Count > 0 check keeps an empty crate list from being indexed; the crate at the
            // index from GeneralCalls.RandomNum(0, Count) is added by its CrateId.
            if (PlayerInfos.Instance && PlayerInfos.Instance.MyStats.AllCrates.Count > 0)
            {
                PlayerInfos.Instance.AddItemCrate(PlayerInfos.Instance.MyStats.AllCrates[GeneralCalls.RandomNum(0, PlayerInfos.Instance.MyStats.AllCrates.Count)].CrateId);
            }
        }
        else if (values.ID == "Reconnect")
        {
            ReConnect();
        }
    }
}
