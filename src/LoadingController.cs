/*
 * Drives the loading screen from MainCallManager messages and direct calls, exposing itself
 * through one static Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using My_General;

// The loading screen: "SetLoadingSlider" (Integers[0] = percent) shows Loading below 100 and hides it at 100;
// "ActivateSecLoading"/"DeactivateSecLoading" switch the SecondaryLoading overlay. Must not sit on Loading itself.
public class LoadingController : MonoBehaviour
{
	public static LoadingController Instance;

	public GameObject Loading;
	public GameObject SecondaryLoading;
	public Image LoadingBar;
	public Text LoadingText;
	public Button ReconnectButton;

	void Awake ()
	{
		Instance = this;
	}

	void OnEnable ()
	{
		// Subscribed only while enabled; OnDestroy removes it again, which is harmless since
		// removing an absent handler does nothing.
		MainCallManager.OnCallMethod += Call;
	}

	void OnDisable ()
	{
		MainCallManager.OnCallMethod -= Call;
	}

	void OnDestroy ()
	{
		MainCallManager.OnCallMethod -= Call;
	}

	void Call (CallValues values)
	{
		if (values.ID == "SetLoadingSlider") {
			// An empty Integers list reads as 0, which shows the Loading panel.
			SetLoadingSlider (values.values.Integers.Count > 0 ? values.values.Integers [0] : 0);
		} else if (values.ID == "ActivateSecLoading") {
			GeneralCalls.ActivateItem (SecondaryLoading);
		} else if (values.ID == "DeactivateSecLoading") {
			GeneralCalls.DeactivateItem (SecondaryLoading);
		}
	}

	public void SetLoadingSlider (int percent)
	{
		// Out-of-range input is clamped: 150 fills the bar and hides Loading, -5 shows 0%.
		percent = Mathf.Clamp (percent, 0, 100);
		// Bar and text are optional; Unity's truth test skips them when unassigned or destroyed.
		if (LoadingBar)
			LoadingBar.fillAmount = percent / 100f;
		if (LoadingText)
			LoadingText.text = "LOADING " + percent + "%";
		if (percent < 100)
			GeneralCalls.ActivateItem (Loading);
		else
			GeneralCalls.DeactivateItem (Loading);
	}
}
