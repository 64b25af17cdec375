/*
 * Handles a button click by playing optional menu sounds and setting the button's interactability.
 * Then, if a MainCallManager exists, it appends the text of each non-null input field and then
 * each non-null text label to DefaultValues, dispatches DefaultValues, and removes those strings
 * again so they do not pile up across clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using My_General;

public class ButtonSender : MonoBehaviour {
    public List<InputField> FieldsToSend = new List<InputField>();
	public List<Text> TextsToSend = new List<Text>();

	public CallValues DefaultValues = new CallValues();

	public bool OnClickNotInterectable;

	public bool MenuClick;
	public bool BackClick;

	public void OnClicked()
	{
		if (MenuClick)
		{
			Audio_Manager.Instance.MenuClick();
		}

		if (BackClick)
		{
			Audio_Manager.Instance.MenuBack();
		}
		
		// True OnClickNotInterectable disables the button after this click; false turns it back
		// on.
		GetComponent<Button>().interactable = !OnClickNotInterectable;

		if (MainCallManager.Instance) {
			for (int i = 0; i < FieldsToSend.Count; i++)
			{
				if (FieldsToSend[i] != null)
				{
					DefaultValues.values.Strings.Add(FieldsToSend[i].text);
				}
			}
			
			for (int i = 0; i < TextsToSend.Count; i++)
			{
				if (TextsToSend[i] != null)
				{
					DefaultValues.values.Strings.Add(TextsToSend[i].text);
				}
			}

			MainCallManager.Instance.CallTheMethod (DefaultValues);
			
			for (int i = 0; i < FieldsToSend.Count; i++)
			{
				if (FieldsToSend[i] != null)
				{
					DefaultValues.values.Strings.Remove(FieldsToSend[i].text);
				}
			}
			
			for (int i = 0; i < TextsToSend.Count; i++)
			{
				if (TextsToSend[i] != null)
				{
					DefaultValues.values.Strings.Remove(TextsToSend[i].text);
				}
			}
		}
	}
}
