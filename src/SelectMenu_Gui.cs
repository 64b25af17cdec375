/*
 * Holds the menu-selection bar's references: its own RectTransform, one RectTransform and one
 * button for each of the deck, battle and shop menus, and SetCanvas to show or hide it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SelectMenu_Gui
{
    [Header("Canvas")]
    public Canvas thisCanvas;
    public GraphicRaycaster thisGraphicRaycaster;

    [Header("Canvas Groups")]
    public CanvasGroup thisCanvasGroup;

    [Header("Rect Transforms")]
    public RectTransform selectMenu_Rect;

    public RectTransform deckMenu_Rect;
    public RectTransform battleMenu_Rect;
    public RectTransform shopMenu_Rect;

    public Button deckMenu_Btn;
    public Button battleMenu_Btn;
    public Button shopMenu_Btn;

    /// <summary>
    /// Leaves the CanvasGroup untouched.
    /// </summary>
    public void SetCanvas(bool state)
    {
        thisCanvas.enabled = state;
        thisGraphicRaycaster.enabled = state;
    }
}
