using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Settings_Gui
{
	[Header ("Panels")]
	public GameObject thisPanel;

	// Each toggle carries its own Image, whose sprite shows the on/off state.
	[Header ("Toggles")]
	public Toggle music_Toggle;
	public Toggle sound_Toggle;

	[Header ("Buttons")]
	public Button privacy_Btn;
	public Button terms_Btn;
	public Button rate_Btn;
	public Button restorePurchases_Btn;
	public Button background_Btn;
	public Button back_Btn;

	[Header ("Sprites")]
	public Sprite musicIsOn;
	public Sprite musicIsOff;
	public Sprite soundIsOn;
	public Sprite soundIsOff;
}
