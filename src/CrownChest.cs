/*
 * Grants the daily crown chest and shows what it and bought packs contained. AddCrownChest checks
 * the crown points and the wait tracked by CratesManager, snapshots the current card counts and
 * requests server time. GotTime spends the points, records the time, adds a crate chosen from the
 * trophy tier and requests the inventory. GotInventory then compares the inventory counts against
 * the snapshot to list the new cards on the reward panel. The flags are the only link between
 * these steps, so each handler ignores results it did not ask for.
 */
#pragma warning disable 168
#pragma warning disable 219
using System.Collections.Generic;
using UnityEngine;

public class CrownChest:MonoBehaviour {
	public static CrownChest Instance;
	/// <summary>
	/// Set by AddCrownChest so that only the next GotTime result opens a crown chest.
	/// </summary>
	[HideInInspector]
	public bool SendTimeCrownChest;
	/// <summary>
	/// Any of these four flags makes GotInventory build the reward list, and it clears all four
	/// afterwards.
	/// </summary>
	[HideInInspector]
	public bool AskedInventoryForCrownReards;
	[HideInInspector]
	public bool AskedInventoryForShinyPack;
	[HideInInspector]
	public bool AskedInventoryForMajesticPack;
	[HideInInspector]
	public bool AskedInventoryForLegendaryPack;
	/// <summary>
	/// Snapshot of card ids and counts taken by AssignCurCards; it is the baseline for counting new
	/// cards.
	/// </summary>
	List <CardInfo> CurAllCards = new List <CardInfo>();
	void Awake()
	{
		Instance = this;
	}
	void OnEnable()
	{
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime += GotTime;		
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetUserInventory += GotInventory;
	}
	void OnDisable()
	{
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
	}
	void OnDestroy()
	{
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetUserInventory -= GotInventory;
	}
	void GotInventory(PlayFab.ClientModels.GetUserInventoryResult result)
	{
		try {
			if (AskedInventoryForCrownReards || AskedInventoryForShinyPack || AskedInventoryForMajesticPack || AskedInventoryForLegendaryPack) {
				for (int i = 0; i < result.Inventory.Count; i++) {
					// Inventory items that match no known card are skipped.
					if (PlayerInfos.Instance.AllCards.AllCards.FindIndex (delegate(Card card) {
						return card.itemId == result.Inventory [i].ItemId;
					}) != -1) {
						int curCardPlace = CurAllCards.FindIndex (delegate(CardInfo cardInfo) {
							return cardInfo.ItemId == result.Inventory [i].ItemId;
						});
						// A card absent from the snapshot is new: one use shows as 1, and
						// otherwise uses minus one is shown, so 4 uses show 3.
						if (curCardPlace == -1) {
							if (result.Inventory [i].RemainingUses == 1) {
								PlayerInfos.Instance.AddItemCrate (result.Inventory [i].ItemId);
								if (Application.isEditor) {
									Debug.Log (result.Inventory [i].ItemId + " added 1");
								}
								Ui_Manager.Instance.AddRewardTroop (Ui_Manager.Instance.deck_Manager.RetCardSprite (result.Inventory [i].ItemId), result.Inventory [i].RemainingUses.ToString());
							} else {
								if (Application.isEditor) {
									Debug.Log (result.Inventory [i].ItemId + " added " + (result.Inventory [i].RemainingUses - 1).ToString ());
								}
								Ui_Manager.Instance.AddRewardTroop (Ui_Manager.Instance.deck_Manager.RetCardSprite (result.Inventory [i].ItemId), (result.Inventory [i].RemainingUses - 1).ToString());
							}
						} else {
							// A card in the snapshot is listed only when its count changed: 9 uses
							// against a stored 5 shows 3 new.
							if (CurAllCards [curCardPlace].Ammount != result.Inventory [i].RemainingUses - 1) {
								if (Application.isEditor) {
									Debug.Log (result.Inventory [i].ItemId + " added " + (result.Inventory [i].RemainingUses - 1).ToString ());
								}
								int Num = (int)result.Inventory [i].RemainingUses - CurAllCards [curCardPlace].Ammount - 1;
								Ui_Manager.Instance.AddRewardTroop (Ui_Manager.Instance.deck_Manager.RetCardSprite (result.Inventory [i].ItemId), Num.ToString());
							}
						}
					}
				}
				My_General.MessageValues Values = new My_General.MessageValues ();
				My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateScLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, Values, true, true);
				My_General.GeneralCalls.ActivateItem (Ui_Manager.Instance.rewardChest_Gui.thisPanel);
				Ui_Manager.Instance.StartCoroutine ("CreateRewards");
				// The crown flag is cleared in every case; the purchase sound plays only when a
				// pack flag was set.
				AskedInventoryForCrownReards = false;
				if (AskedInventoryForShinyPack || AskedInventoryForMajesticPack || AskedInventoryForLegendaryPack) {
					Audio_Manager.Instance.InApp ();
				}
				AskedInventoryForShinyPack = false;
				AskedInventoryForMajesticPack = false;
				AskedInventoryForLegendaryPack = false;
			}
		} catch (System.Exception) {
			throw;
		}
	}
	void GotTime(PlayFab.ClientModels.GetTimeResult result)
	{
		// Acts only after AddCrownChest; other time results are ignored here.
		if (SendTimeCrownChest)
		{									
			// Spends one chest's worth of crown points: 13 points with a limit of 10 leaves 3,
			// which is saved as CrownPoints.
			int curCrownPR = PlayerInfos.Instance.MyStats.CrownPoints - PlayerInfos.Instance.MyGeneralStats.RetValueNum ("CrownsLimit",10);
			PlayerInfos.Instance.MyStats.CrownPoints = curCrownPR;
			My_General.MessageValues Values = new My_General.MessageValues ();
			Values.Strings.Add ("CrownPoints");
			Values.Strings.Add (curCrownPR.ToString());
			My_Playfab.PlayfabManager.Instance.AddCall ("UpdateUserData", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, Values, false, false);
			// The server time becomes the new start of the one-day wait that
			// CratesManager.CheckTime counts down.
			PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened = result.Time;
			Values = new My_General.MessageValues ();
			Values.Strings.Add ("LastCrownCrateEarnedTime");
			Values.Strings.Add (result.Time.ToString ());
			My_Playfab.PlayfabManager.Instance.AddCall ("UpdateUserData", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, Values, false, false);
			Ui_Manager.Instance.rewardChest_Gui.chestImage.sprite = Ui_Manager.Instance.deck_Manager.RetPackSprite ("Pack-Daily");
			// ArenaTrophies is a comma-separated list of thresholds. Scanning from the end picks
			// the highest index whose threshold the trophy points reach, so 0,400,1000,2000 with
			// 1200 trophies gives place 2, crate 206 and 1000 coins. Place stays 0 if no threshold
			// is reached.
			string[] BordersStrings = PlayerInfos.Instance.MyGeneralStats.RetValue ("ArenaTrophies", string.Empty).Split (new char[]{ ',' });
			int place = 0;
			for (int i = BordersStrings.Length - 1; i >= 0; i--) {
				int curBorder = 0;
				if (int.TryParse (BordersStrings [i], out curBorder)) {
					if (PlayerInfos.Instance.MyStats.TrophyPoints >= curBorder) {
						place = i;
						break;
					}
				}
			}
			// Place 0, and any place above 3, keeps the base crate 201 and 150 coins.
			Ui_Manager.Instance.rewardChest_Gui.CoinsReward = "150";
			int crateNum = 201;
			if (place == 1) {
				crateNum = 205;
				Ui_Manager.Instance.rewardChest_Gui.CoinsReward = "350";
			}
			if (place == 2) {
				crateNum = 206;
				Ui_Manager.Instance.rewardChest_Gui.CoinsReward = "1000";
			}
			if (place == 3) {
				crateNum = 207;
				Ui_Manager.Instance.rewardChest_Gui.CoinsReward = "2000";
			}
			PlayerInfos.Instance.AddItemCrate (crateNum.ToString());
			SendTimeCrownChest = false;
			// This flag makes the GetUserInventory result below turn into the reward list.
			AskedInventoryForCrownReards = true;
			Values = new My_General.MessageValues ();
			My_Playfab.PlayfabManager.Instance.AddCall ("GetUserInventory", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, Values, true, true);
		}
	}
	/// <summary>
	/// Copies only the id and count of each owned card into new CardInfo objects, so later changes
	/// to MyCards do not alter the baseline.
	/// </summary>
	public void AssignCurCards()
	{
		CurAllCards = new List<CardInfo> ();
		for (int i = 0; i < PlayerInfos.Instance.MyCards.AllCards.Count; i++)
		{
			CurAllCards.Add (new CardInfo { ItemId = PlayerInfos.Instance.MyCards.AllCards [i].ItemId, Ammount = PlayerInfos.Instance.MyCards.AllCards [i].Ammount });
		}
	}
	public void AddCrownChest()
	{
		// Needs the crown limit, 10 by default, and, when CratesManager exists, its
		// canGetCrownChest; without CratesManager only the points are checked.
		if (PlayerInfos.Instance.MyStats.CrownPoints >= PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10))
		{
			if (CratesManager.Instance != null && !CratesManager.Instance.canGetCrownChest) {
				return;
			}
			// The snapshot is taken before anything is granted.
			AssignCurCards ();
			My_General.CallValues sendValues = new My_General.CallValues ();
			sendValues.ID = "ActivateSecLoading";
			My_General.MainCallManager.Instance.CallTheMethod (sendValues);
			SendTimeCrownChest = true;
			My_General.MessageValues sendMValues = new My_General.MessageValues();
			My_Playfab.PlayfabManager.Instance.AddCall ("GetTime", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMValues, true, false);
		}
	}
}
