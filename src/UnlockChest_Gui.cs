/*
 * Holds the chest-unlock screen's references: unlock, force-unlock and back buttons, the chest
 * image, info arrow images, and texts for the arena, pack, gold, cards, gem cost and a countdown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UnlockChest_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;
    
    [Header("Panels")]
    public GameObject thisPanel;
    
    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;
        
    [Header("Buttons")]
    public Button unlock_Btn;
    public Button forceUnlock_Btn;
    public Button back_Btn;
        
    [Header("Images")]
    public Image chest_Img;
    public Image[] InfoArrows;

    [Header("Texts")] 
    public Text arena_Txt;
    public Text pack_Txt;
    public Text gold_Txt;
    public Text cards_Txt;
    public Text gemsOpenNow_Txt;
    public Text timeCountDown_Txt;

    
    
    /// <summary>
    /// Only the two components change, and thisPanel and thisCanvasGroup keep whatever state they
    /// had.
    /// </summary>
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
}
