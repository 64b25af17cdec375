/*
 * Holds the inspector-assigned widgets of the in-match card deck: the energy bar and text, the
 * time text, the card image list and a locked-card sprite.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class InGameDeck_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;

    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Panels")]
    public GameObject thisPanel;
    public GameObject selectedCardGO;

    [Header("Images Shields")]
    public Image barEnergy;
    
    [Header("Texts")]
    public Text timeLeft_Txt;
    public Text energy_Txt;

    [Header("Sprites")]
    public Sprite locked_Card;

    [Header("Card Images")]
    public List<Image> CardsImages = new List<Image>();
    


    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
    
}
