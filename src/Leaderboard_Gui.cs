/*
 * Holds the leaderboard screen's references: close buttons, rank and arrow sprites, green and red
 * colors, one RankValues entry of widgets per row, and placeholder items that CloseDefault_Items
 * hides.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Leaderboard_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;
    
    
    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Panels")]
    public GameObject thisPanel;

    [Header("Buttons")]
    public Button background_Btn;
    public Button close_Btn;

    [Header("Values")]
    public Sprite arrow_Green;
    public Sprite arrow_Red;
    public Sprite rank_1;
    public Sprite rank_2;
    public Sprite rank_3;
    public Sprite rank_4plus;


    [Header("Colors")]
    public Color Green;
    public Color Red;

    [Header("Rank Values")] 
    public RankValues[] RanksValues;

    public RectTransform ranksContent;
    public RectTransform rank1, rank2;

    [Header("Default Items")] 
    public GameObject[] defaultItems;
    

    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }

    /// <summary>
    /// Deactivates every GameObject in defaultItems in order. An empty array does nothing, and an
    /// empty slot throws before the later items are reached.
    /// </summary>
    public void CloseDefault_Items()
    {
        foreach (GameObject item in defaultItems)
        {
            item.SetActive(false);
        }
    }
}

/// <summary>
/// Serializable so that each row's widgets appear nested in the inspector.
/// </summary>
[System.Serializable]
public class RankValues
{
    [Header("Images")] 
    public Image rank_Img;
    public Image rankArrow_Img;

    [Header("Texts")]
    public Text name_Txt;
    public Text trophies_Txt;
    public Text rank_Txt;
    public Text rankArrow_Txt;
}
