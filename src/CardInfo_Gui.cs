/*
 * Holds inspector-assigned references for the card info panel: its buttons, card images,
 * descriptive texts and stat texts. The class has no logic of its own beyond SetCanvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CardInfo_Gui
{
	[Header ("Canvas")]
	public Canvas thisCanvas;
	public GraphicRaycaster thisGraphicRaycaster;

	[Header ("Canvas Groups")]
	public CanvasGroup thisCanvasGroup;

	[Header ("Panels")]
	public GameObject thisPanel;

	[Header ("Buttons")]
	public Button upgrade_Btn;
	public Button background_Btn;
	public Button close_Btn;

	[Header ("Images")]
	public Image card_Img;
	public Image cardAmount_Img;

	[Header ("Texts")]
	public Text upgrade_Txt;
	public Text name_Txt;
	public Text rarity_Txt;
	public Text description_Txt;
	public Text level_Txt;
	public Text cardsAmount_Txt;

	[Header ("Texts Stats")]
	public Text damage_Txt;
	public Text damagePerSecond_Txt;
	public Text health_Txt;
	public Text hitSpeed_Txt;
	public Text speed_Txt;

	/// <summary>
	/// The canvas and its GraphicRaycaster are toggled as a pair, so the panel is never visible
	/// without input or receiving input while hidden.
	/// </summary>
	public void SetCanvas (bool state)
	{
		thisCanvas.enabled = state;
		thisGraphicRaycaster.enabled = state;
	}
}
