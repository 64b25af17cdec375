/*
 * Gives one material slot of a skinned mesh a team colour. If the unit or minion belongs to the
 * local player it gets BlueTeam, otherwise RedTeam. SetRightMaterial copies the renderer's
 * materials, swaps the slot at MaterialId and assigns the array back. The DataHolder pass runs
 * first and the MinionDataHolder pass second, so the minion's alliance decides when both are set.
 */
using EpicSim3.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MaterialTeam : MonoBehaviour
{
    public Unit DataHolder;
    public Minion MinionDataHolder;

    public Material BlueTeam;
    public Material RedTeam;

    public int MaterialId;

    public void SetRightMaterial()
    {
        if (GetComponent<SkinnedMeshRenderer>())
            if (DataHolder != null)
            {
                var mats = new Material[GetComponent<SkinnedMeshRenderer>().materials.Length];
                for (var I = 0; I < GetComponent<SkinnedMeshRenderer>().materials.Length; I++)
                    mats[I] = GetComponent<SkinnedMeshRenderer>().materials[I];

                // PlayerId 0 owns Player1 and PlayerId 1 owns Player2. For example, PlayerId 1
                // with a Player1 unit gets RedTeam.
                if (NetworkCalls.PlayerId == 0 && DataHolder.Data.Alliance == Alliances.Player1
                    || NetworkCalls.PlayerId == 1 && DataHolder.Data.Alliance == Alliances.Player2)
                    mats[MaterialId] = BlueTeam;
                else
                    mats[MaterialId] = RedTeam;

                // Editing the copied array alone changes nothing, so the whole array must be
                // written back.
                GetComponent<SkinnedMeshRenderer>().materials = mats;
            }

        if (GetComponent<SkinnedMeshRenderer>())
            if (MinionDataHolder != null)
            {
                var mats = new Material[GetComponent<SkinnedMeshRenderer>().materials.Length];
                for (var I = 0; I < GetComponent<SkinnedMeshRenderer>().materials.Length; I++)
                    mats[I] = GetComponent<SkinnedMeshRenderer>().materials[I];

                if (NetworkCalls.PlayerId == 0 && MinionDataHolder.Data.Alliance == Alliances.Player1
                    || NetworkCalls.PlayerId == 1 && MinionDataHolder.Data.Alliance == Alliances.Player2)
                    mats[MaterialId] = BlueTeam;
                else
                    mats[MaterialId] = RedTeam;

                GetComponent<SkinnedMeshRenderer>().materials = mats;
            }
    }
}
