/*
 * Handles a player picking one deck card, recording that card's soldier prefab and item as the
 * spawn selection.
 */
using UnityEngine;
using UnityEngine.UI;
using My_General;
using My_Network;

public class CardSoldier : MonoBehaviour
{
    public string ItemId = string.Empty;
    public GameObject SoldierObj;
    public int CardLevel;

    public Image EnergyBackground;
    public Image EnergyCountdown;
    public GameObject EnergyHolder;
    public Text EnergyText;


    void Start()
    {
        if (GetComponent<Toggle>())
        {
            ColorBlock colors = GetComponent<Toggle>().colors;
            GetComponent<Toggle>().colors = colors;
        }
    }


    /// <summary>
    /// A false value does nothing, so the previous selection stays in SpawnManager.
    /// </summary>
    public void Selected(bool newValue)
    {
        if (newValue)
        {
            // Until the tutorial is completed, picking is allowed only on tutorial steps 3 and 5;
            // otherwise the toggle is switched back off.
            if (!PlayerInfos.Instance.CompletedTutorial
                && TutorialManager.Instance.curStep != 3
                && TutorialManager.Instance.curStep != 5)
            {
                GetComponent<Toggle>().isOn = false;
                return;
                
            }

            if (SoldierObj != null)
            {
                if (SpawnManager.Instance.SelectedSoldier != SoldierObj)
                {
                    // The selected-card visual moves only when a different soldier is picked,
                    // using the target graphic that CardManager assigned.
                    Ui_Manager.Instance.SetSelectedCard(transform, GetComponent<Toggle>().targetGraphic.transform);
                }
                SpawnManager.Instance.SelectedSoldier = SoldierObj;
                SpawnManager.Instance.SelectedCard = PlayerInfos.Instance.MyCards.RetCard(ItemId);
            }
        }
    }
}
