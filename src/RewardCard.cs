/*
 * Holds an Image and a Text for displaying a reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCard : MonoBehaviour {

	public Image RewardIcon;
	public Text RewardText;
	
}
