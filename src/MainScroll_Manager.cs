/*
 * Drives the horizontal main scroll between the pages in UIRects, which SetSelectMenu treats as
 * deck, battle and shop by index. Starting a drag kills any running snap tween so the finger takes
 * over. When the drag ends, the code picks the page nearest pivotToSnap, lets a quick flick push
 * one page further, tweens the content there with DOTween and updates the select menu. A release
 * without a drag resets the deck's card selection, and so does snapping to any page other than
 * index 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class MainScroll_Manager : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
	[Header ("Values")]
	public RectTransform[] UIRects;
	public RectTransform pivotToSnap;

	private Ui_Manager ui_Manager;
	private Deck_Manager deck_Manager;
	private ScrollRect mainScroll;

	private int targetRectIndex;
	private int startRectIndex;
	/// <summary>
	/// Set at drag start and cleared on every pointer release; this lets OnPointerUp tell a plain
	/// tap from the end of a drag.
	/// </summary>
	private bool dragged;
	/// <summary>
	/// The threshold on the last frame's pointer delta.x above which a release counts as a flick.
	/// </summary>
	private float offsetDeltaX = 3f;
	private void Awake ()
	{
		// Reference
		ui_Manager = GameObject.FindWithTag ("Ui_Manager").GetComponent<Ui_Manager> ();
		deck_Manager = GameObject.FindWithTag ("Deck_Manager").GetComponent<Deck_Manager> ();
		mainScroll = GameObject.FindWithTag ("MainScroll").GetComponent<ScrollRect> ();

		dragged = false;
	}

	private void Start ()
	{
		// This only sets the menu highlight for index 1; the scroll content itself is not moved
		// here.
		SetSelectMenu (1);
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		targetRectIndex = FindNearestUIRect ();
		startRectIndex = targetRectIndex;

		// Stop the drag behavior of the content
		dragged = true;
		StopSnapChildContent ();
	}

	public void OnDrag (PointerEventData eventData)
	{
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		targetRectIndex = FindNearestUIRect ();
		FastDragRelease (eventData);
		SnapChildContent (-1);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		// If the drag didn't activate, an user wants to deselect a selected card in DeckMenu
		if (!dragged) {
			// Check if the user is in state ready for using the card and reset it
			deck_Manager.ResetUseCard ();
		}
		dragged = false;
	}

	/// <summary>
	/// Searches every rect for the smallest horizontal world-space distance to pivotToSnap. On a
	/// tie the lower index wins, and an empty array yields 0.
	/// </summary>
	private int FindNearestUIRect ()
	{
		int targetUIRectIndex = 0;
		float savedOffset = 100000000f;

		for (int i = 0, length = UIRects.Length; i < length; i++) {
			float tempOffset = Mathf.Abs (pivotToSnap.position.x - UIRects [i].position.x);
			if (tempOffset < savedOffset) {
				savedOffset = tempOffset;
				targetUIRectIndex = i;
			}
		}

		return targetUIRectIndex;
	}

	/// <summary>
	/// Acts only when the drag ended nearest the page it started on. From index 1, delta.x 5 gives
	/// 0 and delta.x -5 gives 2. From index 2, delta.x -5 gives 3, which is clamped back to 2.
	/// </summary>
	private void FastDragRelease (PointerEventData eventData)
	{
		// Decision for the mainScroll snap movement
		if (targetRectIndex == startRectIndex) {
			Vector2 Drag = eventData.delta;
			if (Drag.x > offsetDeltaX) {
				targetRectIndex--;
			} else if (Drag.x < -offsetDeltaX) {
				targetRectIndex++;
			}

			if (targetRectIndex < 0) {
				targetRectIndex = 0;
			}
			if (targetRectIndex == UIRects.Length) {
				targetRectIndex--;
			}
		}
	}

	/// <summary>
	/// A tempIndex of -1 keeps the target chosen by the drag logic, and any other value jumps
	/// straight to that page.
	/// </summary>
	public void SnapChildContent (int tempIndex)
	{
		if (tempIndex != -1) {
			targetRectIndex = tempIndex;
		}
		// Gets the position needed for centering the transform child
		Vector2 target_Pos = mainScroll.GetSnapToPositionToBringChildIntoView (UIRects [targetRectIndex]);

		float timeValue = 0.75f;

		// Position animation
		mainScroll.content.DOKill ();
		// Any running tween on the content is killed first, so that two snaps never compete over
		// the same position.
		mainScroll.content.DOLocalMoveX (target_Pos.x, timeValue).SetEase (Ease.OutExpo);

		if (targetRectIndex != 0) {
			deck_Manager.ResetUseCard ();
		}

		SetSelectMenu (targetRectIndex);
	}

	private void StopSnapChildContent ()
	{
		// Position animation
		mainScroll.content.DOKill ();
	}

	/// <summary>
	/// Every entry is first set to the passive values, then the entry for rectIndex is raised. The
	/// menu page gets 80 and the select button gets 80 - 30 = 50, against 50 and 20 when passive.
	/// Any index outside 0 to 2 leaves everything passive.
	/// </summary>
	private void SetSelectMenu (int rectIndex)
	{
		ResetSelectMenu ();

		float activeScaleValue = 80;

		if (rectIndex == 0) {
			ui_Manager.SetSelectMenuPosition (ui_Manager.selectMenu_Gui.deckMenu_Rect, activeScaleValue - 30f);
			ui_Manager.SetDeckMenuPosition (activeScaleValue);
		} else if (rectIndex == 1) {
			ui_Manager.SetSelectMenuPosition (ui_Manager.selectMenu_Gui.battleMenu_Rect, activeScaleValue - 30f);
			ui_Manager.SetBattleMenuPosition (activeScaleValue);
		} else if (rectIndex == 2) {
			ui_Manager.SetSelectMenuPosition (ui_Manager.selectMenu_Gui.shopMenu_Rect, activeScaleValue - 30f);
			ui_Manager.SetShopMenuPosition (activeScaleValue);
		}
	}

	private void ResetSelectMenu ()
	{
		float passiveScaleValue = 50;

		ui_Manager.SetSelectMenuPosition (ui_Manager.selectMenu_Gui.battleMenu_Rect, passiveScaleValue - 30f);
		ui_Manager.SetDeckMenuPosition (passiveScaleValue);
		ui_Manager.SetBattleMenuPosition (passiveScaleValue);
		ui_Manager.SetShopMenuPosition (passiveScaleValue);
	}

	//Other functions
	public ScrollRect GetScroll ()
	{
		return mainScroll;
	}
}
