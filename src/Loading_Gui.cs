using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Loading_Gui
{
	// With alpha 0 the panel is an invisible input blocker (Deck_Manager).
	[Header ("Canvas Groups")]
	public CanvasGroup thisCanvasGroup;

	[Header ("Panels")]
	public GameObject thisPanel;

	[Header ("Values")]
	public float Loading_Delay = 1f;

	public void SetPanel (bool state)
	{
		thisPanel.SetActive (state);
	}
}
