/*
 * Groups the inspector-assigned references of the match-result screen: winner, wing and shield
 * images for each side, name and trophy texts, a continue button and the win and loss background
 * sprites. SetCanvas shows or hides the screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GameOver_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;

    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Panels")]
    public GameObject thisPanel;
        
    [Header("Buttons")]
    public Button continue_Btn;
    
    [Header("Images")]
    public Image redWings;
    public Image blueWings;
    public Image redWinner;
    public Image blueWinner;
    public Image Background;
    
    [Header("Images Shields")]
    public Image redShieldLeft, redShieldCenter, redShieldRight;
    public Image blueShieldLeft, blueShieldCenter, blueShieldRight;
    
    [Header("Texts")]
    public Text enemyName_Txt;
    public Text playerName_Txt;
    public Text trophies_Txt;

    [Header("Sprites")]
    public Sprite win_Background;
    public Sprite lost_Background;
    
    
    /// <summary>
    /// Switches rendering and click handling together while leaving the GameObject active.
    /// </summary>
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
}
