/*
 * Makes a Button and/or InputField on the same object interactable only while a network room is
 * joined. OnEnable applies the current state, then room join and leave events switch it until the
 * object is disabled or destroyed.
 */
using My_Network;
using UnityEngine;
using UnityEngine.UI;

public class InteractableOnRoomOnly : MonoBehaviour
{
    private void OnEnable()
    {
        // Either component may be absent; each one that is present is set on its own.
        if (gameObject.GetComponent<Button>())
        {
            gameObject.GetComponent<Button>().interactable = NetworkMethods.IsInRoom();
        }

        if (gameObject.GetComponent<InputField>())
        {
            gameObject.GetComponent<InputField>().interactable = NetworkMethods.IsInRoom();
        }

        NetworkManager.OnRoomJoined += RoomJoined;
        NetworkManager.OnRoomLeft += RoomLeft;
        
    }

    private void OnDisable()
    {
        // OnDestroy repeats these removals; removing a handler that is not attached does nothing
        // for a standard event.
        NetworkManager.OnRoomJoined -= RoomJoined;
        NetworkManager.OnRoomLeft -= RoomLeft;
    }
    
    private void OnDestroy()
    {
        NetworkManager.OnRoomJoined -= RoomJoined;
        NetworkManager.OnRoomLeft -= RoomLeft;
    }
    
    private void RoomJoined()
    {
        if (gameObject.GetComponent<Button>())
        {
            gameObject.GetComponent<Button>().interactable = true;
        }
        if (gameObject.GetComponent<InputField>())
        {
            gameObject.GetComponent<InputField>().interactable = true;
        }
    }

    private void RoomLeft()
    {
        if (gameObject.GetComponent<Button>())
        {
            gameObject.GetComponent<Button>().interactable = false;
        }
        if (gameObject.GetComponent<InputField>())
        {
            gameObject.GetComponent<InputField>().interactable = false;
        }
    }
}
