/*
 * Holds the deck page's UI references, with helpers that read the template card's size and
 * position, resize the scroll content, and move the Info and Use buttons between parents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Deck_Gui
{
	[Header ("Buttons")]
	public Button orderBy_Btn;
	public Button info_Btn;
	public Button use_Btn;
	public Button deck0_Btn;
	public Button deck1_Btn;
	public Button deck2_Btn;

	[Header ("Texts")]
	public Text orderBy_Txt;
	public Text averageElixirCost_Txt;
	public Text upgradeCost_Txt;
	public Text cardsLocked_Txt;
	public Text cardsFound_Txt;

	[Header ("Sprites")]
	public Sprite deck_SR;
	public Sprite deck_glow_SR;
	public Sprite info_SR;
	public Sprite upgrade_SR;

	[Header ("Rect Transforms")]
	public RectTransform defaultCard_Rect;
	public RectTransform beingUsed_Rect;
	public RectTransform notBeingUsedCards_Rect;
	public RectTransform locked_Rect;
	public RectTransform ghostCard;
	public RectTransform[] DeckCardsRect;

	[Header ("Canvas Groups")]
	public CanvasGroup notBeingUsedCards_Group;
	public CanvasGroup locked_Group;

	[Header ("Scroll")]
	public ScrollRect deck_Scroll;

	public Vector2 ReturnDefaultCardSize ()
	{
		// rect.size is the card's local size, independent of anchors and scale.
		return defaultCard_Rect.rect.size;
	}

	public Vector2 ReturnDeckContentSize ()
	{
		return deck_Scroll.content.rect.size;
	}

	public Vector3 ReturnDefaultCardPosition ()
	{
		return defaultCard_Rect.localPosition;
	}

	public void SetDeckContentSize (float width, float height)
	{
		// SetSizeWithCurrentAnchors keeps the anchors and adjusts sizeDelta so width and height
		// become exactly these values.
		deck_Scroll.content.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, width);
		deck_Scroll.content.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, height);
	}

	// The template card is only cloned, never shown itself.
	public void CloseDefaultGOs ()
	{
		defaultCard_Rect.gameObject.SetActive (false);
	}

	// RefreshCards detaches both buttons before the cards are destroyed; they go back under the deck content, hidden.
	public void Init_Info_Use_Buttons ()
	{
		Set_Info_Use_Buttons_Parent (deck_Scroll.content);
		info_Btn.gameObject.SetActive (false);
		use_Btn.gameObject.SetActive (false);
	}

	/// <summary>
	/// worldPositionStays false keeps the buttons' local layout under the new parent; Use is moved
	/// last, so it ends after Info at the end of the sibling order and draws above the cards.
	/// </summary>
	public void Set_Info_Use_Buttons_Parent (RectTransform parent)
	{
		info_Btn.transform.SetParent (parent, false);
		use_Btn.transform.SetParent (parent, false);
		info_Btn.transform.SetAsLastSibling ();
		use_Btn.transform.SetAsLastSibling ();
	}
}
