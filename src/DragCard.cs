/*
 * Handles drags on one card. In the InUseSelectedCard deck state, a drag picks the card up: it is
 * moved to the front, registered with Deck_Manager as the dragged card, and made to follow the
 * pointer while Deck_Manager updates its drag state each frame. In any other state, the drag is
 * handed to the deck scroll so the list scrolls instead. InitCardValue must supply card_Value
 * before any drag or release, because both use it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragCard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
	private Ui_Manager ui_Manager;
	private Deck_Manager deck_Manager;

	private Card_Values card_Value;

	private GameObject deckScroll;
	private GameObject card_GO;
	private Transform card_TR;
	private PointerEventData data;

	private void Awake ()
	{
		ui_Manager = GameObject.FindWithTag ("Ui_Manager").GetComponent<Ui_Manager> ();
		deck_Manager = GameObject.FindWithTag ("Deck_Manager").GetComponent<Deck_Manager> ();

		card_GO = gameObject;
		card_TR = transform;
	}

	private void Start ()
	{
		// The deck scroll is element 0 of the main scroll's UIRects, which is the page
		// MainScroll_Manager treats as the deck menu.
		deckScroll = ui_Manager.mainScroll_Manager.UIRects [0].gameObject;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{        
		// Set Data
		data = eventData;

		if (deck_Manager.deckState == DeckState.InUseSelectedCard) {
			card_Value.GetCardRect ().SetAsLastSibling ();
			deck_Manager.draggingCard = card_Value;
			deck_Manager.WhichCardIsBeingDragged ();
		} else {
			SetTargetDeckScroll ();
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		card_TR.position = eventData.position;

		if (deck_Manager.deckState == DeckState.DraggingSelectedCard) {
			deck_Manager.DraggingSelectedCard ();
		} else if (deck_Manager.deckState == DeckState.DraggingBeingUsedCard) {
			deck_Manager.DraggingBeingUsedCard ();
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		
	}

	public void OnPointerDown (PointerEventData eventData)
	{ 
	}

	public void OnPointerUp (PointerEventData eventData)
	{ 
		card_Value.CardLogicOnPointerUp ();
	}

	public void InitCardValue (Card_Values tempValue)
	{
		card_Value = tempValue;
	}

	private void SetTargetDeckScroll ()
	{
		ExecuteEvents.Execute (card_GO, data, ExecuteEvents.endDragHandler);
		data.pointerDrag = deckScroll;
		ExecuteEvents.Execute (deckScroll, data, ExecuteEvents.beginDragHandler);
	}
}
