/*
 * Forces Photon into offline mode when this object starts.
 */
using UnityEngine;

namespace EpicSim3.Battle
{
    public class OfflineModeEnabler : MonoBehaviour
    {
        void Start()
        {
            PhotonNetwork.offlineMode = true;
        }
    }
}
