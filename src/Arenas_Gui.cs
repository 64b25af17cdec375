/*
 * Holds inspector-assigned references for the arenas panel, including four trophy texts; SetCanvas
 * switches the canvas and its raycaster together so that visibility and pointer input stay in
 * step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Arenas_Gui
{
	[Header ("Canvas")]
	public Canvas thisCanvas;
	public GraphicRaycaster thisGraphicRaycaster;

	[Header ("Canvas Groups")]
	public CanvasGroup thisCanvasGroup;

	[Header ("Panels")]
	public GameObject thisPanel;

	[Header ("Buttons")]
	public Button close_Btn;

	[Header ("Texts")]
	public Text arena1Trophies_Txt;
	public Text arena2Trophies_Txt;
	public Text arena3Trophies_Txt;
	public Text arena4Trophies_Txt;

	public void SetCanvas (bool state)
	{
		thisCanvas.enabled = state;
		thisGraphicRaycaster.enabled = state;
	}
}
