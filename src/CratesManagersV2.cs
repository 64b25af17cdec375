/*
 * Handles the server result of a container unlock. It updates the local card counts from the
 * granted items, fills the reward panel with one sprite and count per item, and opens that panel.
 * It then refreshes the chest slots and ends the unlock started by CratesManager. OnEnable removes
 * the handler before adding it, so enabling the component repeatedly still leaves a single
 * subscription.
 */
#pragma warning disable 168
#pragma warning disable 219
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;

public class CratesManagersV2:MonoBehaviour{
	public static CratesManagersV2 Instance;
	void Awake()
	{
		Instance = this;
	}
	void OnEnable()
	{
		My_Playfab.PlayfabSuccessHandler.OnUnlockContainer -= UnlockContainer;
		My_Playfab.PlayfabSuccessHandler.OnUnlockContainer += UnlockContainer;
	}
	void OnDestroy()
	{
		My_Playfab.PlayfabSuccessHandler.OnUnlockContainer -= UnlockContainer;
	}
	/// <summary>
	/// New cards are counted as RemainingUses minus one minus the stored count: 8 uses with 5
	/// stored gives 2 new, and the stored count becomes 7.
	/// </summary>
	void UnlockContainer (UnlockContainerItemResult result) {
		int RewardNum = 0;
		Ui_Manager.Instance.rewardChest_Gui.RewardSprites = new List <Sprite>();
		Ui_Manager.Instance.rewardChest_Gui.RewardTexts = new List <string>();
		for(int i = 0; i < result.GrantedItems.Count; i++)
		{
			int curCardPlace = PlayerInfos.Instance.MyCards.AllCards.FindIndex (delegate(CardInfo card) {
				return card.ItemId == result.GrantedItems[i].ItemId;
			});
			int alreadyCards = 0;
			int ammountLeft = (int)result.GrantedItems[i].RemainingUses - 1;
			if (curCardPlace != -1)
			{
				alreadyCards = PlayerInfos.Instance.MyCards.AllCards[curCardPlace].Ammount;
				ammountLeft = (int)result.GrantedItems[i].RemainingUses - alreadyCards - 1;
				PlayerInfos.Instance.MyCards.AllCards[curCardPlace].Ammount = (int)result.GrantedItems[i].RemainingUses - 1;
				if (Application.isEditor) {
					Debug.Log (result.GrantedItems [i].ItemId + " added " + ammountLeft.ToString ());
				}
			}
			else
			{
				// An unseen card gets a starting level from its Rarity data: 0 gives 1, 1 gives 3,
				// 2 gives 6, 3 gives 9, and any other value gives 1.
				Card curCard = PlayerInfos.Instance.AllCards.RetCard (result.GrantedItems[i].ItemId);
				int extraLevel = 1;
				if (curCard.DataValueNum ("Rarity", 0) == 0) {
					extraLevel = 1;
				} else if (curCard.DataValueNum ("Rarity", 0) == 1) {
					extraLevel = 3;
				} else if (curCard.DataValueNum ("Rarity", 0) == 2) {
					extraLevel = 6;
				} else if (curCard.DataValueNum ("Rarity", 0) == 3) {
					extraLevel = 9;
				}
				ammountLeft = (int)result.GrantedItems [i].RemainingUses - 1;
				CardInfo cardInfo = new CardInfo {ItemId = curCard.itemId, Ammount = ammountLeft, Level = extraLevel, Card = curCard};
				// With RemainingUses of 1, the item is added through AddItemCrate and recorded
				// with an amount of 1, while the reward text and RewardNum use 0.
				if (ammountLeft == 0) {
					PlayerInfos.Instance.AddItemCrate (result.GrantedItems [i].ItemId);
					if (Application.isEditor) {
						Debug.Log (result.GrantedItems [i].ItemId + " added 1");
					}
					cardInfo.Ammount = 1;
				} else {
					if (Application.isEditor) {
						Debug.Log (result.GrantedItems [i].ItemId + " added "+ammountLeft.ToString());
					}
				}
				PlayerInfos.Instance.MyCards.AllCards.Add (cardInfo);
			}
			Ui_Manager.Instance.rewardChest_Gui.RewardSprites.Add(Ui_Manager.Instance.deck_Manager.RetCardSprite (result.GrantedItems [i].ItemId));
			Ui_Manager.Instance.rewardChest_Gui.RewardTexts.Add(ammountLeft.ToString());
			RewardNum += ammountLeft;
		}
		if (Application.isEditor) {
			Debug.LogWarning (RewardNum);
		}
		My_General.GeneralCalls.ActivateItem (Ui_Manager.Instance.rewardChest_Gui.thisPanel);
		Ui_Manager.Instance.StartCoroutine ("CreateRewards");
		// Each slot from 0 to ChestsLimit minus one is refreshed with the MyCrates index of the
		// crate in that slot, or with -1 for an empty slot.
		for (int i = 0; i < PlayerInfos.Instance.MyGeneralStats.RetValueNum ("ChestsLimit", 4); i++) {
			int CratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex (delegate(MyLootCrate crate) {
				return crate.placeId == i;
			});
			My_General.CallValues sendValues = new My_General.CallValues ();
			sendValues.ID = "RefreshChest";
			sendValues.values.Integers.Add (CratePlace);
			My_General.MainCallManager.Instance.CallTheMethod (sendValues);
		}
		My_General.MessageValues Values = new My_General.MessageValues ();
		My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateSecLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, Values, false, true);
		Ui_Manager.Instance.Reload ();
		// Clears the flag set in CratesManager.UnlockChest so gem unlocks are accepted again.
		CratesManager.Instance.Unlocking = false;
		// The reward sound is skipped when no Audio_Manager exists.
		if (Audio_Manager.Instance != null) {
			Audio_Manager.Instance.Reward ();
		}
	}
}
