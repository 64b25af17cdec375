/*
 * Inventory card for one troop. Clicking it broadcasts a "SelectCardTroop" call with its TroopId
 * through MainCallManager, and every enabled card receives that call. Only the card whose TroopId
 * matches updates its level-up cost text and shows or hides its level-up button; every other card
 * hides its button.
 */
using My_General;
using UnityEngine;
using UnityEngine.UI;

public class CardInvScript : MonoBehaviour {
    public Text CardName;
    public Text LevelUpText;
    public Text AmmountText;

    public Text TroopLevelText;

    public Button LevelUpButton;

    public string TroopId;

    public int Level;
    public int Uses;
	
	void OnEnable(){
        MainCallManager.OnCallMethod += Call;
    }

    void OnDestroy(){
        MainCallManager.OnCallMethod -= Call;
    }

    void OnDisable(){
        MainCallManager.OnCallMethod -= Call;
    }
    
    void Call (CallValues values)
    {
        if (values.ID == "SelectCardTroop")
        {
            // Assumes the call carries at least one string, the selected troop id.
            if (values.values.Strings[0] == TroopId)
            {
                LevelUpText.text = PlayerInfos.Instance.CoinsNeededFoLevelUp(Level).ToString();

                // The button appears once Uses reaches the amount needed at the current Level;
                // separately, the cost turns red when coins fall short of it.
                if (Uses >= PlayerInfos.Instance.AmmountNeededFoLevelUp(Level))
                {
                    GeneralCalls.ActivateItem(LevelUpButton.gameObject);
                }

                else
                {
                     GeneralCalls.DeactivateItem(LevelUpButton.gameObject);
                }

                if (PlayerInfos.Instance.MyStats.Coins >= PlayerInfos.Instance.CoinsNeededFoLevelUp(Level))
                {
                    LevelUpText.color = Color.black;
                }
                
                else
                {
                     LevelUpText.color = Color.red;    
                }
                
            }

            else
            {
                GeneralCalls.DeactivateItem(LevelUpButton.gameObject);
            }
        }
    }
    

    public void ClickedToLevelUp()
    {
        PlayerInfos.Instance.LevelUpTroop(TroopId);
    }
    
    public void Clicked()
    {
        CallValues newValues = new CallValues
        {
            ID = "SelectCardTroop",
            values = new MessageValues()
        };

        newValues.values.Strings.Add(TroopId);
        MainCallManager.Instance.CallTheMethod(newValues);
    }
}
