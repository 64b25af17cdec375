using UnityEngine;

// Saved account fields (username, password, email), kept plainly in PlayerPrefs.
public static class SPrefs
{
	public static bool HasKey (string key)
	{
		return PlayerPrefs.HasKey (key);
	}

	public static string GetString (string key)
	{
		return PlayerPrefs.GetString (key, string.Empty);
	}

	public static void SetString (string key, string value)
	{
		PlayerPrefs.SetString (key, value);
	}
}
