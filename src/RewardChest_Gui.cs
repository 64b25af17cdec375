/*
 * Holds the chest-reward screen's references, a holder transform and a prefab for reward entries,
 * and hidden state for the rewards: a coin amount as text and lists of objects, sprites and texts.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RewardChest_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;
    
    
    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Panels")]
    public GameObject thisPanel;
    
    [Header("Image")]
    public Image chestImage;
    
    [Header("Transform")]
    public Transform RewardsHolder;
    
    [Header("Transform")]
    public Transform RewardPrefab;


    /// <summary>
    /// HideInInspector keeps these public fields out of the inspector. The lists start empty and
    /// CoinsReward starts as the text "0".
    /// </summary>
    [HideInInspector] public string CoinsReward = "0";
    
    [HideInInspector] public List<GameObject> Rewards = new List<GameObject>();
    [HideInInspector] public List<Sprite> RewardSprites = new List<Sprite>();
    [HideInInspector] public List<string> RewardTexts = new List<string>();
  
    
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
}
