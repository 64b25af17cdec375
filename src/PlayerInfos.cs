/*
 * Keeps the signed-in player's card catalog, owned cards, decks, stats and currencies in memory
 * and keeps them in step with the PlayFab backend. OnEnable subscribes one handler per PlayFab
 * success event, and each handler copies its result into the fields and refreshes Ui_Manager.
 * Player actions such as levelling a troop, earning a crate or spending coins change the local
 * values first and then queue the matching backend request through PlayfabManager.AddCall. Deck
 * and starting-troop parsing waits in coroutines until the card catalog is filled, because decks
 * store only item ids that are resolved against AllCards. Small user-data writes are batched in
 * sendDataValues until AddDataValue or SendData flushes them.
 */
using PlayFab;
using PlayFab.ClientModels;
using My_General;
using My_Playfab;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Debug = UnityEngine.Debug;

public partial class PlayerInfos : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to run Awake; other code reaches the player data through this.
	/// </summary>
	public static PlayerInfos Instance;

	//ServerDatabase
	public CardsList AllCards;
	public InventoryLists MyCards;
	public DeckList MyDeck;
	public PlayerStats MyStats;
	public GeneralStats MyGeneralStats;
	public LeaderboardStats MyLeaderboardStats;
	//DevDatabase
	public CardsList DevAllCards;
	public InventoryLists DevMyCards;
	public DeckList DevMyDeck;
	public PlayerStats DevMyStats;
	public GeneralStats DevMyGeneralStats;

	/// <summary>
	/// Set by AddDailyCrate so that the next GotTime result also stores the daily chest time on the
	/// server; GotTime clears it again.
	/// </summary>
	private bool SendTimeDailyChest = false;
	private bool SendTimeCrownChest = false;

	public bool CompletedTutorial;

	/// <summary>
	/// Pending UpdateUserData batch of alternating key and value strings, filled by AddDataValue
	/// and flushed by AddDataValue or SendData.
	/// </summary>
	MessageValues sendDataValues = new MessageValues();

	/// <summary>
	/// Blocks AddRewardCrate after its first run; the only resets shown are the editor debug keys
	/// in Update.
	/// </summary>
	public bool GotReward;
	public bool GotCrownReward;

	/// <summary>
	/// The first instance keeps the slot; a later instance never replaces it, but its own event
	/// handlers are still subscribed in OnEnable.
	/// </summary>
	void Awake() {
		if(Instance == null) {
			Instance = this;
		}
	}

	void OnEnable() {

		PlayfabSuccessHandler.OnPlayfabGetPlayerStatistics += GotStatistics;
		PlayfabSuccessHandler.OnPlayfabUpdateUserData += UpdatedUserData;
		PlayfabSuccessHandler.OnPlayfabGetUserData += GotUserData;
		PlayfabSuccessHandler.OnPlayfabGetCatalogItems += GotCards;
		PlayfabSuccessHandler.OnPlayfabGetRandomResultTables += GetRandomTables;
		PlayfabSuccessHandler.OnPlayfabGetTime += GotTime;
		PlayfabSuccessHandler.OnPlayfabOnModifyUserVirtualCurrency += ModifyVirtualCurrency;
		PlayfabSuccessHandler.OnPlayfabLogin += Logined;
		PlayfabSuccessHandler.OnPlayfabOnGetTitleData += OnGetTitleData;
		PlayfabSuccessHandler.OnPlayfabOnGetLeaderboard += PlayfabLeaderboard;
		PlayfabSuccessHandler.OnPlayfabGetAccountInfo += GetAccountInfo;
		PlayfabSuccessHandler.OnPlayfabOnUpdateUserTitleDisplayName += UpdateUserTitleDisplayName;

		MainCallManager.OnCallMethod += Call;
	}

	/// <summary>
	/// Removing a delegate that is not subscribed is a no-op in C#, so running both this and
	/// OnDestroy is harmless.
	/// </summary>
	void OnDisable() {

		PlayfabSuccessHandler.OnPlayfabGetPlayerStatistics -= GotStatistics;
		PlayfabSuccessHandler.OnPlayfabGetUserData -= GotUserData;
		PlayfabSuccessHandler.OnPlayfabUpdateUserData -= UpdatedUserData;
		PlayfabSuccessHandler.OnPlayfabGetCatalogItems -= GotCards;
		PlayfabSuccessHandler.OnPlayfabGetRandomResultTables -= GetRandomTables;
		PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
		PlayfabSuccessHandler.OnPlayfabOnModifyUserVirtualCurrency -= ModifyVirtualCurrency;
		PlayfabSuccessHandler.OnPlayfabLogin -= Logined;
		PlayfabSuccessHandler.OnPlayfabOnGetTitleData -= OnGetTitleData;
		PlayfabSuccessHandler.OnPlayfabOnGetLeaderboard -= PlayfabLeaderboard;
		PlayfabSuccessHandler.OnPlayfabGetAccountInfo -= GetAccountInfo;
		PlayfabSuccessHandler.OnPlayfabOnUpdateUserTitleDisplayName -= UpdateUserTitleDisplayName;

		MainCallManager.OnCallMethod -= Call;
	}

	void OnDestroy() {

		PlayfabSuccessHandler.OnPlayfabGetPlayerStatistics -= GotStatistics;
		PlayfabSuccessHandler.OnPlayfabGetUserData -= GotUserData;
		PlayfabSuccessHandler.OnPlayfabUpdateUserData -= UpdatedUserData;
		PlayfabSuccessHandler.OnPlayfabGetCatalogItems -= GotCards;
		PlayfabSuccessHandler.OnPlayfabGetRandomResultTables -= GetRandomTables;
		PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
		PlayfabSuccessHandler.OnPlayfabOnModifyUserVirtualCurrency -= ModifyVirtualCurrency;
		PlayfabSuccessHandler.OnPlayfabLogin -= Logined;
		PlayfabSuccessHandler.OnPlayfabOnGetTitleData -= OnGetTitleData;
		PlayfabSuccessHandler.OnPlayfabOnGetLeaderboard -= PlayfabLeaderboard;
		PlayfabSuccessHandler.OnPlayfabGetAccountInfo -= GetAccountInfo;
		PlayfabSuccessHandler.OnPlayfabOnUpdateUserTitleDisplayName -= UpdateUserTitleDisplayName;

		MainCallManager.OnCallMethod -= Call;
	}

	/// <summary>
	/// Runs after the server accepts a new display name: it shows the name, hides the last tutorial
	/// UI object, re-enables the main raycaster and marks the tutorial done.
	/// </summary>
	void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameResult result) {

		MyStats.Nickname = result.DisplayName;

		Ui_Manager.Instance.SetNicknameText(MyStats.Nickname);
		GeneralCalls.DeactivateItem(TutorialManager.Instance.TutorialUISObjects[TutorialManager.Instance.TutorialUISObjects.Count - 1]);
		Ui_Manager.Instance.mainGR.enabled = true;

		CompletedTutorial = true;
	}

	void ItemUpdated(PlayFab.ServerModels.EmptyResponse result) {
	}

	/// <summary>
	/// Results for other PlayFab ids are ignored. An empty or missing name is matched by null, the
	/// empty string or the literal "null".
	/// </summary>
	void GetAccountInfo(GetAccountInfoResult result) {
		if(result.AccountInfo.PlayFabId == PlayfabCalls.PlayfabId) {
			MyStats.Nickname = result.AccountInfo.TitleInfo.DisplayName;
			if(MyStats.Nickname == null || MyStats.Nickname == string.Empty || MyStats.Nickname == "null") {
				// The last tutorial UI object is shown only once the tutorial is complete;
				// otherwise nothing is shown yet.
				if(CompletedTutorial) {
					GeneralCalls.ActivateItem(TutorialManager.Instance.TutorialUISObjects[TutorialManager.Instance.TutorialUISObjects.Count - 1]);
				}
			} else {

				// With a name present, the tutorial canvas is switched off and input goes back to
				// the main UI.
				TutorialManager.Instance.gameObject.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
				TutorialManager.Instance.gameObject.GetComponent<Canvas>().enabled = false;


				Ui_Manager.Instance.SetNicknameText(MyStats.Nickname);
				Ui_Manager.Instance.mainGR.enabled = true;
			}
		}
	}

	/// <summary>
	/// Counts the comma-separated entries of TroopAmmountForLevel, so "2,4,10" gives 3. An empty
	/// value still gives 1, because splitting an empty string returns one empty element.
	/// </summary>
	public int GetMaxLevel() {
		return Instance.MyGeneralStats.RetValue("TroopAmmountForLevel", string.Empty).Split(',').Length;
	}

	public void RefreshLeaderboards() {
		MessageValues sendValues = new MessageValues();
		// Passes two integers and the statistic name to the GetLeaderboard call; uniqueCall keeps
		// only one such request queued.
		sendValues.Integers.Add(50);
		sendValues.Integers.Add(0);
		sendValues.Strings.Add("TrophyPoints");
		PlayfabManager.Instance.AddCall("GetLeaderboard", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: true, Waiting: false);
	}

	/// <summary>
	/// Rebuilds the entry list from scratch on each result, then asks the UI to redraw the board.
	/// Nothing happens when MyLeaderboardStats is unassigned.
	/// </summary>
	void PlayfabLeaderboard(PlayFab.ServerModels.GetLeaderboardResult result) {
		if(MyLeaderboardStats != null) {
			MyLeaderboardStats.Entries = new List<LeaderboardEntry>();
			for(int i = 0; i < result.Leaderboard.Count; i++) {
				LeaderboardEntry TempLeaderboard = new LeaderboardEntry {
					Name = result.Leaderboard[i].DisplayName,
					Point = result.Leaderboard[i].StatValue,
					Place = result.Leaderboard[i].Position
				};
				MyLeaderboardStats.Entries.Add(TempLeaderboard);
			}

			Ui_Manager.Instance.SetLeaderBoard();
		}
	}

	public void OnGetTitleData(GetTitleDataResult result)
	{
		// Replaces all general stats with the title data key/value pairs. The UI is then
		// refreshed, because level, exp and trophy texts read these values.
		MyGeneralStats.Stats = new List<StatsData>();
		foreach(KeyValuePair<string, string> key in result.Data) {
			StatsData TempStat = new StatsData {
				Name = key.Key,
				Value = key.Value
			};
			MyGeneralStats.Stats.Add(TempStat);
		}

		Ui_Manager.Instance.SetLevelText(MyStats.RetLevel().ToString());
		Ui_Manager.Instance.SetExpText(MyStats.Exps + "/" + MyStats.RetExpMax());

		Ui_Manager.Instance.RefreshTrophies();
	}

	/// <summary>
	/// Fills the general stats from the title data bundled with the login. They are replaced only
	/// when that data is present and non-empty, so existing stats are otherwise kept.
	/// </summary>
	public void Logined(LoginResult result) {
		if(result.InfoResultPayload == null) {
			return;
		}

		if(result.InfoResultPayload.TitleData != null)
			if(result.InfoResultPayload.TitleData.Count != 0) {
				MyGeneralStats.Stats = new List<StatsData>();
				foreach(KeyValuePair<string, string> key in result.InfoResultPayload.TitleData) {
					StatsData TempStat = new StatsData {
						Name = key.Key,
						Value = key.Value
					};
					MyGeneralStats.Stats.Add(TempStat);
				}
			}
	}

	/// <summary>
	/// Handles balance updates sent through MainCallManager; the first integer in the payload is
	/// the new balance, and other ids are ignored.
	/// </summary>
	void Call(CallValues values) {
		if(values.ID == "CoinsBalance") {
			MyStats.Coins = values.values.Integers[0];
			Ui_Manager.Instance.SetCoinsText(MyStats.Coins.ToString());
		} else if(values.ID == "GemsBalance") {
			MyStats.Gems = values.values.Integers[0];
			Ui_Manager.Instance.SetGemsText(MyStats.Gems.ToString());
		}
	}


	/// <summary>
	/// Converts local UTC to server time using the offset from GotTime. If the local clock is five
	/// minutes ahead, TimeDifference is +5 min, and a local 13:05 becomes 13:00.
	/// </summary>
	public System.DateTime GetCurrentTime() {
		return DateTime.UtcNow - MyStats.TimeDifference;
	}

	/// <summary>
	/// The result is the time left until timeStart plus the given hours. With a start of 10:00, 3
	/// hours and a current server time of 12:30, it returns 30 minutes; once the unlock time is
	/// past, the result is negative.
	/// </summary>
	public TimeSpan GetTimeRemaining(DateTime timeStart, int hoursToUnlock) {
		DateTime finished = timeStart + new TimeSpan(0, hoursToUnlock, 0, 0);
		return finished - GetCurrentTime();
	}


	void GotTime(GetTimeResult result) {
		DateTime playfabServerTime = result.Time;
		DateTime localTime = System.DateTime.UtcNow;

		// The offset is local minus server, so GetCurrentTime subtracts it to get back to server
		// time.
		TimeSpan difference = localTime - playfabServerTime;

		MyStats.TimeDifference = difference;
		if(SendTimeDailyChest) {
			MyStats.TimeLastDailyChestOpened = result.Time;

			MessageValues sendValues = new MessageValues();
			sendValues.Strings.Add("LastDailyCrateEarnedTime");
			// Uses the freshly corrected clock, so the stored value is in server time.
			sendValues.Strings.Add(GetCurrentTime().ToString());
			PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);

			SendTimeDailyChest = false;
		}
	}

	/// <summary>
	/// Each call adds one key and one value, so the batch is sent after five pairs (ten strings).
	/// Waiting is true here, unlike the single-key writes.
	/// </summary>
	public void AddDataValue(string Key, string Value) {
		sendDataValues.Strings.Add(Key);
		sendDataValues.Strings.Add(Value);
		if(sendDataValues.Strings.Count >= 10) {
			PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendDataValues, uniqueCall: false, Waiting: true);
			sendDataValues = new MessageValues();
		}
	}

	/// <summary>
	/// Flushes any remaining pairs so a partly filled batch is not left behind.
	/// </summary>
	public void SendData() {
		if(sendDataValues.Strings.Count > 0) {
			PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendDataValues, uniqueCall: false, Waiting: true);
			sendDataValues = new MessageValues();
		}
	}

	/// <summary>
	/// Makes every deck fit the slots unlocked at the current level. It trims extra cards, removes
	/// duplicate item ids, then fills empty slots from the catalog in catalog order. The decks are
	/// saved only when cards were auto-added.
	/// </summary>
	private void ReCheckDecks() {
		bool toSave = false;

		for(int j = 0; j < MyDeck.AllDecks.Count; j++) {
			// i-- followed by i++ leaves i unchanged, so this keeps removing the card at the slot
			// limit until the deck is no longer than the limit. With 4 slots and 6 cards, index 4
			// is removed twice.
			for(int i = DeckSlotsUnlocked(); i < MyDeck.AllDecks[j].AllCards.Count; i--, i++) {
				MyDeck.AllDecks[j].AllCards.RemoveAt(i);
			}

			for(int i = 0; i < MyDeck.AllDecks[j].AllCards.Count; i++) {
				for(int s = 0; s < MyDeck.AllDecks[j].AllCards.Count; s++) {
					// Keeps the first card with a given item id and removes later copies; s--
					// re-checks the index that the removal shifted down.
					if(i != s && MyDeck.AllDecks[j].AllCards[i].itemId == MyDeck.AllDecks[j].AllCards[s].itemId) {
						MyDeck.AllDecks[j].AllCards.RemoveAt(s);
						s--;
					}
				}
			}

			int tempJ = 0;
			// tempJ walks the catalog while i counts filled slots. When a catalog card is already
			// in the deck, i-- gives that slot another try with the next catalog card. When the
			// catalog runs out, the loop ends with slots left empty.
			for(int i = MyDeck.AllDecks[j].AllCards.Count; i < DeckSlotsUnlocked(); i++) {
				if(AllCards.AllCards.Count > tempJ) {
					int _index = tempJ;
					bool contains = MyDeck.AllDecks[j].IsCardInDeck(AllCards.AllCards[tempJ].itemId);
					if(_index != -1 && !contains) {
						if(Application.isEditor) {
							Debug.Log("Auto-equiped " + AllCards.AllCards[_index].TheName + "to deck " + (j + 1));
						}
						MyDeck.AllDecks[j].AllCards.Add(AllCards.AllCards[_index]);
						toSave = true;
					} else {
						i--;
					}
				}
				tempJ++;
			}
		}

		if(MyDeck.AllDecks.Count > 0) {
			Ui_Manager.Instance.Reload();
			if(toSave) {
				SaveDecks();
			}
		}
	}

	/// <summary>
	/// Waits until the catalog is loaded, because ids can only be turned into Card objects through
	/// AllCards. Each run appends a new deck, so deck indexes follow which deck keys exist and not
	/// the number in the key name. Ids missing from the catalog are dropped.
	/// </summary>
	IEnumerator GetDecks(string Deck) {
		yield return new WaitUntil(() => AllCards.AllCards.Count > 0);


		MyDeck.AllDecks.Add(new Deck());

		string[] cards = Deck.Split(',');
		for(int i = 0; i < cards.Length; i++) {
			int _index = AllCards.AllCards.FindIndex(card => card.itemId == cards[i]);
			if(_index != -1) {
				MyDeck.AllDecks[MyDeck.AllDecks.Count - 1].AllCards.Add(AllCards.AllCards[_index]);
			}
		}

		if(MyDeck.AllDecks.Count > 0) {
			Ui_Manager.Instance.Reload();
		}
	}

	public void SaveMatches() {

	}

	/// <summary>
	/// Rebuilds the deck list and reads each known user-data key. Every missing key gets a default
	/// that is queued with AddDataValue and sent in one batch by SendData at the end.
	/// </summary>
	void GotUserData(GetUserDataResult result) {
		MyDeck.AllDecks = new List<Deck>();

		// Only the keys "Deck 1" to "Deck 3" are read, and each found one starts its own GetDecks
		// coroutine.
		for(int i = 0; i < 3; i++) {
			if(result.Data.ContainsKey("Deck " + (i + 1))) {
				StartCoroutine("GetDecks", result.Data["Deck " + (i + 1)].Value);
			}
		}
		// A player without Exps starts at zero with an empty exp bar, and that zero is written
		// back.
		if(!result.Data.ContainsKey("Exps")) {
			AddDataValue("Exps", "0");
			MyStats.Exps = 0;
			Ui_Manager.Instance.topMenu_Gui.expBarTop_img.fillAmount = 0;
		} else {
			MyStats.Exps = int.Parse(result.Data["Exps"].Value);
			if(AllCards.AllCards.Count > 0 && MyDeck.AllDecks.Count > 0) {
				ReCheckDecks();
			}
		}
		// A local PlayerPrefs value wins over the server. A stored 0 is the only case that leaves
		// the tutorial incomplete; every other branch marks it completed, and two of them also
		// store 1 locally.
		if(PlayerPrefs.HasKey("Tutorial")) {
			if(PlayerPrefs.GetInt("Tutorial", 1) == 0) {
				CompletedTutorial = false;
			} else {
				CompletedTutorial = true;
			}
		} else if(!result.Data.ContainsKey("Tutorial")) {
			PlayerPrefs.SetInt("Tutorial", 1);
			CompletedTutorial = true;
		} else if(result.Data["Tutorial"].Value == "0") {
			CompletedTutorial = true;
		} else {

			if(PlayerPrefs.GetInt("Tutorial", 0) != 1) {
				PlayerPrefs.SetInt("Tutorial", 1);
			}

			CompletedTutorial = true;
		}

		// When the key is missing, deck 0 is loaded in the UI without animation and 0 is saved as
		// the selection.
		if(!result.Data.ContainsKey("SelectedDeck")) {
			AddDataValue("SelectedDeck", "0");
			Ui_Manager.Instance.deck_Manager.LoadDeck(animate: false, 0);
			MyDeck.SelectedDeck = 0;
		} else {
			MyDeck.SelectedDeck = int.Parse(result.Data["SelectedDeck"].Value);
		}

		if(!result.Data.ContainsKey("LastCrateEarned")) {
			AddDataValue("LastCrateEarned", "None");
			MyStats.LastCrateEarned = "None";
		} else {
			MyStats.LastCrateEarned = result.Data["LastCrateEarned"].Value;
		}

		// When the key is missing, a fixed early date is stored so that the crown chest counts as
		// long past. The value is written with DateTime.ToString and read back with
		// DateTime.Parse, both in the current culture.
		if(!result.Data.ContainsKey("LastCrownCrateEarnedTime")) {
			string value = "LastCrownCrateEarnedTime";
			DateTime date = new DateTime(2018, 12, 12);
			AddDataValue(value, date.ToString());
			MyStats.TimeLastCrownChestOpened = new DateTime(2018, 12, 12);
		} else {
			// An empty stored value leaves TimeLastCrownChestOpened as it was.
			if(result.Data["LastCrownCrateEarnedTime"].Value != string.Empty) {
				MyStats.TimeLastCrownChestOpened = DateTime.Parse(result.Data["LastCrownCrateEarnedTime"].Value);
			}
		}

		if(!result.Data.ContainsKey("CrownPoints")) {
			AddDataValue("CrownPoints", "0");
			MyStats.CrownPoints = 0;
		} else {
			MyStats.CrownPoints = int.Parse(result.Data["CrownPoints"].Value);
		}
		// Sends whatever defaults the missing keys above have queued.
		SendData();

		Ui_Manager.Instance.SetLevelText(MyStats.RetLevel().ToString());
		Ui_Manager.Instance.SetExpText(MyStats.Exps + "/" + MyStats.RetExpMax());
	}

	void UpdatedUserData(UpdateUserDataResult result) {
	}

	/// <summary>
	/// Writes one UpdateUserData call for each of the first three decks, with the item ids joined
	/// by commas, for example "a,b,c". It assumes AllDecks holds at least three decks. Empty decks
	/// are skipped, so their stored value on the server is not changed.
	/// </summary>
	public void SaveDecks() {
		for(int a = 0; a < 3; a++) {
			if(MyDeck.AllDecks[a].AllCards.Count == 0) {
				continue;
			}

			string cardsId = MyDeck.AllDecks[a].AllCards[0].itemId;
			for(int i = 1; i < MyDeck.AllDecks[a].AllCards.Count; i++) {
				cardsId += "," + MyDeck.AllDecks[a].AllCards[i].itemId;
			}

			MessageValues sendValues = new MessageValues();
			sendValues.Strings.Add("Deck " + (a + 1));
			sendValues.Strings.Add(cardsId);
			PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
		}
	}

	/// <summary>
	/// Saves a single deck in the same "Deck N" comma-joined format as SaveDecks; N is the index
	/// plus one. An empty deck is not written.
	/// </summary>
	public void SaveDeck(int DeckIndex) {
		if(MyDeck.AllDecks[DeckIndex].AllCards.Count == 0) {
			return;
		}

		string cardsId = MyDeck.AllDecks[DeckIndex].AllCards[0].itemId;
		for(int i = 1; i < MyDeck.AllDecks[DeckIndex].AllCards.Count; i++) {
			cardsId += "," + MyDeck.AllDecks[DeckIndex].AllCards[i].itemId;
		}

		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("Deck " + (DeckIndex + 1));
		sendValues.Strings.Add(cardsId);
		PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}

	/// <summary>
	/// Makes sure both CratesEarned and TrophyPoints exist on the server. Any missing one is
	/// created at 0 and set to 0 locally. Strings and Integers are parallel lists that pair each
	/// statistic name with its value.
	/// </summary>
	void GotStatistics(GetPlayerStatisticsResult result) {
		MessageValues sendValues = new MessageValues();
		if(result.Statistics.Count == 0) {
			sendValues.Strings.Add("CratesEarned");
			sendValues.Strings.Add("TrophyPoints");
			sendValues.Integers.Add(0);
			sendValues.Integers.Add(0);
			PlayfabManager.Instance.AddCall("UpdatePlayerStatistics", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
			MyStats.CratesUnlocked = 0;
			MyStats.TrophyPoints = 0;
		} else {
			bool createdCrate = false;
			bool createdTrophies = false;
			for(int i = 0; i < result.Statistics.Count; i++) {
				if(result.Statistics[i].StatisticName == "CratesEarned") {
					MyStats.CratesUnlocked = result.Statistics[i].Value;
					createdCrate = true;
				}
				if(result.Statistics[i].StatisticName == "TrophyPoints") {
					MyStats.TrophyPoints = result.Statistics[i].Value;
					createdTrophies = true;
				}
			}
			sendValues = new MessageValues();
			if(!createdCrate) {
				sendValues.Strings.Add("CratesEarned");
				sendValues.Integers.Add(0);
			}
			if(!createdTrophies) {
				sendValues.Strings.Add("TrophyPoints");
				sendValues.Integers.Add(0);
			}

			if(sendValues.Strings.Count > 0) {
				PlayfabManager.Instance.AddCall("UpdatePlayerStatistics", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
			}
		}
		Ui_Manager.Instance.SetTrophiesText(MyStats.TrophyPoints.ToString());
	}

	void ModifyVirtualCurrency(PlayFab.ServerModels.ModifyUserVirtualCurrencyResult result) {
	}

	/// <summary>
	/// Sets up a new player from the "Starting Troops" table once the catalog is loaded. Each node
	/// item is added to the local inventory at level 1 with amount 0, granted on the server and
	/// followed by an inventory refresh. Nodes with weight 2 form the starting deck, copied into
	/// all three decks.
	/// </summary>
	IEnumerator GetStartingTroops(PlayFab.ServerModels.GetRandomResultTablesResult result) {
		yield return new WaitUntil(() => AllCards.AllCards.Count > 0);

		foreach(KeyValuePair<string, PlayFab.ServerModels.RandomResultTableListing> table in result.Tables) {
			if(table.Value.TableId != "Starting Troops") {
				continue;
			}
			MessageValues sendValues = new MessageValues();
			for(int i = 0; i < table.Value.Nodes.Count; i++) {
				sendValues.Strings.Add(table.Value.Nodes[i].ResultItem);
				Card _card = AllCards.RetCard(table.Value.Nodes[i].ResultItem);
				CardInfo TempCard = new CardInfo {
					ItemId = _card.itemId,
					Ammount = 0,
					Level = 1,
					Card = _card
				};
				MyCards.AllCards.Add(TempCard);
			}
			if(sendValues.Strings.Count > 0) {
				PlayfabManager.Instance.AddCall("GetItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
				PlayfabManager.Instance.AddCall("GetUserInventory", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, new MessageValues(), uniqueCall: true, Waiting: false);

				Debug.Log("Get starting troops");

				string readed = string.Empty;
				MyDeck.AllDecks = new List<Deck> { new Deck(), new Deck(), new Deck() };
				bool first = true;
				for(int i = 0; i < table.Value.Nodes.Count; i++) {
					if(table.Value.Nodes[i].Weight == 2) {
						Card _card = AllCards.RetCard(table.Value.Nodes[i].ResultItem);
						if(first) {
							// sendValues.Strings was filled with one entry per node in node order,
							// so index i matches node i here.
							readed = sendValues.Strings[i];
							first = false;
						} else {
							readed = readed + "," + sendValues.Strings[i];
						}
						MyDeck.AllDecks[0].AllCards.Add(_card);
						MyDeck.AllDecks[1].AllCards.Add(_card);
						MyDeck.AllDecks[2].AllCards.Add(_card);
					}
				}

				// Sends one UpdateUserData call holding three key/value pairs, so every deck slot
				// gets the same starting id list.
				sendValues = new MessageValues();
				for(int i = 0; i < 3; i++) {
					sendValues.Strings.Add("Deck " + (i + 1));
					sendValues.Strings.Add(readed);
				}

				PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
				Ui_Manager.Instance.Reload();
			}
		}
	}

	/// <summary>
	/// The starting-troop table runs only when the player owns no cards yet. Every other table
	/// becomes or updates a DropTable with the same UID. That entry's item and rarity lists are
	/// rebuilt from scratch.
	/// </summary>
	void GetRandomTables(PlayFab.ServerModels.GetRandomResultTablesResult result) {
		if(result.Tables != null) {
			foreach(KeyValuePair<string, PlayFab.ServerModels.RandomResultTableListing> table in result.Tables) {
				if(table.Value.TableId == "Starting Troops") {
					if(MyCards.AllCards.Count == 0) {
						StartCoroutine(GetStartingTroops(result));
					}
				} else {
					int _index = MyStats.DropTables.FindIndex(drop_table => drop_table.UID == table.Value.TableId);
					if(_index == -1) {
						_index = MyStats.DropTables.Count;
						MyStats.DropTables.Add(new DropTable());
					}
					MyStats.DropTables[_index].UID = table.Value.TableId;
					MyStats.DropTables[_index].ItemUIDs = new List<string>();
					MyStats.DropTables[_index].ItemRaritys = new List<string>();
					MyStats.DropTables[_index].HasNonAvailableCards = false;
					for(int i = 0; i < table.Value.Nodes.Count; i++) {
						if(AllCards.AllCards.FindIndex(card => card.itemId == table.Value.Nodes[i].ResultItem) != -1) {
							// Each item id is repeated as many times as its node weight. A weight
							// of 3 puts the id in ItemUIDs three times, so a uniform pick over the
							// list follows the weights. ItemRaritys is kept parallel to it.
							for(int j = 0; j < table.Value.Nodes[i].Weight; j++) {
								if(AllCards.RetCard(table.Value.Nodes[i].ResultItem).TheName != string.Empty) {
									MyStats.DropTables[_index].ItemUIDs.Add(table.Value.Nodes[i].ResultItem);
									MyStats.DropTables[_index].ItemRaritys.Add(AllCards.RetCard(table.Value.Nodes[i].ResultItem).DataValue("Rarity", string.Empty));
								}
							}
						} else {
							// Nodes whose item is not in the catalog are left out of the lists and
							// only flag the table.
							MyStats.DropTables[_index].HasNonAvailableCards = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The value "0" and anything that is not an integer give false. Otherwise the arena id must be
	/// at most MyTestRank + 1; with rank 1, ids up to 2 are available.
	/// </summary>
	bool IsCardAvailableToUser(string Availablility) {
		if(Availablility == "0") {
			return false;
		}
		int _arenaId = 0;
		if(int.TryParse(Availablility, out _arenaId)) {
			if((int)MyStats.MyTestRank + 1 < _arenaId) {
				return false;
			}
		} else {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Grants at most one reward crate until GotReward is reset, and GotReward stays set even when
	/// the crate limit (ChestsLimit, default 4) is already reached. Before the tutorial is done,
	/// only the configured TutorialReward crate is granted, and only if it exists in AllCrates.
	/// Otherwise it grants "Arena{id}Reward" and pushes the incremented CratesEarned statistic.
	/// </summary>
	public void AddRewardCrate(string ArenaId) {
		if(Application.isEditor) {
			Debug.Log("AddRewardCrate " + ArenaId + " " + MyStats.MyCrates.Count + " " + MyGeneralStats.RetValueNum("ChestsLimit", 4) + " " + GotReward);
		}

		if(GotReward)
			return;

		GotReward = true;

		if(MyStats.MyCrates.Count < MyGeneralStats.RetValueNum("ChestsLimit", 4)) {
			if(!CompletedTutorial) {
				if(MyGeneralStats.RetValue("TutorialReward", string.Empty) != string.Empty) {
					int _index = MyStats.AllCrates.FindIndex(crate => crate.CrateId == MyGeneralStats.RetValue("TutorialReward", string.Empty));
					if(_index != -1) {
						AddItemCrate(MyGeneralStats.RetValue("TutorialReward", string.Empty));
					}
				}
				return;
			}

			AddItemCrate("Arena" + ArenaId + "Reward");
			MessageValues sendValues = new MessageValues();
			sendValues.Strings.Add("CratesEarned");
			MyStats.CratesUnlocked++;
			sendValues.Integers.Add(MyStats.CratesUnlocked);
			PlayfabManager.Instance.AddCall("UpdatePlayerStatistics", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
		}
	}

	public void AddCrownCrate() {
		if(MyStats.CrownPoints >= MyGeneralStats.RetValueNum("CrownsLimit", 10) && CratesManager.Instance && !CratesManager.Instance.canGetCrownChest) {
			return;
		}
	}

	/// <summary>
	/// Only requests the server time; the chest timestamp is written when GotTime sees
	/// SendTimeDailyChest set. uniqueCall keeps repeated clicks from queueing several time
	/// requests.
	/// </summary>
	public void AddDailyCrate() {
		SendTimeDailyChest = true;
		MessageValues sendValues = new MessageValues();
		PlayfabManager.Instance.AddCall("GetTime", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: true, Waiting: true);
	}

	/// <summary>
	/// Queues a server grant of one item by id; the local inventory is not changed here.
	/// </summary>
	public void AddItemCrate(string itemId) {
		if(Application.isEditor) {
			Debug.Log("AddItemCrate " + itemId);
		}
		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add(itemId);
		PlayfabManager.Instance.AddCall("GetItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
	}

	/// <summary>
	/// Levels up an owned troop only when its level is inside both cost tables, the player has
	/// enough coins and enough copies. Coin cost uses the raw level. Copy cost uses the level
	/// relative to the rarity's starting level, where rarity 1, 2 and 3 read the Rare, Legendary
	/// and Hero keys.
	/// </summary>
	public void LevelUpTroop(string TroopId) {
		int _index = MyCards.AllCards.FindIndex(troop => troop.ItemId == TroopId);
		if(_index != -1) {
			string[] coinsNeeded = MyGeneralStats.RetValue("CoinAmmountForLevel", string.Empty).Split(',');
			string[] troopsNeeded = MyGeneralStats.RetValue("TroopAmmountForLevel", string.Empty).Split(',');
			int startingLevel = MyGeneralStats.RetValueNum("CommonStartingLevel", 1);
			if(MyCards.AllCards[_index].Card.DataValueNum("Rarity", 0) == 1) {
				startingLevel = MyGeneralStats.RetValueNum("RareStartingLevel", 3);
			} else if(MyCards.AllCards[_index].Card.DataValueNum("Rarity", 0) == 2) {
				startingLevel = MyGeneralStats.RetValueNum("LegendaryStartingLevel", 6);
			} else if(MyCards.AllCards[_index].Card.DataValueNum("Rarity", 0) == 3) {
				startingLevel = MyGeneralStats.RetValueNum("HeroStartingLevel", 9);
			}

			// After the decrement, levelAdjusted counts from 1 at the rarity's start. A rare card
			// with starting level 3 at level 3 gives 3 - 2 = 1, which is the first entry of the
			// copy table.
			startingLevel -= 1;
			int levelAdjusted = MyCards.AllCards[_index].Level - startingLevel;
			if(MyCards.AllCards[_index].Level < (coinsNeeded.Length + 1)) {
				if(MyCards.AllCards[_index].Level < (troopsNeeded.Length + 1)) {
					if(MyStats.Coins >= CoinsNeededFoLevelUp(MyCards.AllCards[_index].Level)) {
						if(MyCards.AllCards[_index].Ammount >= AmmountNeededFoLevelUp(levelAdjusted)) {
							MessageValues sendValues = new MessageValues();
							int CoinsNeeded = CoinsNeededFoLevelUp(MyCards.AllCards[_index].Level);
							string NewInstanceID = MyCards.AllCards[_index].InstanceId;

							// The coins and copies are taken locally and on the server before the
							// level changes, so the UI shows the spent values right away.
							RemoveCoins(CoinsNeeded);
							CardsManager.Instance.ResetCurrencyTexts();

							sendValues = new MessageValues();
							sendValues.Strings.Add(NewInstanceID);
							sendValues.Integers.Add(AmmountNeededFoLevelUp(levelAdjusted));
							PlayfabManager.Instance.AddCall("ConsumeItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
							MyCards.AllCards[_index].Ammount -= AmmountNeededFoLevelUp(levelAdjusted);

							// NextLevel and the exp lookup both use the level before the
							// increment; level 2 reads the second ExpsEarnedOnLevelUp entry and
							// stores "3".
							string NextLevel = (MyCards.AllCards[_index].Level + 1).ToString();
							string[] expsOnLevelUp = MyGeneralStats.RetValue("ExpsEarnedOnLevelUp", string.Empty).Split(',');
							AddExps(int.Parse(expsOnLevelUp[MyCards.AllCards[_index].Level - 1]));
							sendValues = new MessageValues();
							sendValues.Strings.Add(NewInstanceID);
							sendValues.Strings.Add("Level");
							sendValues.Strings.Add(NextLevel);
							PlayfabManager.Instance.AddCall("UpdateUserInventoryItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: true);
							MyCards.AllCards[_index].Level++;


							Ui_Manager.Instance.Reload();
							Ui_Manager.Instance.CloseCardInfoPanel();
							if(Audio_Manager.Instance) {
								Audio_Manager.Instance.UpgradeCard();
							}
						} else {
							if(Application.isEditor) {
								Debug.Log("Not enough copies");
							}
						}
					} else {
						if(Application.isEditor) {
							Debug.Log("Not enough coins");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The value is read from CoinAmmountForLevel at index level - 1, and levels past the end use
	/// the last entry. With "5,20,50", level 2 costs 20 and level 5 costs 50. A failed int.TryParse
	/// leaves 0.
	/// </summary>
	public int CoinsNeededFoLevelUp(int curLevel) {
		curLevel -= 1;
		int ret = 0;

		ret = 10;

		string[] coinsNeeded = MyGeneralStats.RetValue("CoinAmmountForLevel", string.Empty).Split(',');
		if(coinsNeeded.Length > 0) {
			if(coinsNeeded.Length > curLevel) {
				int.TryParse(coinsNeeded[curLevel], out ret);
			} else {
				int.TryParse(coinsNeeded[coinsNeeded.Length - 1], out ret);
			}
		}
		return ret;
	}

	/// <summary>
	/// Same lookup as the coin cost, but over TroopAmmountForLevel. Negative indexes are clamped to
	/// the first entry, and 5 applies only while no entry has been parsed yet.
	/// </summary>
	public int AmmountNeededFoLevelUp(int curLevel) {
		curLevel -= 1;
		int ret = 10;

		ret = 5;

		string[] troopsNeeded = MyGeneralStats.RetValue("TroopAmmountForLevel", string.Empty).Split(',');
		if(curLevel < 0)
			curLevel = 0;
		if(troopsNeeded.Length > 0) {
			if(troopsNeeded.Length > curLevel) {
				int.TryParse(troopsNeeded[curLevel], out ret);
			} else {
				int.TryParse(troopsNeeded[troopsNeeded.Length - 1], out ret);
			}
		}
		return ret;
	}

	/// <summary>
	/// Counts the DeckSlotsUnlock entries whose level is at or below the player's level, skipping
	/// non-numeric ones. With "1,1,1,2,3" at level 2, four slots are open.
	/// </summary>
	public int DeckSlotsUnlocked() {
		int ret = 0;

		string[] deckUnlock = MyGeneralStats.RetValue("DeckSlotsUnlock", string.Empty).Split(',');
		int level = 0;
		for(int i = 0; i < deckUnlock.Length; i++) {
			if(int.TryParse(deckUnlock[i], out level)) {
				if(level <= MyStats.RetLevel())
					ret++;
			}
		}
		return ret;
	}

	/// <summary>
	/// Matches by display name against every crate type known in AllCrates, not only the player's
	/// own.
	/// </summary>
	public bool IsCrate(string CrateName) {
		int _index = MyStats.AllCrates.FindIndex(crate => crate.CrateName == CrateName);
		if(_index != -1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gives the instance id of the first owned crate with that name, or an empty string when none
	/// is owned.
	/// </summary>
	public string ReturnInstanceIdOfCrate(string CrateName) {
		string CrateId = string.Empty;
		int _index = MyStats.MyCrates.FindIndex(crate => crate.CrateName == CrateName);
		if(_index != -1) {
			CrateId = MyStats.MyCrates[_index].CratesInstanceId;
		}

		return CrateId;
	}

	/// <summary>
	/// Editor-only shortcuts: F2 to F5 reset GotReward and grant the arena 1 to 4 reward, F9
	/// toggles time scale between 1 and 4, and F1 grants 100 copies of every catalog card and then
	/// refreshes the inventory.
	/// </summary>
	void Update() {
		if(Application.isEditor) {
			if(Input.GetKeyDown(KeyCode.F2)) {
				GotReward = false;
				AddRewardCrate("1");
			}
			if(Input.GetKeyDown(KeyCode.F3)) {
				GotReward = false;
				AddRewardCrate("2");
			}
			if(Input.GetKeyDown(KeyCode.F4)) {
				GotReward = false;
				AddRewardCrate("3");
			}
			if(Input.GetKeyDown(KeyCode.F5)) {
				GotReward = false;
				AddRewardCrate("4");
			}
			if(Input.GetKeyDown(KeyCode.F9)) {
				if(Time.timeScale == 1) {
					Time.timeScale = 4;
				} else {
					Time.timeScale = 1;
				}
			}
			if(Input.GetKeyDown(KeyCode.F1)) {
				for(int i = 0; i < AllCards.AllCards.Count; i++) {
					MessageValues sendValues = new MessageValues();
					for(int j = 0; j < 100; j++) {
						sendValues.Strings.Add(AllCards.AllCards[i].itemId);
					}
					if(sendValues.Strings.Count > 0) {
						PlayfabManager.Instance.AddCall("GetItem", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
					}
				}
				PlayfabManager.Instance.AddCall("GetUserInventory", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendDataValues, uniqueCall: true, Waiting: false);
			}
		}
	}

	/// <summary>
	/// Exp is capped at the final level's maximum. When the level changes, InventoryManager
	/// re-checks the decks, because a new level can unlock deck slots. The bar, texts and stored
	/// Exps are then updated.
	/// </summary>
	public void AddExps(int ExpsToAdd) {
		int CurrentLevel = MyStats.RetLevel();
		MyStats.Exps += ExpsToAdd;
		if(MyStats.Exps > MyStats.RetFinalLevelMax()) {
			MyStats.Exps = (int)MyStats.RetFinalLevelMax();
		}
		if(CurrentLevel != MyStats.RetLevel()) {
			InventoryManager.Instance.ReCheckDecks();
		}
		Ui_Manager.Instance.SetExpText(MyStats.Exps + "/" + MyStats.RetExpMax());
		// Multiplying by 1.0f forces float division; 30 of 120 exp gives a fill of 0.25.
		Ui_Manager.Instance.topMenu_Gui.expBarTop_img.fillAmount = MyStats.Exps * 1.0f / MyStats.RetExpMax();
		Ui_Manager.Instance.SetLevelText(MyStats.RetLevel().ToString());


		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("Exps");
		sendValues.Strings.Add(MyStats.Exps.ToString());
		PlayfabManager.Instance.AddCall("UpdateUserData", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}

	/// <summary>
	/// Updates the local balance and UI first, then sends the add request under currency code "EG";
	/// the server response is not awaited.
	/// </summary>
	public void AddGems(int GemsToAdd) {
		MyStats.Gems += GemsToAdd;
		Ui_Manager.Instance.SetGemsText(MyStats.Gems.ToString());

		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("EG");
		sendValues.Integers.Add(GemsToAdd);
		PlayfabManager.Instance.AddCall("AddUserVirtualCurrency", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}

	/// <summary>
	/// Nothing stops the local balance from going below zero here, so callers check the balance
	/// first.
	/// </summary>
	public void RemoveGems(int GemsToRemove) {
		MyStats.Gems -= GemsToRemove;
		Ui_Manager.Instance.SetGemsText(MyStats.Gems.ToString());

		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("EG");
		sendValues.Integers.Add(GemsToRemove);
		PlayfabManager.Instance.AddCall("SubtractUserVirtualCurrency", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}

	/// <summary>
	/// Same pattern as AddGems, using currency code "EC".
	/// </summary>
	public void AddCoins(int CoinsToAdd) {
		MyStats.Coins += CoinsToAdd;
		Ui_Manager.Instance.SetCoinsText(MyStats.Coins.ToString());

		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("EC");
		sendValues.Integers.Add(CoinsToAdd);
		PlayfabManager.Instance.AddCall("AddUserVirtualCurrency", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}

	/// <summary>
	/// LevelUpTroop checks the coin balance before calling this; other callers are expected to do
	/// the same.
	/// </summary>
	public void RemoveCoins(int CoinsToRemove) {
		MyStats.Coins -= CoinsToRemove;
		Ui_Manager.Instance.SetCoinsText(MyStats.Coins.ToString());

		MessageValues sendValues = new MessageValues();
		sendValues.Strings.Add("EC");
		sendValues.Integers.Add(CoinsToRemove);
		PlayfabManager.Instance.AddCall("SubtractUserVirtualCurrency", PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendValues, uniqueCall: false, Waiting: false);
	}
}
