/*
 * Serialises work into a queue held as four parallel lists (name, type, values, waiting flag) that
 * share one index per entry. AddCall appends entries, dropping duplicates for unique or
 * non-PlayFab types and keeping any pending ConnectNet and DeactivateSecLoading entries at the
 * tail. Non-waiting PlayFab calls bypass the queue through a staggered coroutine instead. The
 * MakeCalls coroutine, started in Awake, handles only the head entry at a time: local types run
 * and are dequeued at once, whereas PlayFab calls are dispatched with SendMessage and hold the
 * loop until WaitingForCall turns false.
 */
using My_General;
using My_Network;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace My_Playfab
{
    /// <summary>
    /// Queued call names are sent with SendMessage on this GameObject, so the components that
    /// implement them must sit beside the manager; these attributes make Unity add the listed ones.
    /// </summary>
    [RequireComponent(typeof(PlayfabSuccessHandler))]
    [RequireComponent(typeof(PlayfabUserCalls))]
    [RequireComponent(typeof(PlayfabErrorHandler))]
    [RequireComponent(typeof(PlayfabItemCalls))]
    public class PlayfabManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake with no guard, so if several managers exist the last one to wake becomes
        /// the instance.
        /// </summary>
        public static PlayfabManager Instance;

        private void Awake()
        {
            Instance = this;
            // Starts the queue loop by name; it runs until this object is disabled or destroyed
            // and idles while the queue is empty.
            StartCoroutine("MakeCalls");
        }

        /// <summary>
        /// Writes the global PlayFab title setting that later PlayFab requests use, so it should
        /// run before the first queued call is sent.
        /// </summary>
        public static void SetPlayfabTitleId(string titleId)
        {
            PlayFab.PlayFabSettings.TitleId = titleId;
        } //Функция установки ключа игры

        /// <summary>
        /// Names already scheduled by AddCallRoutine; its count sets the stagger for the next
        /// non-waiting call.
        /// </summary>
        public List<string> CallsNameNoWatiting = new List<string>();
        /// <summary>
        /// Waits for PlayFab login, then delays 0.1 s per name already listed before sending, so
        /// with three earlier names the fourth waits 0.3 s; the call never enters the main queue
        /// and does not touch WaitingForCall.
        /// </summary>
        public IEnumerator AddCallRoutine(string CallName, PlayfabEnums.PlayfabCallTypes CallType, MessageValues CallValues)
        {
            yield return new WaitUntil(() => PlayfabCalls.Instance.HasLogin == true);
            yield return new WaitForSeconds(CallsNameNoWatiting.Count * 0.1f);
            CallsNameNoWatiting.Add(CallName);
            gameObject.SendMessage(CallName, CallValues, SendMessageOptions.DontRequireReceiver);
        } //Функция добавления вызова без ожидания по типу вызова
        public void AddCall(string CallName, PlayfabEnums.PlayfabCallTypes CallType, MessageValues CallValues, bool uniqueCall = false, bool Waiting = true)
        {
            // Only non-waiting PlayFab calls take the bypass; a non-waiting call of any other type
            // is still queued, with its flag stored as false.
            if (!Waiting && CallType == PlayfabEnums.PlayfabCallTypes.PlayfabCalls)
            {
                StartCoroutine(AddCallRoutine(CallName, CallType, CallValues));
            } //Если не нужно ждать окончания вызова и это вызов Playfab, то ждем вход в PlayFab и запускаем вызов
            else
            {
                // Removes every queued entry with the same name from all four lists together, so
                // the new entry replaces them at the tail; plain PlayFab calls skip this and may
                // repeat.
                if (uniqueCall || CallType != PlayfabEnums.PlayfabCallTypes.PlayfabCalls)
                {
                    while (CallsName.Contains(CallName))
                    {
                        int Place = CallsName.IndexOf(CallName);
                        CallsName.RemoveAt(Place);
                        CallsType.RemoveAt(Place);
                        CallsValues.RemoveAt(Place);
                        CallsWaitng.RemoveAt(Place);
                    }
                } //Удаляем вызов, если это не Playfab вызов или вызов подразумевает отдельно его уникальность

                CallsName.Add(CallName);
                CallsType.Add(CallType);
                CallsValues.Add(CallValues);
                CallsWaitng.Add(Waiting);
                // Moves the first pending ConnectNet entry to the tail, rebuilt as ConnectAtNet
                // with empty values, so connecting runs after everything queued: [ConnectNet, A]
                // plus B becomes [A, B, ConnectAtNet].
                if (CallsType.Contains(PlayfabEnums.PlayfabCallTypes.ConnectNet) &&
                    CallType != PlayfabEnums.PlayfabCallTypes.ConnectNet)
                {
                    int Place = CallsType.IndexOf(PlayfabEnums.PlayfabCallTypes.ConnectNet);
                    CallsName.RemoveAt(Place);
                    CallsType.RemoveAt(Place);
                    CallsValues.RemoveAt(Place);
                    CallsWaitng.RemoveAt(Place);
                    CallsName.Add("ConnectAtNet");
                    CallsType.Add(PlayfabEnums.PlayfabCallTypes.ConnectNet);
                    CallsValues.Add(new MessageValues());
                    CallsWaitng.Add(true);
                }
                // Same reordering for DeactivateSecLoading, so the loading screen is hidden only
                // after the later entries.
                if (CallsType.Contains(PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading) &&
                    CallType != PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading)
                {
                    int Place = CallsType.IndexOf(PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading);
                    CallsName.RemoveAt(Place);
                    CallsType.RemoveAt(Place);
                    CallsValues.RemoveAt(Place);
                    CallsWaitng.RemoveAt(Place);
                    CallsName.Add("DeactivateSecLoading");
                    CallsType.Add(PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading);
                    CallsValues.Add(new MessageValues());
                    CallsWaitng.Add(true);
                }
            } //Добавляем вызов
        }

        /// <summary>
        /// Entry i is CallsName[i], CallsType[i], CallsValues[i] and CallsWaitng[i]; every insert
        /// and removal must touch all four or the entries fall out of step.
        /// </summary>
        public List<string> CallsName = new List<string>();
        public List<PlayfabEnums.PlayfabCallTypes> CallsType = new List<PlayfabEnums.PlayfabCallTypes>();
        public List<MessageValues> CallsValues = new List<MessageValues>();
        public List<bool> CallsWaitng = new List<bool>();
        public IEnumerator MakeCalls()
        {
            while (true)
            {
                yield return new WaitUntil(() => CallsType.Count > 0);
                if (CallsType.Count > 0)
                {
                    if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.PlayfabCalls)
                    {
                        // This branch does not dequeue the head; the loop stays blocked at the
                        // wait below until WaitingForCall is set back to false.
                        WaitingForCall = true;
                        gameObject.SendMessage(CallsName[0], CallsValues[0], SendMessageOptions.DontRequireReceiver);
                    } //Если вызов является вызовом Playfab, то ставим WaitingForCall в положение true и делаем вызов
                    else if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.LoadScene)
                    {
                        // Counts every queued entry including this one: if others remain, a copy
                        // goes to the tail so they run first, turning [LoadScene, A] into [A,
                        // LoadScene]; the load happens once it is the only entry.
                        if (CallsValues.Count > 1)
                        {
                            CallsName.Add(CallsName[0]);
                            CallsType.Add(CallsType[0]);
                            CallsValues.Add(CallsValues[0]);
                            CallsWaitng.Add(CallsWaitng[0]);
                        } //Если вызов не 1, то вызов переруживается
                        else
                        {
                            // Integers[0] is the build index of the scene to load.
                            SceneManager.LoadSceneAsync(CallsValues[0].Integers[0]);
                        } //Иначе вызывается сцена

                        WaitingForCall = false;
                        CallsName.RemoveAt(0);
                        CallsType.RemoveAt(0);
                        CallsValues.RemoveAt(0);
                        CallsWaitng.RemoveAt(0);
                    } //Если вызов является вызовом сцены, то ставим WaitingForCall в положение false и переносимся в другую сцену
                    else
                    {
                        if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.LoadingMessage)
                        {
                            // Integers[0] must exist and is always forwarded; Booleans[0] is
                            // forwarded only when present.
                            CallValues values = new CallValues { ID = "SetLoadingSlider", values = new MessageValues() };
                            values.values.Integers.Add(CallsValues[0].Integers[0]);
                            if(CallsValues[0].Booleans.Count > 0)
                            {
                                values.values.Booleans.Add(CallsValues[0].Booleans[0]);
                            }
                            MainCallManager.Instance.CallTheMethod(values);
                            WaitingForCall = false;
                            CallsName.RemoveAt(0);
                            CallsType.RemoveAt(0);
                            CallsValues.RemoveAt(0);
                            CallsWaitng.RemoveAt(0);
                        } //Если нужно обновить слайдер загрузки, то обновляем слайдер загрузки
                        else if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.ActivateSecLoading)
                        {
                            CallValues values = new CallValues { ID = "ActivateSecLoading" };
                            MainCallManager.Instance.CallTheMethod(values);
                            WaitingForCall = false;
                            CallsName.RemoveAt(0);
                            CallsType.RemoveAt(0);
                            CallsValues.RemoveAt(0);
                            CallsWaitng.RemoveAt(0);
                        } //Если нужно вызвать загрузочный экран, то вызывам загрузочный экран
                        else if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.DeactivateSecLoading)
                        {
                            CallValues values = new CallValues { ID = "DeactivateSecLoading" };
                            MainCallManager.Instance.CallTheMethod(values);
                            WaitingForCall = false;
                            CallsName.RemoveAt(0);
                            CallsType.RemoveAt(0);
                            CallsValues.RemoveAt(0);
                            CallsWaitng.RemoveAt(0);
                        } //Если нужно выключить загрузочный экран, то выключаем загрузочный экран
                        else if (CallsType[0] == PlayfabEnums.PlayfabCallTypes.ConnectNet)
                        {
                            NetworkMethods.ConnectOnPhoton(Application.version, PlayfabCalls.Instance.RetPhotonName(), true, false);
                            WaitingForCall = false;
                            CallsName.RemoveAt(0);
                            CallsType.RemoveAt(0);
                            CallsValues.RemoveAt(0);
                            CallsWaitng.RemoveAt(0);
                        } //Если нужно вызвать функцию создания сетевой игры, то создаем подключение к мастер клиенту от PhotonNetwork
                    }

                    // Non-PlayFab branches have already cleared the flag, so only PlayFab calls
                    // block here; the extra 0.1 s spaces consecutive entries.
                    yield return new WaitUntil(() => WaitingForCall == false);
                    yield return new WaitForSeconds(0.1f);
                } //Если вызовов больше 0, то работаем с ними
                else
                {
                    yield return new WaitUntil(() => CallsType.Count > 0);
                } //Если вызовов нету, то ждем пока они появятся
            } //Бесконечный цикл для работы с вызовами
        }

        /// <summary>
        /// True while a dispatched PlayFab call is pending; MakeCalls does not advance to the next
        /// entry until it is false.
        /// </summary>
        public bool WaitingForCall;
    } //Менеджер вызовов Playfab
}
