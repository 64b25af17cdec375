/*
 * Builds up energy while a networked room is active, lets other code spend it on spawn costs, and
 * draws it on the energy bar, its number and each deck card's cost overlay. Room join, room leave
 * and a "Ready" call each reset energy to zero. Update does both the regeneration and all of the
 * drawing every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using My_Network;
using My_General;
using Doozy.Engine;

public class EnergyManager : MonoBehaviour
{
    public float EnergySpeed;
    public Slider EnergyUI;
    public int MaxValue;
    public float CurValue;
    /// <summary>
    /// Set to whichever instance ran Awake last; GridPartScript reads energy through it.
    /// </summary>
    public static EnergyManager energyManager;
    public InGameDeck_Gui gameDeckUi;

    void Awake()
    {
        // Overrides any Inspector value, so the cap is 10 and the bar's fill is CurValue / 10.
        MaxValue = 10;
        energyManager = this;
        // Requires Ui_Manager.Instance to be assigned before this Awake runs.
        gameDeckUi = Ui_Manager.Instance.inGameDeck_Gui;
    }

    private void OnEnable()
    {
        if(gameDeckUi != null)
            gameDeckUi.barEnergy.fillAmount = 0;
       
        NetworkManager.OnRoomLeft += ResetEnergy;
        NetworkManager.OnRoomJoined += ResetEnergy;
        MainCallManager.OnCallMethod += Call;
    }

    private void OnDisable()
    {
        NetworkManager.OnRoomLeft -= ResetEnergy;
        NetworkManager.OnRoomJoined -= ResetEnergy;
        MainCallManager.OnCallMethod -= Call;
    }

    private void OnDestroy()
    {
        NetworkManager.OnRoomLeft -= ResetEnergy;
        NetworkManager.OnRoomJoined -= ResetEnergy;
        MainCallManager.OnCallMethod -= Call;
    }

    void Call(CallValues values)
    {
        // Only the "Ready" call is handled; every other ID is ignored.
        if(values.ID == "Ready")
        {
            CurValue = 0;
            if (gameDeckUi != null)
                gameDeckUi.barEnergy.fillAmount = 0;
        }
    }

    void ResetEnergy()
    {
        CurValue = 0;
        if (gameDeckUi != null)
            gameDeckUi.barEnergy.fillAmount = 0;
    }

    void Update()
    {
        // Outside a room, energy neither regenerates nor redraws.
        if (!PhotonNetwork.inRoom)
            return;

        if (Application.isEditor)
        {
            if(Input.GetKey(KeyCode.F10))
            {
                CurValue = MaxValue;
            }
        }

        if(Timer.CanSpawn || !PlayerInfos.Instance.CompletedTutorial)
        {
            // Gain per frame is the EnergySpeed stat (default 1) times unscaled frame time, so
            // changing Time.timeScale does not affect it; at a rate of 1, an empty bar reaches 10
            // in ten seconds.
            CurValue += CurValue <= MaxValue ? PlayerInfos.Instance.MyGeneralStats.RetValueNum("EnergySpeed", 1f) * Time.unscaledDeltaTime : 0;
            // The clamp trims the last step's overshoot, e.g. 9.99 + 0.02 becomes 10.
            CurValue = Mathf.Clamp(CurValue, 0, MaxValue);
        }

        if (PlayerInfos.Instance.MyDeck.AllDecks.Count > PlayerInfos.Instance.MyDeck.SelectedDeck)
        {
            for (int a = 0; a < PlayerInfos.Instance.MyDeck.AllDecks[PlayerInfos.Instance.MyDeck.SelectedDeck].AllCards.Count; a++)
            {
                // Card slot a is drawn only if the deck UI has at least a + 1 card images.
                if (gameDeckUi.CardsImages.Count > a)
                {
                    if (CardManager.Instance.Cards[a].SoldierObj != null)
                    {

                        // While energy is below the card's cost, the overlay fills as CurValue /
                        // cost, e.g. 3 of 4 shows 0.75; once the card is affordable the overlay is
                        // hidden.
                        if (CurValue < CardManager.Instance.Cards[a].SoldierObj.GetComponent<AiSpawnController>().EnergyCost)
                        {
                            // The enabled flags are read first so they are written only when they
                            // change.
                            if (!CardManager.Instance.Cards[a].EnergyBackground.enabled)
                                CardManager.Instance.Cards[a].EnergyBackground.enabled = true;

                            if (!CardManager.Instance.Cards[a].EnergyCountdown.enabled)
                                CardManager.Instance.Cards[a].EnergyCountdown.enabled = true;

                            CardManager.Instance.Cards[a].EnergyCountdown.fillAmount = CurValue / CardManager.Instance.Cards[a].SoldierObj.GetComponent<AiSpawnController>().EnergyCost;
                        }
                        else
                        {
                            if (CardManager.Instance.Cards[a].EnergyBackground.enabled)
                                CardManager.Instance.Cards[a].EnergyBackground.enabled = false;

                            if (CardManager.Instance.Cards[a].EnergyCountdown.enabled)
                                CardManager.Instance.Cards[a].EnergyCountdown.enabled = false;
                        }
                    }
                }
            }
        }

        if(gameDeckUi != null)
        {
            if (gameDeckUi.barEnergy != null)
            {
                // The number is truncated, so 7.9 shows as 7.
                gameDeckUi.energy_Txt.text = ((int)CurValue).ToString();
                gameDeckUi.barEnergy.fillAmount = CurValue / MaxValue;
            }
        }
    }

    public bool CheckRemoveCost(int Cost)
    {
        // True when CurValue covers Cost, e.g. 4.5 against 4; it changes nothing.
        if (CurValue - Cost >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void RemoveCost(int cost)
    {
        // Has no check of its own; a prior CheckRemoveCost is what keeps the result at or above
        // zero.
        CurValue -= cost;
    }
}
