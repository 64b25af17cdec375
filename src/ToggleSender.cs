using My_General;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ToggleSender : MonoBehaviour
{
	/// <summary>
	/// When set, the toggle turns non-interactable after its first change.
	/// </summary>
	public bool OnClickNotInterectable;
	public List<InputField> FieldsToSend = new List<InputField> ();
	public List<Text> TextsToSend = new List<Text> ();
	public CallValues DefaultValues = new CallValues ();

    /// <summary>
    /// Adds the field and text contents and the new toggle value to DefaultValues for one call,
    /// then removes them so later calls start from the defaults.
    /// </summary>
    public void OnToggled(bool newValue)
	{
		//IF WE DON'T WANT TO INTERECT WITH THE TOGGLE UNLESS TO DO CUSTOM CALLS
		GetComponent<Toggle> ().interactable = !OnClickNotInterectable;

		//ONLY FIRE IF WE HAVE A CALL MANAGER
		if (MainCallManager.Instance) 
		{
			for (int i = 0; i < FieldsToSend.Count; i++) {
				if (FieldsToSend [i] != null) 
				{
					DefaultValues.values.Strings.Add (FieldsToSend[i].text);
				}
			}

			for (int i = 0; i < TextsToSend.Count; i++) {
				if (TextsToSend [i] != null) 
				{
					DefaultValues.values.Strings.Add (TextsToSend[i].text);
				}
			}

			//NOW ADD THE BOOLEAN VALUE
			DefaultValues.values.Booleans.Add(newValue);

			//AND CALL THE METHOD
			MainCallManager.Instance.CallTheMethod (DefaultValues);

			//REMOVE THE LAST ADDED ITEM
			DefaultValues.values.Booleans.RemoveAt(DefaultValues.values.Booleans.Count - 1);

			for (int i = 0; i < FieldsToSend.Count; i++) {
				if (FieldsToSend [i] != null) 
				{
					// The added strings are the last ones, so they are removed from the end, whatever
					// their text is now.
					DefaultValues.values.Strings.RemoveAt (DefaultValues.values.Strings.Count - 1);
				}
			}

			for (int i = 0; i < TextsToSend.Count; i++) {
				if (TextsToSend [i] != null) 
				{
					DefaultValues.values.Strings.RemoveAt (DefaultValues.values.Strings.Count - 1);
				}
			}
		}
	}
}
