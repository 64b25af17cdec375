/*
 * Keeps the player's coin and gem counts in step with the PlayFab inventory: while enabled it
 * listens for inventory results, copies two virtual currencies into PlayerInfos and refreshes the
 * UI texts.
 */
using UnityEngine;
using PlayFab.ClientModels;
using My_Playfab;
using System.Collections.Generic;
using UnityEngine.UI;
using PlayFab;
using My_General;

public class CardsManager : MonoBehaviour {

    public static CardsManager Instance;

    public Transform CardsHolder;
    public GameObject Card;

    public Text TrophyText;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        PlayfabSuccessHandler.OnPlayfabGetUserInventory += GotInventory;
    }

    void OnDisable()
    {
        PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
    }

    void OnDestroy()
    {
        PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
    }

    /// <summary>
    /// Pushes the stored values to the UI without asking PlayFab again.
    /// </summary>
    public void ResetCurrencyTexts()
    {
        Ui_Manager.Instance.SetCoinsText(PlayerInfos.Instance.MyStats.Coins.ToString());
        Ui_Manager.Instance.SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());
    }

    

    void GotInventory(GetUserInventoryResult result)
    {
        // Only the keys "EC" and "EG" are read, into Coins and Gems; any other currency is
        // ignored, and a missing key leaves its value as it was.
        foreach (KeyValuePair<string, int> val in result.VirtualCurrency)
        {
            if (val.Key == "EC")
            {
                PlayerInfos.Instance.MyStats.Coins = val.Value;
                Ui_Manager.Instance.SetCoinsText(PlayerInfos.Instance.MyStats.Coins.ToString());
            }
            else if (val.Key == "EG")
            {
                PlayerInfos.Instance.MyStats.Gems = val.Value;
                Ui_Manager.Instance.SetGemsText(PlayerInfos.Instance.MyStats.Gems.ToString());
            }
        }
    }
}
