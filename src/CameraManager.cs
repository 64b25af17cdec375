/*
 * Switches between the two player cameras on MainCallManager broadcasts: "Player1Joined" shows
 * player 1's camera and hides player 2's, "Player2Joined" does the reverse, and any other ID is
 * ignored.
 */
using My_General;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using My_Network;

public class CameraManager : MonoBehaviour
{


public static CameraManager Instance;

public Camera TheMainCameraPlayer1;
public Camera TheMainCameraPlayer2;


void Awake ()
{
    Instance = this;
}



void OnEnable(){
        // Listens only while enabled; the handler is removed on both disable and destroy.
        MainCallManager.OnCallMethod += Call;
}

void OnDisable(){
        MainCallManager.OnCallMethod -= Call;
}

void OnDestroy(){
        MainCallManager.OnCallMethod -= Call;
}


 void Call (CallValues values)
 {
     
	if (values.ID == "Player1Joined")
	{
		GeneralCalls.ActivateItem(TheMainCameraPlayer1.gameObject);
		GeneralCalls.DeactivateItem(TheMainCameraPlayer2.gameObject);
	}

	if (values.ID == "Player2Joined")
	{
		GeneralCalls.DeactivateItem(TheMainCameraPlayer1.gameObject);
		GeneralCalls.ActivateItem(TheMainCameraPlayer2.gameObject);
	}

	
 }

}
