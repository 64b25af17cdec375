/*
 * Drives one chest slot of the battle screen. Awake finds the slot's index. OnEnable subscribes to
 * MainCallManager.OnCallMethod and calls RefreshChest, which reads the player's crate at that
 * index and sets Type and the slot visuals to one of four states. Clicked branches on Type: it
 * either opens the crate at once or fills the shared unlock panel and raises a pending flag. The
 * confirm comes back through Call, and only the slot whose flag is set acts on it, sending a
 * request carrying InstanceId and hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using My_General;

public class CrateScript : MonoBehaviour
{

	public string CrateName;
	public string InstanceId;
	/// <summary>
	/// Pending-confirm flags. The unlock panel is shared by every slot, so each flag marks this
	/// slot as the one waiting for the matching Accept message from Call. Each is cleared when its
	/// Accept runs, and all three are cleared on CancelUnlock.
	/// </summary>
	[SerializeField] bool SendToUnlock;
	[SerializeField] bool SendToOpen;
	[SerializeField] bool SendToOpenGem;
	/// <summary>
	/// Gem cost shown in the panel and copied to SendGemsToOpen when the gem panel opens. Nothing
	/// in this class assigns it.
	/// </summary>
	public int GemsToOpen;
	/// <summary>
	/// Snapshot of GemsToOpen taken when the gem panel opens. AcceptOpenGem checks and sends this
	/// value, so a later change to GemsToOpen does not alter a cost already shown.
	/// </summary>
	int SendGemsToOpen;

	public PublicEnums.ChestType Type;

	/// <summary>
	/// Slot index into uiHolder.ChestSlots and the key matched against each crate's placeId. The
	/// default 0 is replaced in Awake, and -1 means no slot matched.
	/// </summary>
	public int CratePlace = 0;

	Battle_Gui uiHolder;
	UnlockChest_Gui unlockChestUI;

	void Awake()
	{
		// Ui_Manager.Instance must already exist when Awake runs. The FindIndex below compares
		// Image references, so CratePlace becomes -1 if no ChestSlots entry uses this object's
		// Image.
		uiHolder = Ui_Manager.Instance.battle_Gui;
		unlockChestUI = Ui_Manager.Instance.unlockChest_Gui;

		// This is used to get the place the chest is on
		CratePlace = uiHolder.ChestSlots.FindIndex(chest => chest.slot_Img == GetComponent<Image>());
	}

	void OnEnable()
	{
		// Unity runs Awake before OnEnable, so CratePlace is already resolved when this refresh
		// reads it.
		RefreshChest();
		MainCallManager.OnCallMethod += Call;
	}
	void OnDestroy()
	{
		// OnDestroy and OnDisable both unsubscribe. Removing a handler that is no longer attached
		// is a no-op for C# events, so running both is harmless.
		MainCallManager.OnCallMethod -= Call;
	}
	void OnDisable()
	{
		MainCallManager.OnCallMethod -= Call;
	}

	void RefreshChest()
	{
		// A slot with no matching ChestSlots entry is never refreshed.
		if (CratePlace == -1)
		return;

		// This will reload the battle chest count down
		int MyCratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == CratePlace);

		// If the place dosnt have a chest then deactivate things
		if (MyCratePlace == -1)
		{ // Empty
			// No crate sits at this place. The slot is reset to the empty sprite and blank texts,
			// and CrateName and InstanceId are cleared, so a later AllCrates lookup by name finds
			// nothing.
			Type = PublicEnums.ChestType.Locked;
			GeneralCalls.DeactivateItem(uiHolder.ChestSlots[CratePlace].top_Img.gameObject);
			GeneralCalls.DeactivateItem(uiHolder.ChestSlots[CratePlace].pack_Img.gameObject);
			uiHolder.ChestSlots[CratePlace].timeToOpen_Txt.text = string.Empty;
			uiHolder.ChestSlots[CratePlace].slot_Img.sprite = uiHolder.slot_Empty;
			uiHolder.ChestSlots[CratePlace].info_Txt.text = string.Empty;
			GeneralCalls.DeactivateItem(uiHolder.ChestSlots[CratePlace].openNow_Txt.gameObject);
			CrateName = string.Empty;
			InstanceId = string.Empty;
			return;
		}
		// From here on, ChestSlots is indexed by the crate's placeId. That always equals
		// CratePlace, because MyCratePlace was found by matching placeId to it.
		GeneralCalls.ActivateItem(uiHolder.ChestSlots[CratePlace].pack_Img.gameObject);
		// The pack sprite comes from the AllCrates entry with the same CrateName. If no entry
		// matches, the sprite keeps whatever it showed before.
		int ChestIndex = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(crate => crate.CrateName == PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateName);
		if (ChestIndex != -1)
		{
			uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].pack_Img.sprite = PlayerInfos.Instance.MyStats.AllCrates[ChestIndex].PackImage;
		}
		CrateName = PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateName;
		InstanceId = PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CratesInstanceId;

		// If the chest has been started to unlock, show the count down and enable correct gameobjects
		if (PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].TimeStartedUnlock != string.Empty)
		{
			DateTime Date;
			// If the start time fails to parse, neither Type nor the state visuals change; only
			// the pack image and the names above have been updated.
			if (DateTime.TryParse(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].TimeStartedUnlock, out Date))
			{
				TimeSpan timeTillOpen = PlayerInfos.Instance.GetTimeRemaining(Date, PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].hoursNeedToUnlock);
				// The check looks only at the Hours, Minutes and Seconds components of the
				// remaining TimeSpan. For example, 1:20:05 remaining keeps the countdown, and
				// exactly 0:00:00 still counts as OnCountdown. A remainder of -0:00:30 has Seconds
				// of -30, so it falls through to ReadyToOpen.
				if (timeTillOpen.Hours >= 0 && timeTillOpen.Minutes >= 0 && timeTillOpen.Seconds >= 0)
				{
					if (Application.isEditor && Type != PublicEnums.ChestType.OnCountdown)
					{
						Debug.LogWarning(MyCratePlace + " Changed from " + Type + " to countdown");
					}
					Type = PublicEnums.ChestType.OnCountdown;
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].clock_Img);
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.gameObject);
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.sprite = uiHolder.slot_Countdown;
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.gameObject);
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.sprite = uiHolder.top_countdown;
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeCountDown_Txt.gameObject);
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].openNow_Txt.gameObject);
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeToOpen_Txt.text = string.Empty;
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].info_Txt.text = string.Empty;
				}
				else
				{ // Chest has finished
					// Time has run out. The slot shows the open sprite with the "Open" label, and
					// the countdown text and clock are hidden.
					if (Application.isEditor && Type != PublicEnums.ChestType.ReadyToOpen)
					{
						Debug.LogWarning(MyCratePlace + " Changed from " + Type + " to ReadyToOpen");
					}
					Type = PublicEnums.ChestType.ReadyToOpen;
					GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].clock_Img);
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.gameObject);
					GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.gameObject);
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.sprite = uiHolder.slot_Open;
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.sprite = uiHolder.top_tapopen;
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeToOpen_Txt.text = string.Empty;
					uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].info_Txt.text = "Open";
					GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].openNow_Txt.gameObject);
					GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeCountDown_Txt.gameObject);
					GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].openNow_Txt.gameObject);

				}
			}
		}
		else
		{
			// The crate has not started unlocking. While Ui_Manager reports OpeningChest, it shows
			// as Locked with the hours needed; otherwise it becomes ReadyToStartCountdown with the
			// hours and its arena.
			if (Ui_Manager.Instance.OpeningChest)
			{
				if (Application.isEditor && Type != PublicEnums.ChestType.Locked)
				{
					Debug.LogWarning(MyCratePlace + " Changed from " + Type + " to Locked");
				}
				Type = PublicEnums.ChestType.Locked;
				GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].clock_Img);
				GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.gameObject);
				GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.gameObject);
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.sprite = uiHolder.slot_Empty;
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.sprite = uiHolder.top_locked;
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeToOpen_Txt.text = PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].hoursNeedToUnlock.ToString() + "H";
				GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].openNow_Txt.gameObject);
				GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeCountDown_Txt.gameObject);
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].info_Txt.text = string.Empty;
			}
			else
			{
				if (Application.isEditor && Type != PublicEnums.ChestType.ReadyToStartCountdown)
				{
					Debug.LogWarning(MyCratePlace + " Changed from " + Type + " to ReadyToStartCountdown");
				}
				Type = PublicEnums.ChestType.ReadyToStartCountdown;
				GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].clock_Img);
				GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.gameObject);
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].slot_Img.sprite = uiHolder.slot_Empty;
				GeneralCalls.ActivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.gameObject);
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].top_Img.sprite = uiHolder.top_tapopen;
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeToOpen_Txt.text = PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].hoursNeedToUnlock.ToString() + "H";
				GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].openNow_Txt.gameObject);
				GeneralCalls.DeactivateItem(uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].timeCountDown_Txt.gameObject);
				uiHolder.ChestSlots[PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].placeId].info_Txt.text = "Arena" + PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).ArenaId;
			}
		}
	}

	void Call(CallValues values)
	{
		// Each ID is tested separately rather than with else-if. A RefreshChest message reaches
		// only the slot whose index is in Integers[0], so the message must carry at least one
		// integer.
		if (values.ID == "RefreshChest" && values.values.Integers[0] == CratePlace)
		{
			RefreshChest();
		}
		if (values.ID == "AcceptOpen" && SendToOpen)
		{
			AcceptOpen();
		}
		if (values.ID == "AcceptOpenGem" && SendToOpenGem)
		{
			AcceptOpenGem();
		}
		if (values.ID == "AcceptUnlock" && SendToUnlock)
		{
			AcceptUnlock();
		}
		// CancelUnlock clears every pending request, so a later confirm reaches only the slot
		// that raised the panel again.
		if (values.ID == "CancelUnlock")
		{
			SendToOpen = false;
			SendToUnlock = false;
			SendToOpenGem = false;
		}
	}

	public void Clicked()
	{
		// In the editor, holding LeftShift skips the state check and opens the crate directly.
		if (Application.isEditor && Input.GetKey(KeyCode.LeftShift))
		{
			SendToStartOpen();
			return;
		}

		if (Type == PublicEnums.ChestType.ReadyToOpen)
		{
			SendToStartOpen();
		}
		else if (Type == PublicEnums.ChestType.ReadyToStartCountdown)
		{
			SendToStartUnlock();
		}
		else if (Type == PublicEnums.ChestType.OnCountdown || Type == PublicEnums.ChestType.Locked)
		{
			SendToStartOpenGem();
		}
	}

	/// <summary>
	/// Nothing is shown here. The flag is raised and AcceptOpen runs immediately, which clears it
	/// again.
	/// </summary>
	void SendToStartOpen()
	{
		SendToOpen = true;
		AcceptOpen();
	}

	void SendToStartOpenGem()
	{
		// Returns without raising the flag or showing the panel when no crate is stored at this
		// place.
		int MyCratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == CratePlace);
		if (MyCratePlace == -1)
		{
			return;
		}
		SendToOpenGem = true;
		unlockChestUI.arena_Txt.text = "Arena " + PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).ArenaId;
		unlockChestUI.gold_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).CoinsReward.ToString();
		unlockChestUI.pack_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).CrateName;
		unlockChestUI.cards_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).TroopAmmountLimit.ToString();
		unlockChestUI.timeCountDown_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).hoursNeedToUnlock.ToString() + "h";
		unlockChestUI.gemsOpenNow_Txt.text = GemsToOpen.ToString();
		int ChestIndex = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(crate => crate.CrateName == CrateName);
		if (ChestIndex != -1)
		{
			unlockChestUI.chest_Img.sprite = PlayerInfos.Instance.MyStats.AllCrates[ChestIndex].PackImage;
		}
		SendGemsToOpen = GemsToOpen;
		// The force-unlock button is enabled only if the player holds at least the snapshot cost.
		// For example, with 30 gems and a cost of 45, it stays non-interactable.
		unlockChestUI.forceUnlock_Btn.interactable = (PlayerInfos.Instance.MyStats.Gems >= SendGemsToOpen);
		Ui_Manager.Instance.EnableInfoArrow(CratePlace);
		GeneralCalls.ActivateItem(unlockChestUI.forceUnlock_Btn.gameObject);
		// Gem mode shows only the force-unlock button; SendToStartUnlock shows the opposite pair.
		GeneralCalls.DeactivateItem(unlockChestUI.unlock_Btn.gameObject);
		GeneralCalls.ActivateItem(unlockChestUI.thisPanel);
	}

	void SendToStartUnlock()
	{
		int MyCratePlace = PlayerInfos.Instance.MyStats.MyCrates.FindIndex(crate => crate.placeId == CratePlace);
		if (MyCratePlace == -1)
		{
			return;
		}
		// The flag is raised before the panel opens, so the AcceptUnlock message that arrives
		// later through Call is handled by this slot.
		SendToUnlock = true;
		unlockChestUI.arena_Txt.text = "Arena " + PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).ArenaId;
		unlockChestUI.pack_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).CrateName;
		unlockChestUI.gold_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).CoinsReward.ToString();
		unlockChestUI.cards_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).TroopAmmountLimit.ToString();
		unlockChestUI.timeCountDown_Txt.text = PlayerInfos.Instance.MyStats.GetCrateInfos(PlayerInfos.Instance.MyStats.MyCrates[MyCratePlace].CrateId).hoursNeedToUnlock.ToString() + "h";

		int ChestIndex = PlayerInfos.Instance.MyStats.AllCrates.FindIndex(crate => crate.CrateName == CrateName);
		if (ChestIndex != -1)
		{
			unlockChestUI.chest_Img.sprite = PlayerInfos.Instance.MyStats.AllCrates[ChestIndex].PackImage;
		}
		Ui_Manager.Instance.EnableInfoArrow(CratePlace);
		GeneralCalls.DeactivateItem(unlockChestUI.forceUnlock_Btn.gameObject);
		GeneralCalls.ActivateItem(unlockChestUI.unlock_Btn.gameObject);
		GeneralCalls.ActivateItem(unlockChestUI.thisPanel);
	}

	void AcceptOpenGem()
	{
		// Gems are checked again on confirm, since they may have changed while the panel was open.
		// When the player is short, the method returns with the flag still set and the panel still
		// showing.
		if (PlayerInfos.Instance.MyStats.Gems < SendGemsToOpen)
		{
			return;
		}
		// The reward screen's chest image is taken from this slot's pack sprite before the request
		// goes out.
		Ui_Manager.Instance.rewardChest_Gui.chestImage.sprite = uiHolder.ChestSlots[CratePlace].pack_Img.sprite;
		SendToOpenGem = false;

		CallValues values =
		new CallValues()
		{
			ID = "OpenCrateGem",
			values = new MessageValues()
		};
		// The request carries the instance id in Strings[0] and the gem amount in Integers[0].
		values.values.Strings.Add(InstanceId);
		values.values.Integers.Add(SendGemsToOpen);
		MainCallManager.Instance.CallTheMethod(values);
		GeneralCalls.DeactivateItem(unlockChestUI.thisPanel);
	}

	void AcceptOpen()
	{
		// The flag is cleared first, so a repeated AcceptOpen message is not acted on by this
		// slot.
		Ui_Manager.Instance.rewardChest_Gui.chestImage.sprite = uiHolder.ChestSlots[CratePlace].pack_Img.sprite;
		SendToOpen = false;

		CallValues values =
		new CallValues()
		{
			ID = "OpenCrate",
			values = new MessageValues()
		};
		values.values.Strings.Add(InstanceId);
		MainCallManager.Instance.CallTheMethod(values);
		GeneralCalls.DeactivateItem(unlockChestUI.thisPanel);
	}

	void AcceptUnlock()
	{
		// The request carries only the instance id. This method leaves the slot visuals unchanged;
		// they update only on OnEnable or on a RefreshChest message for this slot.
		SendToUnlock = false;
		CallValues values =
		new CallValues()
		{
			ID = "SendToUnlockCrate",
			values = new MessageValues()
		};
		values.values.Strings.Add(InstanceId);
		MainCallManager.Instance.CallTheMethod(values);
		GeneralCalls.DeactivateItem(unlockChestUI.thisPanel);
	}


}
