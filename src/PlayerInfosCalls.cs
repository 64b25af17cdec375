/*
 * Runs the data load that follows a PlayFab login. Logined records the player's PlayFab id and
 * Photon name, then starts the StartCalls coroutine. StartCalls resets the shared PlayerInfos and
 * PlayfabManager lists and queues calls on PlayfabManager in three batches. After each batch it
 * waits until PlayfabManager's two call-name lists are empty, so title data is loaded before user
 * data, and all data is loaded before the UI is refreshed and the deck is loaded. The run ends by
 * starting the tutorial room or by moving the loading slider to 100.
 */
using DG.Tweening;
using My_Playfab;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfosCalls : MonoBehaviour
{

    /// <summary>
    /// Set in OnEnable; nothing in this class clears it when the object is destroyed.
    /// </summary>
    public static PlayerInfosCalls Instance;
    public void OnEnable()
    {
        // The last enabled instance becomes the singleton. The handler is removed before it is
        // added, so repeated enables keep Logined subscribed once; it is dropped on destroy.
        Instance = this;
        PlayfabSuccessHandler.OnPlayfabLogin -= Logined;
        PlayfabSuccessHandler.OnPlayfabLogin += Logined;
    }
    public void OnDestroy()
    {
        PlayfabSuccessHandler.OnPlayfabLogin -= Logined;
    }
    void Logined(PlayFab.ClientModels.LoginResult result)
    {
        // The Photon name starts as the PlayFab id, and in the editor it gets a suffix, so an id
        // ABC becomes ABCEditor there but stays ABC in a build.
        PlayfabCalls.PlayfabId = result.PlayFabId;
        PlayfabCalls.Instance.PhotonName = result.PlayFabId;
        if (Application.isEditor) PlayfabCalls.Instance.PhotonName += "Editor";

        // The coroutine is started by its string name, and each login event starts another run of
        // it.
        StartCoroutine("StartCalls");
    }

    public IEnumerator StartCalls()
    {
        // Turned off for the whole load, and this coroutine never turns it back on.
        Ui_Manager.Instance.mainGR.enabled = false;

        PlayfabCalls.Instance.HasLogin = true;

        //clear variables
        PlayerInfos.Instance.AllCards.AllCards = new List<Card>();
        PlayerInfos.Instance.AllCards.AllSummons = new List<Summon>();
        PlayerInfos.Instance.AllCards.Abilities = new List<Ability>();
        PlayerInfos.Instance.AllCards.Feats = new List<Feat>();

        // New lists replace the old ones, so data from an earlier login does not mix with the new
        // player's data.
        PlayerInfos.Instance.MyCards.AllCards = new List<CardInfo>();
        PlayerInfos.Instance.MyDeck.AllDecks = new List<Deck>();
        PlayerInfos.Instance.MyGeneralStats.Stats = new List<StatsData>();
        PlayerInfos.Instance.MyStats.AllCrates = new List<LootCrate>();
        PlayerInfos.Instance.MyStats.MyCrates = new List<MyLootCrate>();
        PlayerInfos.Instance.MyStats.DropTables = new List<DropTable>();

        // The queue lists are reset as well, because the waits below read the CallsName and
        // CallsNameNoWatiting counts, and leftover entries would hold them back.
        PlayfabManager.Instance.CallsName = new List<string>();
        PlayfabManager.Instance.CallsNameNoWatiting = new List<string>();
        PlayfabManager.Instance.CallsValues = new List<My_General.MessageValues>();
        PlayfabManager.Instance.CallsWaitng = new List<bool>();
        PlayfabManager.Instance.CallsType = new List<My_General.PlayfabEnums.PlayfabCallTypes>();


        //set loading slider
        My_General.MessageValues sendValues = new My_General.MessageValues();
        // The loading slider steps through 50, 70 and 90, and reaches 100 only when the tutorial
        // is already done.
        sendValues.Integers.Add(50);
        PlayfabManager.Instance.AddCall("SetLoadingSlider", My_General.PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false, true);


        //get catalogs /items
        sendValues = new My_General.MessageValues();
        // This catalog call gets no string, while the three calls below pass Abilities, Feats and
        // Summons.
        PlayfabManager.Instance.AddCall("GetCatalogItems", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

        //get catalogs /abilitties
        sendValues = new My_General.MessageValues();
        sendValues.Strings.Add("Abilities");
        PlayfabManager.Instance.AddCall("GetCatalogItems", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

        //get catalogs /feats
        sendValues = new My_General.MessageValues();
        sendValues.Strings.Add("Feats");
        PlayfabManager.Instance.AddCall("GetCatalogItems", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

        //get catalogs /summons
        sendValues = new My_General.MessageValues();
        sendValues.Strings.Add("Summons");
        PlayfabManager.Instance.AddCall("GetCatalogItems", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);


        //wait
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0 && PlayfabManager.Instance.CallsNameNoWatiting.Count == 0);


        //get user data
        sendValues = new My_General.MessageValues();
        sendValues.Integers.Add(70);
        PlayfabManager.Instance.AddCall("SetLoadingSlider", My_General.PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false, true);

        //get catalogs TitleData//droptable
        sendValues = new My_General.MessageValues();
        PlayfabManager.Instance.AddCall("GetTitleData", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);

        // The user data comes after the title data: its decks are checked against the deck slots
        // that the title data holds.
        sendValues = new My_General.MessageValues();
        PlayfabManager.Instance.AddCall("GetUserData", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, true);


        //wait
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0 && PlayfabManager.Instance.CallsNameNoWatiting.Count == 0);

        sendValues = new My_General.MessageValues();
        sendValues.Integers.Add(90);
        PlayfabManager.Instance.AddCall("SetLoadingSlider", My_General.PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false, true);

        sendValues = new My_General.MessageValues();
        // Statistics, inventory and account info are queued together as the third batch.
        PlayfabManager.Instance.AddCall("GetPlayerStatistics", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, true);

        //get catalogitem inventory
        sendValues = new My_General.MessageValues();
        PlayfabManager.Instance.AddCall("GetUserInventory", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, true);




        //get catalog/AccountInfo
        sendValues.Strings.Add(PlayfabCalls.PlayfabId);
        // The account info call is given the PlayFab id that Logined stored.
        PlayfabManager.Instance.AddCall("GetAccountInfo", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues);


        //wait
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0 && PlayfabManager.Instance.CallsNameNoWatiting.Count == 0);


        //UPDATE ALL UIS AND GAMEOBJECTS
        Ui_Manager.Instance.RefreshChests();
        PlayerInfos.Instance.RefreshLeaderboards();

        // Multiplying by 1.0f makes the division floating point, so 30 exp against a maximum of
        // 120 fills the bar to 0.25 instead of 0.
        float percent = (PlayerInfos.Instance.MyStats.Exps * 1.0f) / PlayerInfos.Instance.MyStats.RetExpMax();
        Ui_Manager.Instance.topMenu_Gui.expBarTop_img.fillAmount = percent;



        //load Deck 
        Ui_Manager.Instance.deck_Manager.LoadDeck(false, PlayerInfos.Instance.MyDeck.SelectedDeck);

        //wait
        yield return new WaitUntil(() => PlayfabManager.Instance.CallsName.Count == 0 && PlayfabManager.Instance.CallsNameNoWatiting.Count == 0);

        //check if first tutorial
        if (!PlayerInfos.Instance.CompletedTutorial)
        {
            //start tutorial
            My_General.CallValues callValues = new My_General.CallValues
            {
                ID = "MakeTutorialRoom"
            };
            // The tutorial path hands off through MainCallManager with the ID MakeTutorialRoom and
            // leaves the slider at 90.
            My_General.MainCallManager.Instance.CallTheMethod(callValues);
        }
        else
        {
            sendValues = new My_General.MessageValues();
            sendValues.Integers.Add(100);

            PlayfabManager.Instance.AddCall("SetLoadingSlider", My_General.PlayfabEnums.PlayfabCallTypes.LoadingMessage, sendValues, false, true);
        }
    }
}
