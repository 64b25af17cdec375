/*
 * Serializable groups of battle page UI references set in the Inspector; both classes hold fields
 * only, with no behaviour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Battle_Gui
{
	[Header ("Buttons")]
	public Button leaderboard_Btn;
	public Button settings_Btn;
	public Button arenas_Btn;

	[Header ("Texts")]
	public Text trophies_Txt;
	public Text nickname_Txt;

	[Header ("Transforms")]
	public Transform battleUI_Tr;
	public Transform searchingUI_Tr;

	/// <summary>
	/// Both lists start empty rather than null, so code iterating them sees zero entries when
	/// nothing is assigned.
	/// </summary>
	[Header ("Islands")]
	public List<GameObject> Islands = new List<GameObject> ();

	/// <summary>
	/// Each entry is an inline ChestSlot_Gui, so its images and texts are set per slot in the
	/// Inspector.
	/// </summary>
	[Header ("Chest Slots")]
	public List<ChestSlot_Gui> ChestSlots = new List<ChestSlot_Gui> ();

	[Header ("Sprites")]
	public Sprite slot_Empty;
	public Sprite slot_Countdown;
	public Sprite slot_Open;
	public Sprite top_countdown;
	public Sprite top_locked;
	public Sprite top_tapopen;
}

// One chest slot of the battle page; slot_Img's GameObject carries the slot's CrateScript.
[Serializable]
public class ChestSlot_Gui
{
	[Header ("Images")]
	public Image slot_Img;
	public Image top_Img;
	public Image pack_Img;
	public GameObject clock_Img;

	[Header ("Texts")]
	public Text priceOpenNow_Txt;
	public Text timeCountDown_Txt;
	public Text timeToOpen_Txt;
	public Text info_Txt;
	public Text openNow_Txt;
}
