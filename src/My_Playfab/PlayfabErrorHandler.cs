/*
 * Logs a failed PlayFab request and then clears the matching pending call from PlayfabManager's
 * queues. Awake publishes the component through the static Instance, so request code can pass
 * Instance.OnFailure as its error callback. OnFailure logs the error details, endpoint and
 * message, handles two special cases, and then calls StopWaiting with the name at the head of a
 * queue. StopWaiting removes that name from either the waiting lists or the no-wait list, keeping
 * PlayfabManager's four parallel waiting lists aligned.
 */
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using My_Playfab;
using My_General;

namespace My_Playfab
{
    public class PlayfabErrorHandler: MonoBehaviour
    {
        public static PlayfabErrorHandler Instance;
        private void Awake()
        {
            // Instance stays null until this component's Awake runs, and a handler woken later
            // replaces the earlier one.
            Instance = this;
        }
        /// <summary>
        /// A queued call is finished only when ErrorMessage is non-null; with a null message the
        /// error is just logged.
        /// </summary>
        public void OnFailure(PlayFabError error)
        {
            if(error.ErrorDetails!=null)
                foreach (var entry in error.ErrorDetails)
                {
                    // Each detail key becomes one line: the key followed by each of its messages,
                    // joined by spaces. For example, key "Email" with ["Invalid", "Taken"] gives
                    // "Email Invalid Taken".
                    string ErrorDetails = entry.Key;
                    for (int i = 0; i < entry.Value.Count; i++)
                    {
                        ErrorDetails = ErrorDetails + " " + entry.Value[i];
                    }
                    if(Application.isEditor)
                        Debug.Log(ErrorDetails);
                }

            Debug.Log("Error on " + error.ApiEndpoint);

            if (error.ErrorMessage != null) {
                Debug.Log("ErrorMessage "+error.ErrorMessage);
                // Plain substring match on the message text; a failure to resolve the host opens
                // the no-internet window, if PlayfabCalls exists.
                if (error.ErrorMessage.Contains("resolve destination host"))
                {
                    if (PlayfabCalls.Instance)
                        PlayfabCalls.Instance.NoInternetWindow();
                }
                // The head of CallsName is treated as the failed call when that list has entries,
                // and otherwise the head of CallsNameNoWatiting.
                if (PlayfabManager.Instance.CallsName.Count > 0)
                {

                    string CallName = PlayfabManager.Instance.CallsName[0];
                   
                    // A failed display-name update is forwarded to MainCallManager under ID
                    // "UpdateNicknameError", with the error text as its only string, before the
                    // call is cleared.
                    if (CallName == "UpdateDisplayName")
                    {
                        CallValues callValues = new CallValues { ID = "UpdateNicknameError" };
                        callValues.values.Strings.Add(error.ErrorMessage);
                        MainCallManager.Instance.CallTheMethod(callValues);
                    }

                    StopWaiting(PlayfabManager.Instance.CallsName[0]);
                }
                else
                {
                    StopWaiting(PlayfabManager.Instance.CallsNameNoWatiting[0]);
                }
            }
             
        }
        public void StopWaiting(string CallName)
        {
            // The waiting lists are popped only while a call is awaited and the name sits at index
            // 0; any other name falls through to the no-wait list.
            if (PlayfabManager.Instance.WaitingForCall && PlayfabManager.Instance.CallsName.IndexOf(CallName) == 0)
            {
                // When GetItem finishes, a DeactivateSecLoading call is queued with empty message
                // values.
                if (CallName == "GetItem")
                {
                    MessageValues messageValues = new MessageValues();
                    PlayfabManager.Instance.AddCall("DeactivateSecLoading",PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading, messageValues,true,true);
                }
                // The condition above guarantees that this index is 0.
                int index = PlayfabManager.Instance.CallsName.IndexOf(CallName);

                if (Application.isEditor)
                    Debug.Log("Finished " + CallName + " " + index);

                PlayfabManager.Instance.WaitingForCall = false;
                // The same index is removed from all four lists, so their entries stay matched
                // position by position.
                PlayfabManager.Instance.CallsName.RemoveAt(index);
                PlayfabManager.Instance.CallsType.RemoveAt(index);
                PlayfabManager.Instance.CallsValues.RemoveAt(index);
                PlayfabManager.Instance.CallsWaitng.RemoveAt(index);
            }
            else if (PlayfabManager.Instance.CallsNameNoWatiting.Contains(CallName))
            {
                // List.Remove drops only the first match, so duplicate names are finished one call
                // at a time.
                PlayfabManager.Instance.CallsNameNoWatiting.Remove(CallName);
                if (Application.isEditor)
                    Debug.Log("Finished no waiting " + CallName);
            }
            
        }
        
    }
}
