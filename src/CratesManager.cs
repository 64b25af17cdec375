/*
 * Runs the crate lifecycle on the client: starting a crate's unlock timer, opening it once server
 * time shows the wait is over, or opening it at once for gems. Call takes the requests, stores the
 * crate instance id and one of two flags, and queues a GetTime request. GotTime reads those flags
 * to choose between stamping the start time on the server item and checking the end time.
 * UnlockChest pays the coins, removes the crate locally and queues the server container unlock.
 * CheckTime separately redraws the crown chest bar every half second.
 */
#pragma warning disable 168
#pragma warning disable 219
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CratesManager:MonoBehaviour {
	/// <summary>
	/// Singleton set in Awake; CrownChest and CratesManagersV2 read it.
	/// </summary>
	public static CratesManager Instance;
	public Image crownBar_Img;
	public Text crown_Txt;
	/// <summary>
	/// Instance id of the crate currently being handled, shared by Call, GotTime and UnlockChest;
	/// empty until a request arrives.
	/// </summary>
	string ChestInstanceId = string.Empty;
	/// <summary>
	/// Set by OpenCrate. When the next server time arrives, GotTime checks whether this crate's
	/// unlock wait is over.
	/// </summary>
	bool AskToUnlockChest;
	/// <summary>
	/// Set by SendToUnlockCrate. GotTime tests this flag first, so it wins if both are set, and it
	/// writes the server time as the crate's unlock start.
	/// </summary>
	bool AskToStartUnlock;
	/// <summary>
	/// True from the start of UnlockChest until CratesManagersV2.UnlockContainer handles the server
	/// result; while it is set, OpenCrateGem requests are dropped.
	/// </summary>
	[HideInInspector]
	public bool Unlocking;
	/// <summary>
	/// Time left until the next crown chest, refreshed by CheckTime; it is negative once that time
	/// has passed.
	/// </summary>
	System.TimeSpan TimeRemaining;
	/// <summary>
	/// Set by CheckTime once a day has passed since the last crown chest; CrownChest.AddCrownChest
	/// refuses to go on while it is false.
	/// </summary>
	public bool canGetCrownChest;
	void Awake()
	{
		Instance = this;
		// The crown bar loop starts here, so it keeps running while the component is disabled and
		// its event handlers are detached.
		StartCoroutine ("CheckTime");
	}
	void OnEnable()
	{
		// Both handlers are removed in OnDisable and again in OnDestroy; removing a handler that
		// is not attached has no effect.
		My_General.MainCallManager.OnCallMethod += Call;
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime += GotTime;
	}
	void OnDisable()
	{
		My_General.MainCallManager.OnCallMethod -= Call;
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
	}
	void OnDestroy()
	{
		My_General.MainCallManager.OnCallMethod -= Call;
		My_Playfab.PlayfabSuccessHandler.OnPlayfabGetTime -= GotTime;
	}
	/// <summary>
	/// Receives every server time result, including ones requested by other components, and acts
	/// only when one of the two request flags is set.
	/// </summary>
	void GotTime(GetTimeResult result)
	{
		if (AskToStartUnlock)
		{
			// Cleared first so a later time result does not stamp the start again.
			AskToStartUnlock = false;
			int CratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex (delegate(MyLootCrate crate) {
				return crate.CratesInstanceId == ChestInstanceId;
			});
			if (CratePlace != -1)
			{
				My_General.MessageValues Values = new My_General.MessageValues ();
				// UpdateUserInventoryItem gets the instance id, the key TimeStartedUnlocking and
				// the server time as text.
				Values.Strings.Add (ChestInstanceId);
				Values.Strings.Add ("TimeStartedUnlocking");
				Values.Strings.Add (result.Time.ToString ());
				My_Playfab.PlayfabManager.Instance.AddCall ("UpdateUserInventoryItem", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, Values, false, false);
				Values = new My_General.MessageValues ();
				Ui_Manager.Instance.RefreshChests ();
				// Refreshes slots 0 up to ChestsLimit minus one by slot index, which is 4 slots
				// when no limit is set.
				for(int i = 0; i < PlayerInfos.Instance.MyGeneralStats.RetValueNum("ChestsLimit", 4); i++)
				{
					My_General.CallValues sendCallValues = new My_General.CallValues ();
					sendCallValues.ID = "RefreshChest";
					sendCallValues.values.Integers.Add (i);
					My_General.MainCallManager.Instance.CallTheMethod (sendCallValues);				
				}
				// Replaces the local-clock start time written in Call with the server time, which
				// the open check later parses.
				PlayerInfos.Instance.MyStats.MyCrates [CratePlace].TimeStartedUnlock = result.Time.ToString ();
			}
		}
		else if (AskToUnlockChest)
		{
			// Open check: the crate must still be owned and must have a parsable start time;
			// otherwise only the loading state is ended.
			int CratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex (delegate(MyLootCrate crate) {
				return crate.CratesInstanceId == ChestInstanceId;
			});
			if (CratePlace != -1)
			{
				MyLootCrate MyChest = PlayerInfos.Instance.MyStats.MyCrates [CratePlace];
				System.DateTime TimeStarted;
				if (System.DateTime.TryParse (MyChest.TimeStartedUnlock, out TimeStarted))
				{
					// The end time is the start plus hoursNeedToUnlock, built field by field with
					// one rollover step each for hour, day, month and year. For example, a start
					// of 31 Dec 22:10:05 with 3 hours gives hour 25 to 1, day 32 to 1, month 13 to
					// 1 and the next year, so 1 Jan 01:10:05.
					int Hour = TimeStarted.Hour + MyChest.hoursNeedToUnlock;
					int Day = TimeStarted.Day;
					int daysInMonth = System.DateTime.DaysInMonth (TimeStarted.Year, TimeStarted.Month);
					int Month = TimeStarted.Month;
					int Year = TimeStarted.Year;
					if (Hour >= 24) {
						Hour -= 24;
						Day++;
					}
					if (Day > daysInMonth) {
						Day = 1;
						Month++;
					}
					if (Month > 12) {
						Month = 1;
						Year++;
					}
					System.DateTime EndUnlockTime = new System.DateTime (Year, Month, Day, Hour, TimeStarted.Minute, TimeStarted.Second);
					if (Application.isEditor) {
						Debug.LogWarning (EndUnlockTime.ToString () + " " + result.Time.ToString ());
					}
					// Strictly earlier: a server time equal to the end time still counts as
					// waiting.
					bool CanUnlock = EndUnlockTime < result.Time;
					if (CanUnlock)
					{
						My_General.MessageValues Values = new My_General.MessageValues ();
						Values.Strings.Add (ChestInstanceId);
						// Values carries the instance id as Strings[0], which UnlockChest and the
						// later UnlockContainerInstance call both read.
						StartCoroutine ("UnlockChest", Values);
					}
					else
					{
						if (Application.isEditor) {
							System.TimeSpan TimeRemaining = result.Time - EndUnlockTime;
							Debug.LogWarning ("There is time remaining " + TimeRemaining.ToString ());
						}

						// Not ready yet, so queue DeactivateSecLoading, the counterpart of the
						// ActivateSecLoading sent by OpenCrate.
						My_General.MessageValues Values = new My_General.MessageValues ();
						My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateSecLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, Values, false, true);
					}
				}
				else
				{
					if (Application.isEditor) {
						Debug.LogWarning ("No time unlock");
					}

					// The start time is missing or unparsable, so the crate cannot be opened this
					// way.
					My_General.MessageValues Values = new My_General.MessageValues ();
					My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateSecLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, Values, false, true);
				}
			}
			else
			{
				if (Application.isEditor) {
					Debug.LogWarning ("No crate");
				}
				My_General.MessageValues Values = new My_General.MessageValues ();
				My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateSecLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, Values, false, true);
			}
		}
	}
	/// <summary>
	/// Dispatches broadcast requests by ID and ignores any other IDs. Each handled request reads
	/// the crate instance id from Strings[0] and does nothing if it is null or empty.
	/// </summary>
	void Call(My_General.CallValues Values)
	{
		if (Values.ID == "SendToUnlockCrate")
		{
			string CrateInstanceId = Values.values.Strings [0];

			if (!string.IsNullOrEmpty (CrateInstanceId))
			{
				ChestInstanceId = CrateInstanceId;
				AskToUnlockChest = false;
				AskToStartUnlock = true;
				My_General.MessageValues sendMValues = new My_General.MessageValues ();
				int CratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex (delegate(MyLootCrate crate) {
					return crate.CratesInstanceId == ChestInstanceId;
				});
				if (CratePlace != -1)
				{
					sendMValues = new My_General.MessageValues ();
					// The GetTime result reaches GotTime, which sees AskToStartUnlock and stamps
					// the server time.
					My_Playfab.PlayfabManager.Instance.AddCall ("GetTime", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMValues, true, false);
					// Until that result arrives, the local current time stands as the start so the
					// UI can refresh at once.
					PlayerInfos.Instance.MyStats.MyCrates [CratePlace].TimeStartedUnlock = PlayerInfos.Instance.GetCurrentTime ().ToString ();
					Ui_Manager.Instance.RefreshChests ();
					My_General.CallValues sendValues = new My_General.CallValues ();
					sendValues.ID = "RefreshChest";
					// The chosen crate's slot is refreshed first, then every other owned crate's
					// slot.
					sendValues.values.Integers.Add (PlayerInfos.Instance.MyStats.MyCrates [CratePlace].placeId);
					My_General.MainCallManager.Instance.CallTheMethod (sendValues);


					for (int i = 0; i < PlayerInfos.Instance.MyStats.MyCrates.Count; i++)
					{
						if (i != CratePlace)
						{

							sendValues = new My_General.CallValues ();
							sendValues.ID = "RefreshChest";
							sendValues.values.Integers.Add (PlayerInfos.Instance.MyStats.MyCrates [i].placeId);
							My_General.MainCallManager.Instance.CallTheMethod (sendValues);
						}
					}
				}
				else
				{
					// Unknown crate: only DeactivateSecLoading is queued and no time is requested.
					sendMValues = new My_General.MessageValues ();
					My_Playfab.PlayfabManager.Instance.AddCall ("DeactivateSecLoading", My_General.PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, sendMValues, false, true);
				}
			}
		}
		else if (Values.ID == "OpenCrate")
		{
			string CrateInstanceId = Values.values.Strings [0];

			if (!string.IsNullOrEmpty (CrateInstanceId))
			{
				ChestInstanceId = CrateInstanceId;
				// OpenCrate only starts the check; GotTime decides from server time whether the
				// crate opens.
				AskToUnlockChest = true;
				AskToStartUnlock = false;

				My_General.CallValues sendValues = new My_General.CallValues ();
				sendValues.ID = "ActivateSecLoading";
				My_General.MainCallManager.Instance.CallTheMethod (sendValues);	

				My_General.MessageValues sendMValues = new My_General.MessageValues ();
				My_Playfab.PlayfabManager.Instance.AddCall ("GetTime", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, sendMValues, true, false);
			}
		}
		else if (Values.ID == "OpenCrateGem")
		{
			string CrateInstanceId = Values.values.Strings [0];

			if (!string.IsNullOrEmpty (CrateInstanceId))
			{
				// An unlock already in progress blocks a second one, so gems are not spent twice.
				if (Unlocking) {
					return;
				}
				My_General.CallValues sendValues = new My_General.CallValues ();
				sendValues.ID = "ActivateSecLoading";
				My_General.MainCallManager.Instance.CallTheMethod (sendValues);
				// Gems are taken locally, by the amount in Integers[0], and the unlock starts with
				// no time check.
				PlayerInfos.Instance.RemoveGems (Values.values.Integers [0]);
				My_General.MessageValues mValues = new My_General.MessageValues ();
				mValues.Strings.Add (CrateInstanceId);
				StartCoroutine ("UnlockChest", mValues);
			}
		}
	}
	/// <summary>
	/// Opens a crate locally, then asks the server to unlock it. Both lookups index their results
	/// directly, so the instance id must be in MyCrates and its CrateId must be in AllCrates.
	/// </summary>
	IEnumerator UnlockChest(My_General.MessageValues Values)
	{		
		Unlocking = true;
		yield return new WaitForEndOfFrame ();
		string instanceId = Values.Strings [0];
		int MyCratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex (delegate(MyLootCrate crate) {
			return crate.CratesInstanceId == instanceId;
		});
		// Finds the crate definition matching the owned crate's CrateId in order to read its
		// CoinsReward.
		int CratePlace = PlayerInfos.Instance.MyStats.AllCrates.FindIndex (delegate(LootCrate crate) {
			return crate.CrateId == PlayerInfos.Instance.MyStats.MyCrates [MyCratePlace].CrateId;
		});
		// Coins are added locally and shown on the reward panel, for example as x150, before the
		// server replies.
		PlayerInfos.Instance.MyStats.Coins += PlayerInfos.Instance.MyStats.AllCrates [CratePlace].CoinsReward;
		Ui_Manager.Instance.SetCoinsText (PlayerInfos.Instance.MyStats.Coins.ToString ());
		Ui_Manager.Instance.rewardChest_Gui.CoinsReward = "x" + PlayerInfos.Instance.MyStats.AllCrates [CratePlace].CoinsReward;
		ChestInstanceId = instanceId;
		AskToUnlockChest = true;
		// The slot id is read before RemoveAt drops the entry.
		int id = PlayerInfos.Instance.MyStats.MyCrates [MyCratePlace].placeId;
		PlayerInfos.Instance.MyStats.MyCrates.RemoveAt (MyCratePlace);
		Ui_Manager.Instance.RefreshChests ();
		My_General.CallValues sendValues = new My_General.CallValues ();
		sendValues.ID = "RefreshChest";
		sendValues.values.Integers.Add (id);
		My_General.MainCallManager.Instance.CallTheMethod (sendValues);
		for(int i = 0; i < PlayerInfos.Instance.MyStats.MyCrates.Count; i++)
		{
			sendValues = new My_General.CallValues ();
			sendValues.ID = "RefreshChest";
			sendValues.values.Integers.Add (PlayerInfos.Instance.MyStats.MyCrates [i].placeId);
			My_General.MainCallManager.Instance.CallTheMethod (sendValues);
		}
		// The server unlock is queued half a second after the local refresh;
		// CratesManagersV2.UnlockContainer handles its result and clears Unlocking.
		yield return new WaitForSeconds (0.5f);
		My_Playfab.PlayfabManager.Instance.AddCall ("UnlockContainerInstance", My_General.PlayfabEnums.PlayfabCallTypes.PlayfabCalls, Values, true, false);
	}
	/// <summary>
	/// Loops forever in half-second steps and does nothing while crown_Txt is unassigned.
	/// </summary>
	IEnumerator CheckTime()
	{
		while(true)
		{
			if (crown_Txt != null)
			{
				// The next crown chest time is one calendar day after the last one, with manual
				// month and year rollover: 31 Jan 18:00:00 gives day 32, which becomes 1 Feb
				// 18:00:00, and 31 Dec gives 1 Jan of the next year.
				int Day = PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Day + 1;
				int daysInMonth = System.DateTime.DaysInMonth (PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Year, PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Month);
				int Month = PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Month;
				int Year = PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Year;
				if (Day > daysInMonth)
				{
					Day = 1;
					Month++;
				}
				if (Month > 12)
				{
					Month = 1;
					Year++;
				}
				System.DateTime curEndReleaseTime = new System.DateTime (Year, Month, Day, PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Hour, PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Minute, PlayerInfos.Instance.MyStats.TimeLastCrownChestOpened.Second);
				canGetCrownChest = curEndReleaseTime < PlayerInfos.Instance.GetCurrentTime();
				TimeRemaining = curEndReleaseTime - PlayerInfos.Instance.GetCurrentTime();
				if (!canGetCrownChest)
				{
					// Integer zero divided by the limit is always 0, so the bar stays empty while
					// waiting.
					crownBar_Img.fillAmount = 0 / PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
					// Shows the remaining time as hh:mm:ss, so 5 h 3 min 9 s gives 05:03:09;
					// Mathf.Abs keeps each part unsigned.
					crown_Txt.text = Mathf.Abs (TimeRemaining.Hours).ToString("00") + ":" + Mathf.Abs (TimeRemaining.Minutes).ToString("00") + ":" + Mathf.Abs (TimeRemaining.Seconds).ToString("00");
				}
				else
				{
					// Points at or above the limit, 10 by default, show a full bar and text such
					// as 10/10.
					if (PlayerInfos.Instance.MyStats.CrownPoints >= PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10))
					{
						crownBar_Img.fillAmount = 1;
						crown_Txt.text = PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10) + "/" + PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
					}
					else
					{
						// Multiplying by 1f makes this a float division: 4 points of 10 give a
						// fill of 0.4 and the text 4/10.
						crownBar_Img.fillAmount = PlayerInfos.Instance.MyStats.CrownPoints * 1f / PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
						crown_Txt.text = PlayerInfos.Instance.MyStats.CrownPoints.ToString() + "/" + PlayerInfos.Instance.MyGeneralStats.RetValueNum("CrownsLimit", 10);
					}
				}
			}
			yield return new WaitForSeconds (.5f);
		}
	}
}
