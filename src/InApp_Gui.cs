/*
 * Serializable set of purchase buttons under Inspector headers for hero, gold and gem packs; it
 * holds references only.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class InApp_Gui
{
	[Header ("Hero Packs")]
	public Button heroPack_200;
	public Button heroPack_700;
	public Button heroPack_1500;

	[Header ("Gold Packs")]
	public Button goldPack_1000;
	public Button goldPack_10000;
	public Button goldPack_100000;

	// Each gem pack button has a child "Gem_InApp_Price_Txt" (InAppProduct_Info.Init).
	[Header ("Gem Packs")]
	public Button gemPack_100;
	public Button gemPack_600;
	public Button gemPack_1500;
	public Button gemPack_3200;
	public Button gemPack_8400;
	public Button gemPack_18000;
}
