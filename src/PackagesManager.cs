using UnityEngine;

// Store build settings; tagged "PackagesManager".
public class PackagesManager : MonoBehaviour
{
	public App_Stores whichStore = App_Stores.Google;

	public string AmazonUrlRate;
	public string GoogleUrlRate;
	public string IOSUrlRate;
}
