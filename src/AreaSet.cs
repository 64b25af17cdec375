/*
 * Plays Spine animations on an area marker: a bump on start, and a fade out that deactivates the
 * object one second later. The object is destroyed when the room is left.
 */
using UnityEngine;
using My_General;
using My_Network;

public class AreaSet : MonoBehaviour
{
    [Header("SkeletonAnimation")]
    public Spine.Unity.SkeletonAnimation skeletonAnimation;

    public void StartAnimation()
    {
        skeletonAnimation.ClearState();
        skeletonAnimation.AnimationState.SetAnimation(0, "bump", false);
    }

    public void EndAnimation()
    {
        skeletonAnimation.ClearState();
        skeletonAnimation.AnimationState.SetAnimation(0, "fade out", false);
        // Invoke calls the private method by its name, so renaming DisableAreaSet stops the
        // delayed deactivation without any error.
        Invoke("DisableAreaSet", 1f);
    }

    void DisableAreaSet()
    {
        GeneralCalls.DeactivateItem(gameObject);
    }

    void OnEnable()
    {
        NetworkManager.OnRoomLeft += LeftRoom;
    }

    void OnDestroy()
    {
        NetworkManager.OnRoomLeft -= LeftRoom;
    }

    void LeftRoom()
    {
        GeneralCalls.DestroyItem(this.gameObject);
    }

    
}
