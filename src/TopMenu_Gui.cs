/*
 * Holds the top bar's references: gold and gems buttons, an experience bar image, and level,
 * experience, coin and gem texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TopMenu_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;

    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Buttons")]
    public Button gold_Btn;
    public Button gems_Btn;

    [Header("Buttons")] public Image expBarTop_img;
    
    [Header("Texts")]
    public Text level_Txt;
    public Text exp_Txt;

    public Text coins_Txt;
    public Text gems_Txt;

    /// <summary>
    /// Toggles drawing and raycast input together, so a hidden bar takes no clicks.
    /// </summary>
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
}
