/*
 * Holds the inspector-assigned widgets of the in-match HUD. Each side has a mirrored set of a
 * shield progress bar, three shield images and a nickname text, and there is one shared time text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class InGame_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;

    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Panels")]
    public GameObject thisPanel;
    
    [Header("Images Shields")]
    public Image barShieldProgress;
    public Image blueShieldLeft, blueShieldCenter, blueShieldRight;
    
    [Header("Images EnemyShields")]
    public Image barShieldProgressEnemy;
    public Image redShieldLeft, redShieldCenter, redShieldRight;
    
    [Header("Texts")]
    public Text timeLeft_Txt;
    public Text nickname_Text;
    public Text enemy_nickname_Text;


    /// <summary>
    /// Disabling only the Canvas and GraphicRaycaster hides the HUD and blocks its input without
    /// deactivating any object.
    /// </summary>
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
    
}
