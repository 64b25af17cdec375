/*
 * Stores the music, sound and rate-popup switches as PlayerPrefs ints, 1 for true and 0 for false.
 * On load, any stored value other than 1 reads as false, and a missing key reads as on.
 */
using UnityEngine;

// Menu settings kept in PlayerPrefs as 1/0; music and sound default to on.
public static class PlayerPrefs_Settings
{
	const string MusicKey = "Settings_Music";
	const string SoundKey = "Settings_Sound";
	const string RatePopUpKey = "Settings_CanShowRatePopUp";

	public static void SaveMusicSetUp (bool state)
	{
		PlayerPrefs.SetInt (MusicKey, state ? 1 : 0);
	}

	public static void SaveSoundSetUp (bool state)
	{
		PlayerPrefs.SetInt (SoundKey, state ? 1 : 0);
	}

	public static void SaveCanShowRatePopUp (bool state)
	{
		PlayerPrefs.SetInt (RatePopUpKey, state ? 1 : 0);
	}

	public static bool LoadMusicSetUp ()
	{
		return PlayerPrefs.GetInt (MusicKey, 1) == 1;
	}

	public static bool LoadSoundSetUp ()
	{
		return PlayerPrefs.GetInt (SoundKey, 1) == 1;
	}
}
