/*
 * Sits on the vertical deck scroll and decides, early in each drag, whether the gesture belongs to
 * it or to the horizontal main scroll. Mostly horizontal movement ends this object's drag and
 * restarts the same pointer's drag on the main scroll. In the InUseSelectedCard deck state, the
 * deck is held at its top and any horizontal frame hands over. A release that still targets this
 * object resets the card selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DeckScroll_Manager : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{

	[Header ("References")]
	private Ui_Manager ui_Manager;
	private Deck_Manager deck_Manager;

	private GameObject deckScroll;
	private GameObject mainScroll;
	private PointerEventData data;

	private bool checkChangeScroll;

	private void Awake ()
	{
		// Reference
		ui_Manager = GameObject.FindWithTag ("Ui_Manager").GetComponent<Ui_Manager> ();
		deck_Manager = GameObject.FindWithTag ("Deck_Manager").GetComponent<Deck_Manager> ();

		mainScroll = GameObject.FindWithTag ("MainScroll");
		deckScroll = gameObject;
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		// Set Data
		data = eventData;

		checkChangeScroll = true;
	}

	public void OnDrag (PointerEventData eventData)
	{
		data = eventData;

		Vector2 Delta = data.delta;
		float DeltaXAbs = Mathf.Abs (Delta.x);
		float DeltaYAbs = Mathf.Abs (Delta.y);

		// The check stays open only until the first frame whose x and y deltas differ. A frame
		// with equal deltas, such as 0 and 0, keeps it open for the next frame.
		if (checkChangeScroll && deck_Manager.deckState != DeckState.InUseSelectedCard) {
			if (DeltaXAbs > DeltaYAbs) {
				checkChangeScroll = false;
				SetTargetMainScroll ();
			} else if (DeltaYAbs > DeltaXAbs) {
				checkChangeScroll = false;
			}
		} else if (deck_Manager.deckState == DeckState.InUseSelectedCard) {
				
			ui_Manager.deck_Gui.deck_Scroll.verticalNormalizedPosition = 1f;

			if (DeltaXAbs > DeltaYAbs) {
				SetTargetMainScroll ();
			}
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// Set Data
		data = eventData;
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (data.pointerDrag == deckScroll) {
			deck_Manager.ResetUseCard ();
		}
	}

	/// <summary>
	/// The steps must run in this order. Ending the deck's drag before rewriting pointerDrag lets
	/// the EventSystem route the rest of the drag, including OnEndDrag, to the main scroll.
	/// </summary>
	private void SetTargetMainScroll ()
	{
		ExecuteEvents.Execute (deckScroll, data, ExecuteEvents.endDragHandler);
		data.pointerDrag = mainScroll;
		ExecuteEvents.Execute (mainScroll, data, ExecuteEvents.beginDragHandler);
	}

}
