/*
 * Wraps the PlayFab client API for a Unity scene. It covers account creation and login, a clock
 * offset between this device and the server, a connection-state watchdog, and CloudScript calls
 * that save, append to, check and load shared-group data for BaseDataModel objects. Login results
 * are written to PlayerPrefs, and each login links a fresh random custom id. Most success
 * callbacks call CorrectConnectionIssues, while a ServiceUnavailable error from a login or
 * CloudScript call calls RegisterDisconnectedState, which polls the server every two seconds until
 * a success flips the state back and fires ServerConnectedCallback. The data methods keep the
 * model's FailedSave, IsAsyncSaving, WaitingOnAsync, HasError and LastSaveResult flags in step
 * with each request so callers can poll them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Opencoding.CommandHandlerSystem;
using Opencoding.Console;
using UnityEngine.SceneManagement;

namespace ZALDELIA
{
    /// <summary>
    /// Intended as a scene component. The first instance to run Awake becomes I, which some
    /// callbacks below use in place of this.
    /// </summary>
    public class BasePlayfabServerManager : MonoBehaviour
    {
        public static string ProxyPlayFabID = "ppfID";
        public static string ProxyUserName = "ppun";
        
        /// <summary>
        /// PlayerPrefs keys. The device id is created once in Awake, and the user id and name are
        /// written on credential login or registration. The custom id is written after a successful
        /// link, and the two time keys are written by CRGetServerDiff so the clock offset survives
        /// restarts.
        /// </summary>
        public static string DeviceIDPrefName = "pfDeviceId";
        public static string UserIDPrefName = "pfUserId";
        public static string UserNamePrefName = "pfUsername";
        public static string CustomIDPrefName = "pfCustomId";
        public static string LastServerTimePrefName = "pfLastServerTime";
        public static string LastLocalTimePrefName = "pfLastLocalTime";
    
        private static BasePlayfabServerManager _instance;
        public static BasePlayfabServerManager I
        {
            get { return _instance; }
        }
        /// <summary>
        /// Set from each login or registration result, and sent with the GetUserData request in
        /// CRGetServerDiff.
        /// </summary>
        public string PlayFabId { get; set; }
    
    
        /// <summary>
        /// Switched to DISCONNECTED only by RegisterDisconnectedState and to CONNECTED only by
        /// CorrectConnectionIssues.
        /// </summary>
        [HideInInspector] public ConnectionState connectionState;
        /// <summary>
        /// Server time minus local time. It stays zero until it is loaded from prefs in Awake or
        /// measured by CRGetServerDiff.
        /// </summary>
        protected TimeSpan _serverTimeDiff;
        /// <summary>
        /// Holds the GUID between sending the LinkCustomID request and its reply, and is cleared to
        /// null on either outcome.
        /// </summary>
        private string _tempCustomID;
        /// <summary>
        /// True while CRCorrectConnectionIssues runs; CorrectConnectionIssues checks it so that
        /// only one copy runs at a time.
        /// </summary>
        public bool correctConnectionRunning;
    
        /// <summary>
        /// Invoked by CRCorrectConnectionIssues on each return to the connected state. The handler
        /// is expected to start its work and store the coroutine in ServerConnectedCoroutine so the
        /// waiting step can yield on it.
        /// </summary>
        public Action<Coroutine> ServerConnectedCallback;
    
        /// <summary>
        /// Gates only the login, registration and link logging; the time and data methods log
        /// regardless.
        /// </summary>
        private bool _log = true;
    
        public void Awake()
        {
            if (_instance == null) { _instance = this; }
        
            // Setup Device Id
            if (!PlayerPrefs.HasKey(DeviceIDPrefName))
            {
                // Six hex characters taken from the start of two GUIDs, e.g. "3f2" and "a9c" give
                // "3f2a9c". It is created once and survives Logout, which leaves this key alone.
                string randomString = System.Guid.NewGuid().ToString().Substring(0, 3) +
                                      System.Guid.NewGuid().ToString().Substring(0, 3);
                PlayerPrefs.SetString(DeviceIDPrefName, randomString);
                PlayerPrefs.Save();
            }
        
            // Server Time
            if (PlayerPrefs.GetString(LastServerTimePrefName, string.Empty) != string.Empty)
            {
                DateTime lastServerTime = Convert.ToDateTime(PlayerPrefs.GetString(LastServerTimePrefName, string.Empty));
                DateTime lastLocalTime = Convert.ToDateTime(PlayerPrefs.GetString(LastLocalTimePrefName, string.Empty));
                // E.g. a stored server time of 10:00:05 and a stored local time of 10:00:00 give
                // an offset of +5 s.
                _serverTimeDiff = lastServerTime - lastLocalTime;
            }
        }
    
        /// <summary>
        /// Measures the offset by writing a throwaway value to user data and reading back that
        /// key's LastUpdated stamp, which the server sets; that stamp minus DateTime.Now becomes
        /// _serverTimeDiff. If the client is not logged in, it ends at once and leaves the offset
        /// unchanged. Otherwise it finishes only after one of the three callbacks sets
        /// serverTimeAcquired, so callers can yield on it.
        /// </summary>
        public IEnumerator CRGetServerDiff()
        {
            bool serverTimeAcquired = false;
        
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                // Register that we've touched the server
                UpdateUserDataRequest request1 = new UpdateUserDataRequest
                {
                    Data = new Dictionary<string, string>
                    {
                        // we just need to send something in order to update the modified date on the server
                        {BaseDataModel.modifiedKey, "m"}
                    }
                };
                PlayFabClientAPI.UpdateUserData(request1, (req1Result) =>
                {
                    // A successful write is taken as proof that the connection is back, which also
                    // stops a running CRTestConnection loop.
                    CorrectConnectionIssues();

                    // Get updated modified date from server
                    GetUserDataRequest request2 = new GetUserDataRequest() {PlayFabId = PlayFabId, Keys = new List<string>(){BaseDataModel.modifiedKey}};
                    PlayFabClientAPI.GetUserData(request2, (req2Result) =>
                    {
                        // If the key is missing from the reply, the offset and prefs stay as they
                        // were, but the coroutine still completes.
                        if (req2Result.Data.ContainsKey(BaseDataModel.modifiedKey))
                        {
                            // Store time from server to compare to local clock on this device when searching for updates 
                            PlayerPrefs.SetString(LastServerTimePrefName, req2Result.Data[BaseDataModel.modifiedKey].LastUpdated.ToString());
                            PlayerPrefs.SetString(LastLocalTimePrefName, DateTime.Now.ToString());
                            PlayerPrefs.Save();
                        
                            // The server stamp is compared with the local clock as read when the
                            // reply arrives, so the round-trip delay becomes part of the offset.
                            _serverTimeDiff = req2Result.Data[BaseDataModel.modifiedKey].LastUpdated - DateTime.Now;
                        }

                        serverTimeAcquired = true;
                    }, (request2Error) =>
                    {
                        string updateStr = $"Get Time ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{request2Error.GenerateErrorReport()}";
                        Debug.LogWarning(updateStr);
                        // Errors also release the WaitUntil; without this, the coroutine and any
                        // CRTestConnection pass yielding on it would never resume.
                        serverTimeAcquired = true;
                    });
                }, (request1Error) =>
                {
                    string updateStr = $"Save Time ERROR: {Time.time:0.00}" +
                                       $"\r\n" +
                                       $"{request1Error.Error.ToString()}" +
                                       $"\r\n" +
                                       $"{request1Error.GenerateErrorReport()}";
                    Debug.LogWarning(updateStr);
                    serverTimeAcquired = true;
                });
            
                yield return new WaitUntil(()=>serverTimeAcquired);   
            }
        }
    
        /// <summary>
        /// Adds the offset: with +5 s, local 12:00:00 maps to server 12:00:05.
        /// GetLocalTimeForServerTime subtracts the same offset, so the two methods undo each other.
        /// </summary>
        public DateTime GetServerTimeForLocalTime(DateTime fromTime)
        {
            return fromTime + _serverTimeDiff;
        }
        public DateTime GetLocalTimeForServerTime(DateTime fromTime)
        {
            return fromTime - _serverTimeDiff;
        }
        
        

        /// <summary>
        /// Registers an email/username account, with DisplayName set to the username. On success
        /// the id and username go to prefs, a new custom id is linked, the caller's callback runs,
        /// and only then is the connection marked good. On failure the caller's callback runs
        /// first, and only a ServiceUnavailable code starts the reconnect loop. Both callbacks are
        /// invoked without a null check, so both must be supplied.
        /// </summary>
        public void CreateAccountWithCredentials(string email, string username, string password, Action<RegisterPlayFabUserResult> loginSuccessCallback, Action<PlayFabError> loginFailureCallback)
        {
            RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest
            {
                TitleId = PlayFab.PlayFabSettings.TitleId,
                Email = email,
                Username = username,
                DisplayName = username,
                Password = password
            };

            PlayFabClientAPI.RegisterPlayFabUser(request, (result) =>
            {
                // Written through the singleton I, whereas the login methods write to this
                // instance.
                I.PlayFabId = result.PlayFabId;
                PlayerPrefs.SetString(UserIDPrefName, result.PlayFabId);
                PlayerPrefs.SetString(UserNamePrefName, result.Username);
                PlayerPrefs.Save();
            
                // Link CustomID
                LinkCustomID();
            
                string updateStr = $"Create Account: {Time.time:0.00}" +
                                   $"\r\n" +
                                   $"PlayFabId: {result.PlayFabId}" +
                                   $"\r\n" +
                                   $"SessionTicket: {result.PlayFabId}";
                if (_log) { Debug.Log(updateStr); }
            
                // The caller's callback runs before CorrectConnectionIssues, so any reconnection
                // hook fires after the caller has handled the new account.
                loginSuccessCallback.Invoke(result);
            
                CorrectConnectionIssues();
            }, (error) =>
            {
                string updateStr = $"Create Account ERROR: {Time.time:0.00}" +
                                   $"\r\n" +
                                   $"{error.GenerateErrorReport()}";
                if (_log) { Debug.LogWarning(updateStr); }
                loginFailureCallback.Invoke(error);
                if (error.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                {
                    RegisterDisconnectedState();
                }
            });
        }

        /// <summary>
        /// Follows the same success and failure order as CreateAccountWithCredentials.
        /// InfoRequestParameters asks for account info so that the stored username comes from the
        /// server record rather than from the typed value.
        /// </summary>
        public void LoginWithCredentials(string username, string password, Action<LoginResult> loginSuccessCallback, Action<PlayFabError> loginFailureCallback)
        {
            LoginWithPlayFabRequest request = new LoginWithPlayFabRequest
            {
                TitleId = PlayFab.PlayFabSettings.TitleId,
                Username = username,
                Password = password,
                InfoRequestParameters = new GetPlayerCombinedInfoRequestParams() { GetUserAccountInfo = true }
            };
        
            PlayFabClientAPI.LoginWithPlayFab(request, (result) =>
            {
                PlayFabId = result.PlayFabId;
                PlayerPrefs.SetString(UserIDPrefName, result.PlayFabId);
                // Relies on the GetUserAccountInfo flag set in the request above to fill
                // AccountInfo.
                PlayerPrefs.SetString(UserNamePrefName, result.InfoResultPayload.AccountInfo.Username);
                PlayerPrefs.Save();
            
                // Link CustomID
                LinkCustomID();
            
                string updateStr = $"Login: {Time.time:0.00}" +
                                   $"\r\nPlayFabId: {result.PlayFabId}" +
                                   $"\r\nSessionTicket: {result.PlayFabId}";
                if (_log) { Debug.Log(updateStr); }
                loginSuccessCallback.Invoke(result);
            
                CorrectConnectionIssues();
            }, (error) =>
            {
                string updateStr = $"Login ERROR: {Time.time:0.00}" +
                                   $"\r\n" +
                                   $"{error.GenerateErrorReport()}";
                if (_log) { Debug.LogWarning(updateStr); }
                loginFailureCallback.Invoke(error);
                if (error.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                {
                    RegisterDisconnectedState();
                }
            });
        }

        /// <summary>
        /// Only PlayFabId is updated here; the user id and username prefs keep their previous
        /// values. It then links a fresh custom id and, if that succeeds, stores it under
        /// CustomIDPrefName in place of the one used for this login.
        /// </summary>
        public void LoginWithCustomID(string customID, Action<LoginResult> loginSuccessCallback, Action<PlayFabError> loginFailureCallback)
        {
            LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
            {
                TitleId = PlayFab.PlayFabSettings.TitleId,
                CustomId = customID
            };
        
            PlayFabClientAPI.LoginWithCustomID(request, (result) =>
            {
                PlayFabId = result.PlayFabId;
                LinkCustomID();
            
                string updateStr = $"Login With CustomID: {Time.time:0.00}\r\nPlayFabId: {result.PlayFabId}\r\nSessionTicket: {result.PlayFabId}";
                if (_log) { Debug.Log(updateStr); }
                loginSuccessCallback.Invoke(result);
            
                CorrectConnectionIssues();
            }, (error) =>
            {
                string updateStr = $"Login With CustomID ERROR: {Time.time:0.00}" +
                                   $"\r\n" +
                                   $"{error.Error.ToString()}" +
                                   $"\r\n" +
                                   $"{error.GenerateErrorReport()}";
                if (_log) { Debug.Log(updateStr); }
                loginFailureCallback.Invoke(error);
                if (error.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                {
                    RegisterDisconnectedState();
                }
            });
        }

        /// <summary>
        /// Generates a new GUID and links it to the logged-in account with ForceLink set. The prefs
        /// are updated only after the server accepts the link, so a failed link keeps the
        /// previously stored id. Neither outcome changes the connection state.
        /// </summary>
        private void LinkCustomID()
        {
            _tempCustomID = Guid.NewGuid().ToString();
            LinkCustomIDRequest request = new LinkCustomIDRequest() {CustomId = _tempCustomID, ForceLink = true};
            PlayFabClientAPI.LinkCustomID(request, (result) =>
            {
                PlayerPrefs.SetString(CustomIDPrefName, _tempCustomID);
                PlayerPrefs.Save();
                
                _tempCustomID = null;
            }, (error) =>
            {
                _tempCustomID = null;
            
                string updateStr = $"Link CustomID ERROR: {Time.time:0.00}" +
                                   $"\r\n" +
                                   $"{error.GenerateErrorReport()}";
                if (_log) { Debug.LogWarning(updateStr); }
            });
        }
    
        /// <summary>
        /// Removes only the stored custom id, user id and username. The device id, the saved clock
        /// offset and the PlayFabId property are left untouched.
        /// </summary>
        public void Logout()
        {
            PlayerPrefs.DeleteKey(CustomIDPrefName);
            PlayerPrefs.DeleteKey(UserIDPrefName);
            PlayerPrefs.DeleteKey(UserNamePrefName);
            PlayerPrefs.Save();
        }
        
        

        /// <summary>
        /// Calling this again restarts the polling loop rather than adding a second one, because
        /// any running test coroutine is stopped first.
        /// </summary>
        public void RegisterDisconnectedState()
        {
            connectionState = ConnectionState.DISCONNECTED;
            if (_testConnectionCoroutine != null) { StopCoroutine(_testConnectionCoroutine); }
            _testConnectionCoroutine = StartCoroutine(CRTestConnection());
        }
        private Coroutine _testConnectionCoroutine;
        /// <summary>
        /// Each pass runs CRGetServerDiff, waits two seconds, then starts a fresh copy of itself
        /// and stores it in _testConnectionCoroutine, so the handle always refers to the newest
        /// pass. The loop ends only when StopCoroutine is called on that handle, which
        /// CorrectConnectionIssues does once a request succeeds. While the client is not logged in,
        /// CRGetServerDiff returns at once, so each pass just logs and waits.
        /// </summary>
        private IEnumerator CRTestConnection()
        {
            yield return StartCoroutine(I.CRGetServerDiff());
            Debug.Log("Tested connection");
            yield return new WaitForSeconds(2);
            _testConnectionCoroutine = StartCoroutine(CRTestConnection());
        }

        /// <summary>
        /// Called from success callbacks. It returns at once when the state is already CONNECTED,
        /// so the reconnection hook runs only on a change from another state. Otherwise it stops
        /// the polling loop, marks the state CONNECTED and starts CRCorrectConnectionIssues, unless
        /// a copy is still running.
        /// </summary>
        public void CorrectConnectionIssues()
        {
            if (connectionState == ConnectionState.CONNECTED) { return; }
            if (_testConnectionCoroutine != null) { StopCoroutine(_testConnectionCoroutine); }
            // The state is set before the running check, so further calls made while the hook runs
            // return at the first line.
            connectionState = ConnectionState.CONNECTED;
            // Allows for only one connection coroutine to run at a time
            if (correctConnectionRunning) { return; }
            StartCoroutine(CRCorrectConnectionIssues());
        }

        /// <summary>
        /// Only read in this class; per the comment below, the ServerConnectedCallback handler is
        /// expected to assign it.
        /// </summary>
        public Coroutine ServerConnectedCoroutine { get; set; }
    
        // This is a way to insert a call whenever we detect that the connection is restored from being in disconnected state
        // Usually used by the AppManager to re-download most recent data
        // In theory on failing the last tested connection call, this will only call once
        // but multiple places may have detected that the connection state was in disconnect and requested
        // a reconnect such that it may be called more than once if it's processing masses of calls
        private IEnumerator CRCorrectConnectionIssues()
        {
            Debug.Log("SHOULD BE RECONNECTING");
            correctConnectionRunning = true;
        
            // This callback should maintain a local reference to the coroutine it started so
            // this call can wait until it's completed
            if (ServerConnectedCallback != null)
            {
                ServerConnectedCallback.Invoke(ServerConnectedCoroutine);
                // The property is read after Invoke, so a coroutine the handler stored during the
                // call is awaited. A null value makes Unity resume on the next frame.
                yield return ServerConnectedCoroutine;
            }
            else
            {
                Debug.LogWarning("BasePlayfabServerManager.CRCorrectConnectionIssues: No ServerConnectedCallback has been specified." +
                                 " Usually this would be set on the AppManager.");
            }

            // Cleared even when no callback is set, so the next disconnect-and-recover cycle can
            // run the hook again.
            correctConnectionRunning = false;
        }
        /// <summary>
        /// Names of the FunctionParameter entries sent to the CloudScript functions below.
        /// </summary>
        public static string sharedGroupIdKey = "sharedGroupId";
        public static string dataGroupsKey = "dataGroups";
        public static string forceSaveKey = "forceSave";
        public static string modifiedKey = "mdfd";

        /// <summary>
        /// Appends one entry to a list in the model's shared group through the addListEntry
        /// CloudScript. It sends the list's add payload as JSON, the entry, this device's id
        /// ("ERROR" if none is stored) and allowDuplicates set to "False". Flag handling matches
        /// SaveData, except that success does not call SetDirty(false).
        /// </summary>
        public void AddEntryToList(BaseDataModel dataModel, ClientData listCD, string entry)
        {
            // FailedSave is cleared up front and its old value kept. This lets success know
            // whether a stored failure needs erasing, and lets failure know whether it still needs
            // recording.
            bool wasFailedSave = dataModel.FailedSave;
            dataModel.FailedSave = false;

            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                dataModel.IsAsyncSaving = true;
            
                Dictionary<string, Dictionary<string, string>> addData = listCD.GenerateServerAddEntry();
            
                string json = JsonConvert.SerializeObject(addData, Formatting.Indented);
            
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "addListEntry",
                    FunctionParameter = new Dictionary<string, string>()
                    {
                        {sharedGroupIdKey, dataModel.id},
                        {dataGroupsKey, json},
                        {entryKey, entry},
                        {deviceIdKey, PlayerPrefs.GetString(DeviceIDPrefName, "ERROR")},
                        {allowDuplicatesKey, falseKey}
                    }
                };

                PlayFabClientAPI.ExecuteCloudScript(request,
                    (executeResult) =>
                    {
                        CorrectConnectionIssues();
                    
                        dataModel.IsAsyncSaving = false;
                        // ProcessServerResult reduces FunctionResult to a result key. A value
                        // matching none of the three branches leaves LastSaveResult and FailedSave
                        // as they are, though IsAsyncSaving is already cleared.
                        PlayFabServerResult pfResult = PlayFabServerResult.ProcessServerResult(executeResult.FunctionResult);
                        
                        if (pfResult.result == PlayFabServerResult.SuccessResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.Success;
                            // Persists the cleared flag only when a failure had been recorded.
                            // E.g. a save that failed offline and now succeeds writes
                            // FailedSave=false to local storage.
                            if (wasFailedSave)
                            {
                                dataModel.FailedSave = false;
                                dataModel.SaveLocal();
                            }
                            
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tsuccess:   {0}", log.Message);
                            }
                        }
                        else if (pfResult.result == PlayFabServerResult.ErrorResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                            // SaveLocal runs only when the flag changes from false to true here,
                            // so a failure already recorded is not written again.
                            if (!dataModel.FailedSave)
                            {
                                dataModel.FailedSave = true;
                                dataModel.SaveLocal();
                            }

                            string updateStr = $"Add entry {dataModel.GetType()} server ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}" +
                                               $"\r\n" +
                                               $"{pfResult.errorMessage}";
                            Debug.LogWarning(updateStr);
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tserver:   {0}", log.Message);
                            }
                        }
                        else if (pfResult.result == PlayFabServerResult.NullResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                            if (!dataModel.FailedSave)
                            {
                                dataModel.FailedSave = true;
                                dataModel.SaveLocal();
                            }

                            string updateStr = $"Add entry {dataModel.GetType()} null result ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}";
                            Debug.LogWarning(updateStr);
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tnull:   {0}", log.Message);
                            }
                        }
                    },
                    (executeError) =>
                    {
                    
                        // Only ServiceUnavailable starts the reconnect loop; other API errors
                        // count as save failures without changing the connection state.
                        if (executeError.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                        {
                            RegisterDisconnectedState();
                        }

                        dataModel.IsAsyncSaving = false;
                        dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                        if (!dataModel.FailedSave)
                        {
                            dataModel.FailedSave = true;
                            dataModel.SaveLocal();
                        }
       
                        string updateStr = $"Add entry {dataModel.GetType()} API ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"{executeError.Error.ToString()}" +
                                           $"\r\n" +
                                           $"{executeError.GenerateErrorReport()}";
                        Debug.LogWarning(updateStr);
                    });
            }
            else
            {
                // FailedSave was cleared at the top of the method, so this branch always records
                // FailedConnection and saves the model locally; no request is sent.
                if (!dataModel.FailedSave)
                {
                    dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedConnection;
                    dataModel.FailedSave = true;
                    dataModel.SaveLocal();
                }
            }
        }
        /// <summary>
        /// Parameter names used only by AddEntryToList.
        /// </summary>
        public static string deviceIdKey = "dvid";
        public static string allowDuplicatesKey = "allowDuplicates";
        public static string entryKey = "entry";

        /// <summary>
        /// Sends the model's save payload to the saveSharedGroupData CloudScript under the model's
        /// id, with force passed as "True" or "False" from bool.ToString. The FailedSave,
        /// IsAsyncSaving and LastSaveResult handling is the same as in AddEntryToList, including
        /// the offline branch.
        /// </summary>
        public void SaveData(BaseDataModel dataModel, bool force = false)
        {
            bool wasFailedSave = dataModel.FailedSave;
            dataModel.FailedSave = false;

            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                dataModel.IsAsyncSaving = true;
            
                Dictionary<string, Dictionary<string, string>> saveData = dataModel.GenerateServerSaveData(force);
            
                string json = JsonConvert.SerializeObject(saveData);
            
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "saveSharedGroupData",
                    FunctionParameter = new Dictionary<string, string>()
                    {
                        {sharedGroupIdKey, dataModel.id},
                        {dataGroupsKey, json},
                        {forceSaveKey, force.ToString()}
                    }
                };

                PlayFabClientAPI.ExecuteCloudScript(request,
                    (executeResult) =>
                    {
                        CorrectConnectionIssues();
                    
                        dataModel.IsAsyncSaving = false;
                        PlayFabServerResult pfResult = PlayFabServerResult.ProcessServerResult(executeResult.FunctionResult);
                        if (pfResult.result == PlayFabServerResult.SuccessResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.Success;
                            // Only a confirmed server success clears the dirty flag; every failure
                            // path leaves it as it was, so a later save still sees the model as
                            // dirty.
                            dataModel.SetDirty(false);
                            if (wasFailedSave)
                            {
                                dataModel.FailedSave = false;
                                dataModel.SaveLocal();
                            }
                            
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tsuccess:   {0}", log.Message);
                            }
                        }
                        else if (pfResult.result == PlayFabServerResult.ErrorResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                            if (!dataModel.FailedSave)
                            {
                                dataModel.FailedSave = true;
                                dataModel.SaveLocal();
                            }

                            string updateStr = $"Save {dataModel.GetType()} server ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}" +
                                               $"\r\n" +
                                               $"{pfResult.errorMessage}";
                            Debug.LogWarning(updateStr);
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tserver:   {0}", log.Message);
                            }
                        }
                        else if (pfResult.result == PlayFabServerResult.NullResultKey)
                        {
                            dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                            if (!dataModel.FailedSave)
                            {
                                dataModel.FailedSave = true;
                                dataModel.SaveLocal();
                            }

                            string updateStr = $"Save {dataModel.GetType()} null result ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}";
                            Debug.LogWarning(updateStr);
                            foreach (var log in executeResult.Logs)
                            {
                                Debug.LogFormat("\tnull:   {0}", log.Message);
                            }
                        }
                    },
                    (executeError) =>
                    {
                    
                        if (executeError.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                        {
                            RegisterDisconnectedState();
                        }

                        dataModel.IsAsyncSaving = false;
                        dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedError;
                        if (!dataModel.FailedSave)
                        {
                            dataModel.FailedSave = true;
                            dataModel.SaveLocal();
                        }
       
                        string updateStr = $"Save {dataModel.GetType()} API ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"{executeError.Error.ToString()}" +
                                           $"\r\n" +
                                           $"{executeError.GenerateErrorReport()}";
                        Debug.LogWarning(updateStr);
                    });
            }
            else
            {
                if (!dataModel.FailedSave)
                {
                    dataModel.LastSaveResult = BaseDataModel.SaveResult.FailedConnection;
                    dataModel.FailedSave = true;
                    dataModel.SaveLocal();
                }
            }
        }


        /// <summary>
        /// Asks checkIfSharedGroupDataIsModified for the group's last update time and sets
        /// ServerIsAheadOfLocal when the server copy is newer than the model's LastModifiedLocal.
        /// The three flags are reset before the request, and WaitingOnAsync is cleared on every
        /// reply path, so callers can poll it. When the client is not logged in, nothing is sent or
        /// changed.
        /// </summary>
        public void CheckIfDataModified(BaseDataModel dataModel)
        {
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                dataModel.ServerIsAheadOfLocal = false;
                dataModel.WaitingOnAsync = true;
                dataModel.HasError = false;
            
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "checkIfSharedGroupDataIsModified",
                    FunctionParameter = new Dictionary<string, string>() {{sharedGroupIdKey, dataModel.id}}
                };
            
                PlayFabClientAPI.ExecuteCloudScript(request, (executeResult) =>
                    {
                        CorrectConnectionIssues();
                    
                        PlayFabServerResult pfResult = PlayFabServerResult.ProcessServerResult(executeResult.FunctionResult);
                        if (pfResult.result == PlayFabServerResult.SuccessResultKey)
                        {
                            // The local stamp is shifted onto the server clock first. E.g. with a
                            // +5 s offset, LastModifiedLocal 12:00:00 becomes 12:00:05; a server
                            // LastUpdated of 12:00:10 is later, so the server is ahead, while
                            // 12:00:03 would not be.
                            if (GetServerTimeForLocalTime(dataModel.LastModifiedLocal) < pfResult.LastUpdated)
                            {
                                dataModel.ServerIsAheadOfLocal = true;
                            }
                        }
                        else if (pfResult.result == PlayFabServerResult.ErrorResultKey)
                        {
                            dataModel.HasError = true;
                            string updateStr = $"Check if {dataModel.GetType()} updated Server ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}" +
                                               $"\r\n" +
                                               $"{pfResult.errorMessage}";
                            Debug.LogWarning(updateStr);
                        }
                        else if (pfResult.result == PlayFabServerResult.NullResultKey)
                        {
                            dataModel.HasError = true;

                            string updateStr = $"Check if {dataModel.GetType()} updated null result ERROR: {Time.time:0.00}" +
                                               $"\r\n" +
                                               $"{dataModel.id}";
                            Debug.LogWarning(updateStr);
                        }

                        dataModel.WaitingOnAsync = false;
                    },
                    (executeError) =>
                    {
                    
                        if (executeError.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                        {
                            RegisterDisconnectedState();
                        }

                        dataModel.HasError = true;
                        dataModel.WaitingOnAsync = false;
       
                        string updateStr = $"Check if {dataModel.GetType()} updated API ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"{executeError.Error.ToString()}" +
                                           $"\r\n" +
                                           $"{executeError.GenerateErrorReport()}";
                        Debug.LogWarning(updateStr);
                    });
            }
        }
    
        /// <summary>
        /// Requests the groups listed by GenerateLoadData from loadSharedGroupData. A success with
        /// non-empty json invokes successCallback, then DataUpdatedCallback, then SaveLocal, so
        /// whatever successCallback applies to the model is in place before the save. Success
        /// without json, a server error, a null result or an API error each set HasError and invoke
        /// failureCallback. When the client is not logged in, neither callback runs and the flags
        /// are left alone.
        /// </summary>
        public void LoadDataFromServer(BaseDataModel dataModel, Action<PlayFabServerResult> successCallback, Action failureCallback, bool force = false)
        {
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                dataModel.WaitingOnAsync = true;
                dataModel.ServerIsAheadOfLocal = false;
                dataModel.HasError = false;
            
                Dictionary<string, Dictionary<string, string>> loadData = dataModel.GenerateLoadData();
            
                string json = JsonConvert.SerializeObject(loadData, Formatting.Indented);
                Debug.LogFormat("LOAD:  {0}", json);
            
                ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "loadSharedGroupData",
                    FunctionParameter = new Dictionary<string, string>()
                    {
                        {sharedGroupIdKey, dataModel.id},
                        {dataGroupsKey, json},
                        {forceSaveKey, force.ToString()}
                    }
                };
            
                PlayFabClientAPI.ExecuteCloudScript(request, (executeResult) =>
                {
                    I.CorrectConnectionIssues();
                
                    PlayFabServerResult pfResult = PlayFabServerResult.ProcessServerResult(executeResult.FunctionResult);
                    if (pfResult.result == PlayFabServerResult.SuccessResultKey && !string.IsNullOrEmpty(pfResult.json))
                    {
                        successCallback?.Invoke(pfResult);
                        dataModel.DataUpdatedCallback?.Invoke(dataModel);
                        dataModel.SaveLocal();
                        foreach (var log in executeResult.Logs)
                        {
                            Debug.LogFormat("\tsuccess:   {0}", log.Message);
                        }
                    }
                    // A plain if rather than else-if: the first branch already excludes this case,
                    // and the chain below matches only non-success keys.
                    if (pfResult.result == PlayFabServerResult.SuccessResultKey && string.IsNullOrEmpty(pfResult.json))
                    {
                        dataModel.HasError = true;
                        string updateStr = $"Update {dataModel.GetType()} server ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"No json passed back in response";
                        Debug.LogWarning(updateStr);
                        failureCallback?.Invoke();
                        foreach (var log in executeResult.Logs)
                        {
                            Debug.LogFormat("\tno json:   {0}", log.Message);
                        }
                    }
                    else if (pfResult.result == PlayFabServerResult.ErrorResultKey)
                    {
                        dataModel.HasError = true;
                        string updateStr = $"Update {dataModel.GetType()} server ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"{pfResult.errorMessage}";
                        Debug.LogWarning(updateStr);
                        failureCallback?.Invoke();
                        foreach (var log in executeResult.Logs)
                        {
                            Debug.LogFormat("\tserver error:   {0}", log.Message);
                        }
                    }
                    else if (pfResult.result == PlayFabServerResult.NullResultKey)
                    {
                        dataModel.HasError = true;

                        string updateStr = $"Update {dataModel.GetType()} null result ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}";
                        Debug.LogWarning(updateStr);
                        failureCallback?.Invoke();
                        foreach (var log in executeResult.Logs)
                        {
                            Debug.LogFormat("\tnull:   {0}", log.Message);
                        }
                    }

                    // On this path the flag is cleared after the callbacks, so code inside them
                    // still sees WaitingOnAsync as true; the API error path clears it before
                    // failureCallback instead.
                    dataModel.WaitingOnAsync = false;
                },
                    (executeError) =>
                    {
                    
                        if (executeError.Error.Equals(PlayFabErrorCode.ServiceUnavailable))
                        {
                            I.RegisterDisconnectedState();
                        }

                        dataModel.HasError = true;
       
                        string updateStr = $"Update {dataModel.GetType()} API ERROR: {Time.time:0.00}" +
                                           $"\r\n" +
                                           $"{dataModel.id}" +
                                           $"\r\n" +
                                           $"{executeError.Error.ToString()}" +
                                           $"\r\n" +
                                           $"{executeError.GenerateErrorReport()}";
                        Debug.LogWarning(updateStr);
                        dataModel.WaitingOnAsync = false;
                        failureCallback?.Invoke();
                    });
            }
        }

        public static string jsonKey = "json";

        /// <summary>
        /// These match the strings bool.ToString produces, as sent for forceSave; falseKey is the
        /// allowDuplicates value sent by AddEntryToList.
        /// </summary>
        public static string trueKey = "True";
        public static string falseKey = "False";
    }
}
