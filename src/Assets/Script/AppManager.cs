/*
 * Acts as the app's singleton entry point. At startup it restores the player, crews, characters
 * and NPC instances from JSON files under the persistent data path; when no player file exists it
 * builds a player from GUIDs kept in PlayerPrefs instead, and then it shows the game type choice.
 * Account creation and login both go through BasePlayfabServerManager and both finish in
 * CRHandlePostLogin, which fetches any crews and characters that are not yet loaded. Each server
 * connection event runs CRServerConnectedHandler, which retries saves that failed earlier. The
 * current crew, character and NPC selections live in shared properties that the Create methods
 * read and set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Networking;
using PlayFab;
using PlayFab.ClientModels;

namespace ZALDELIA.DuskCityCompanion
{
	public class AppManager : BaseAppManager
	{
		/// <summary>
		/// Set by the first AppManager whose Awake runs; a later instance does not replace it.
		/// </summary>
		private static AppManager _instance;
		public static AppManager I { get { return _instance; } }

        /// <summary>
        /// Copied into PlayFabSettings.TitleId at the top of Start.
        /// </summary>
        private static string playFabTitleId = "YOUR_PLAYFAB_TITLE_ID";

		/// <summary>
		/// Current selections shared between views: CreateCharacter reads CrewData, and
		/// CreateNPCInstance reads CrewData and NPCData, so callers must set them first.
		/// </summary>
		public PlayerDataModel PlayerData { get; set; }
		public CrewDataModel CrewData { get; set; }
		public CharacterDataModel CharacterData { get; set; }
		public QuirkDataModel QuirkData { get; set; }
		public NPCDataModel NPCData { get; set; }
		public NPCInstanceDataModel NPCInstanceData { get; set; }

        private bool _log = true;

        /// <summary>
        /// Has no initializer, so it is 0, which no other view type id here uses (they run from 1
        /// to 21).
        /// </summary>
        public static int ViewTypeGeneral;

        public static int ViewTypeGameTypeChoice = 14;

        public static int ViewTypeCrewList = 1;
        public static int ViewTypeOverlay = 2;
		public static int ViewTypeConfirm = 3;
		public static int ViewTypeCreateAccount = 4;
		public static int ViewTypeLogin = 5;
        public static int ViewTypeEditText = 6;
        public static int ViewTypeMenu = 7;
        public static int ViewTypeCrew = 8;
        public static int ViewTypeCharacter = 9;
		public static int ViewTypeCartelList = 10;
		public static int ViewTypeCartel = 11;
		public static int ViewTypeSpecialtyList = 12;
		public static int ViewTypeSpecialty = 13;
		public static int ViewTypeInviteOthers = 15;
		public static int ViewTypeJoinCrew = 16;
		public static int ViewTypeQuirkList = 17;
		public static int ViewTypeQuirk = 18;
		public static int ViewTypeJudge = 19;
        public static int ViewTypeNPCList = 20;
        public static int ViewTypeNPCInstance = 21;

        public static string SupportEmailAddress = "services@publisher.example";
        /// <summary>
        /// Combined with ver to form the PlayerPrefs key that Awake checks, e.g.
        /// ZALDELIA_DCC_VER_1.
        /// </summary>
        public static string VerPrefName = "ZALDELIA_DCC_VER_";
        private const string ver = "1";

        public QuirkDatabase quirkDatabase;
        public NPCDatabase npcDatabase;
        
        public GameType gameType;
        public DisplayType displayType;
        public List<Sprite> backgroundSprites;

        private float _loginStartTime;
        private Coroutine _loginOverlayCoroutine;

        public ClientData CurrentQuirkCD { get; set; }

		public AppManager()
		{
			
		}

		/// <summary>
		/// Lets a desktop build switch its window size at runtime: Ctrl+Shift+1, 2 or 3 stores a
		/// height in PlayerPrefs, and the stored height is applied on every frame.
		/// </summary>
		private void Update()
        {
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.Alpha1))
            {
                PlayerPrefs.SetInt("TEMPRESHEIGHT", 660);
                PlayerPrefs.Save();
            }

            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.Alpha2))
            {
                PlayerPrefs.SetInt("TEMPRESHEIGHT", 740);
                PlayerPrefs.Save();
            }

            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyUp(KeyCode.Alpha3))
            {
                PlayerPrefs.SetInt("TEMPRESHEIGHT", 1020);
                PlayerPrefs.Save();
            }

            // The height defaults to 660 when nothing is stored. The width keeps a 9:16 portrait
            // ratio: 660 gives 371.25, which truncates to 371, and 1020 gives 573.75, which
            // truncates to 573.
            float height = PlayerPrefs.GetInt("TEMPRESHEIGHT", 660);
            float width = height * (9f / 16f);

            int intwidth = (int)width;
            int intheight = (int)height;

            // Only standalone macOS and Windows players outside the editor resize. The height
            // comparison keeps SetResolution from being called on every frame once the size
            // matches.
            if (!Application.isEditor && (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer))
            {
                if (Screen.height != intheight)
                {
                    Screen.SetResolution(intwidth, intheight, false);
                }
            }
        }
        
        public void Awake()
        {
            base.Awake();
            
            // Keeps the first instance as the singleton.
            if (_instance == null)
            {
                _instance = this;
            }

            // Runs once for each value of ver, because the key is then set to 1 and later launches
            // skip this branch.
            if (PlayerPrefs.GetInt(VerPrefName + ver, 0) == 0)
            {
                Debug.LogWarning("FORCE DELETING ALL PREFS AND FILES BECAUSE OF DEV VERSION CHANGE");
                PlayerPrefs.SetInt(VerPrefName + ver, 1);
                PlayerPrefs.Save();
            }
            
            Application.targetFrameRate = 60;
        }
        
        public override IEnumerator Start()
        {
            PlayFabSettings.TitleId = playFabTitleId;
            
            GeneralPresenter.I.InitializeViews();
            
            GeneralPresenter.I.PresentMessageOverlay("LOADING", true);

            // Waits for the base class startup to finish before any saved data is read.
            yield return StartCoroutine(base.Start());

            // Every model file sits flat in this folder, named by its id; the player file uses
            // BaseDataModel.playerDataFileName.
            string localDataRoot = Path.Combine(Application.persistentDataPath, "data");

            string playerDataFilePath = Path.Combine(localDataRoot, BaseDataModel.playerDataFileName);
            if (File.Exists(playerDataFilePath))
            {
                PlayerData = PlayerDataModel.GenerateDataModelFromFile(playerDataFilePath);

                // Crews load in the order of the player's id list. A crew whose file yields null
                // is skipped, along with its characters and NPC instances.
                foreach (string crewId in PlayerData.crewIdsCD.ListStringValue)
                {
                    string crewDataFilePath = Path.Combine(localDataRoot, crewId);
                    var crewData = CrewDataModel.GenerateDataModelFromFile(crewDataFilePath, PlayerData);
                    if (crewData != null)
                    {
                        PlayerData.crews.Add(crewData);
                        foreach (string characterId in crewData.characterIdsCD.ListStringValue)
                        {
                            string characterDataFilePath = Path.Combine(localDataRoot, characterId);
                            var characterData = CharacterDataModel.GenerateDataModelFromFile(characterDataFilePath, PlayerData, crewData);
                            if (characterData != null)
                            {
                                crewData.characters.Add(characterData);
                            }
                            // Yields one frame per record, so loading a large save spreads across
                            // frames.
                            yield return null;
                        }

                        foreach (string npcInstanceId in crewData.npcInstanceIdsCD.ListStringValue)
                        {
                            string npcInstanceDataFilePath = Path.Combine(localDataRoot, npcInstanceId);
                            var npcInstanceData = NPCInstanceDataModel.GenerateDataModelFromFile(npcInstanceDataFilePath, PlayerData, crewData);
                            if (npcInstanceData != null)
                            {
                                crewData.npcInstances.Add(npcInstanceData);
                            }
                            yield return null;
                        }

                        yield return null;
                    }
                }
                yield return null;
            }
            else
            {
                // With no local player file, the GUIDs stored in PlayerPrefs are reused, or
                // created on the first run, so the same offline identity is kept across restarts.
                string proxyPlayFabID = PlayerPrefs.GetString(BasePlayfabServerManager.ProxyPlayFabID, string.Empty);
                if (string.IsNullOrEmpty(proxyPlayFabID))
                {
                    proxyPlayFabID = System.Guid.NewGuid().ToString();
                    PlayerPrefs.SetString(BasePlayfabServerManager.ProxyPlayFabID, proxyPlayFabID);
                    PlayerPrefs.Save();
                }
                
                string proxyUserName = PlayerPrefs.GetString(BasePlayfabServerManager.ProxyUserName, string.Empty);
                if (string.IsNullOrEmpty(proxyUserName))
                {
                    proxyUserName = System.Guid.NewGuid().ToString();
                    PlayerPrefs.SetString(BasePlayfabServerManager.ProxyUserName, proxyUserName);
                    PlayerPrefs.Save();
                }                

                PlayerData = new PlayerDataModel(proxyPlayFabID, proxyUserName);
            }
            
            yield return new WaitForSeconds(1f);
            
            startupComplete = false;

            Debug.LogFormat("NOW:  {0}", System.DateTime.Now.ToString("yyyy-MM-dd"));
            
            // From here on, each server connection event triggers the retry of failed saves.
            BasePlayfabServerManager.I.ServerConnectedCallback += ServerConnectedHandler;
            
            GeneralPresenter.I.HideOverlay();
            // Clears the navigation history before the game type choice is presented.
            ViewStackManager.I.ViewStack.Clear();
            
            GeneralPresenter.I.PresentGameTypeChoice();

            GeneralPresenter.I.backgroundView.AnimateIn();
        }

        /// <summary>
        /// Stops the previous retry run if one is passed in, so two runs don't save at the same
        /// time. The new handle is stored on the server manager so that the next event can stop it.
        /// </summary>
        private void ServerConnectedHandler(Coroutine serverConnectedCoroutine)
        {
            if (serverConnectedCoroutine != null)
            {
                StopCoroutine(serverConnectedCoroutine);
            }
            BasePlayfabServerManager.I.ServerConnectedCoroutine = StartCoroutine(CRServerConnectedHandler());
        }

        /// <summary>
        /// Retries saves that failed earlier: the player first, then each crew followed by its
        /// characters. For each model with FailedSave, it first checks the server copy. If that
        /// check errors, the whole retry stops. If the server is ahead, the local save is skipped.
        /// Otherwise the model is saved, and a FailedConnection result stops the whole retry,
        /// leaving later models for the next connection.
        /// </summary>
        private IEnumerator CRServerConnectedHandler()
        {
            if (I.PlayerData != null && I.PlayerData.FailedSave)
            {
                I.PlayerData.CheckIfModified();
                
                // Holds here until the asynchronous modification check has finished.
                yield return new WaitWhile(() => I.PlayerData.WaitingOnAsync);

                if (I.PlayerData.HasError)
                {
                    yield break;
                }

                if (!I.PlayerData.ServerIsAheadOfLocal)
                {
                    I.PlayerData.Save(force: false);

                    yield return new WaitWhile(() => I.PlayerData.IsAsyncSaving);

                    if (I.PlayerData.LastSaveResult == BaseDataModel.SaveResult.FailedConnection)
                    {
                        yield break;
                    }
                }
            }

            if (I.PlayerData != null)
            {
                // Crews are visited even when the player had no failed save; only crews and
                // characters flagged with FailedSave are checked.
                foreach (var crewDM in I.PlayerData.crews)
                {
                    if (crewDM.FailedSave)
                    {
                        crewDM.CheckIfModified();

                        yield return new WaitWhile(() => crewDM.WaitingOnAsync);

                        if (crewDM.HasError)
                        {
                            yield break;
                        }

                        if (!crewDM.ServerIsAheadOfLocal)
                        {
                            crewDM.Save(force: false);

                            yield return new WaitWhile(() => crewDM.IsAsyncSaving);

                            if (crewDM.LastSaveResult == BaseDataModel.SaveResult.FailedConnection)
                            {
                                yield break;
                            }
                        }
                    }

                    foreach (var charDM in crewDM.characters)
                    {
                        if (charDM.FailedSave)
                        {
                            charDM.CheckIfModified();
                            
                            yield return new WaitWhile(() => charDM.WaitingOnAsync);

                            if (charDM.HasError)
                            {
                                yield break;
                            }

                            if (!charDM.ServerIsAheadOfLocal)
                            {
                                charDM.Save(force: false);

                                yield return new WaitWhile(() => charDM.IsAsyncSaving);

                                if (charDM.LastSaveResult == BaseDataModel.SaveResult.FailedConnection)
                                {
                                    yield break;
                                }
                            }
                        }
                    }
                }
            }
        }
		
		/// <summary>
		/// Registers a new account. On success, the player model is built from the returned ids,
		/// saved as a new record and then synced through HandlePostLogin.
		/// </summary>
		public void CreateAccount(string email, string username, string password)
		{
            GeneralPresenter.I.PresentMessageOverlay("CREATING ACCOUNT");

            BasePlayfabServerManager.I.CreateAccountWithCredentials(
            email,
            username,
            password,
            result => {

                I.PlayerData = new PlayerDataModel(result.PlayFabId, result.Username);
                I.PlayerData.Save(isNew: true);
                HandlePostLogin();
            },
            error => {
                GeneralPresenter.I.HideOverlay();
                // ServiceUnavailable gets a connection message and any other error gets a generic
                // one; dismissing either message navigates back.
                if (error.Error == PlayFabErrorCode.ServiceUnavailable)
                {
                    GeneralPresenter.I.PresentConfirmOk(
                                "No Connection",
                                "We can't connect to the server. Please check your internet connection and try again.",
                                delegate
                    {
                        ViewStackManager.I.NavigateBack();
                    });
                }
                else
                {
                    GeneralPresenter.I.PresentConfirmOk("Create Account Error", "There was an unknown error with account creation.", delegate {
                        ViewStackManager.I.NavigateBack();
                    });
                }

            });
		}

        public void Login(string username, string password)
        {
            GeneralPresenter.I.PresentMessageOverlay("LOGGING IN");

            BasePlayfabServerManager.I.LoginWithCredentials(
            username,
            password,
            result =>
            {
                // Unlike in CreateAccount, the model is loaded from the server rather than saved
                // as new; CRHandlePostLogin waits for that load through IsPopulating.
                I.PlayerData = new PlayerDataModel(result.PlayFabId, result.InfoResultPayload.AccountInfo.Username);
                I.PlayerData.LoadAsync();
                HandlePostLogin();
            },
            error =>
            {                
                GeneralPresenter.I.HideOverlay();
                // Stamps the report with the time since startup to two decimals, e.g. Login ERROR:
                // 12.34, and logs it only when _log is true.
                string fullerr = string.Format("Login ERROR: {0:0.00}\r\n{1}", Time.time, error.GenerateErrorReport());
                if (_log) Debug.LogWarningFormat("{0}", fullerr);

                if (error.Error == PlayFabErrorCode.ServiceUnavailable)
                {
                    GeneralPresenter.I.PresentConfirmOk(
                                "No Connection",
                                "We can't connect to the server. Please check your internet connection and try again.",
                                delegate
                    {
                        ViewStackManager.I.NavigateBack();
                    });
                }
                else if (error.Error == PlayFabErrorCode.InvalidUsernameOrPassword)
                {
                    GeneralPresenter.I.PresentConfirmOk(
                                "Login Error",
                                "The Username or Password was incorrect. Please try again.\r\n\r\nIf this perists use <b>Forgot Password</b> to reset the password on your account.",
                                delegate
                    {
                        ViewStackManager.I.NavigateBack();
                    });
                }
                else
                {
                    GeneralPresenter.I.PresentConfirmOk("Login Error", "There was an unknown error with login.", delegate {
                        ViewStackManager.I.NavigateBack();
                    });
                }
            });
        }

        /// <summary>
        /// A repeated login stops the earlier post-login coroutine before starting a new one.
        /// </summary>
        private void HandlePostLogin()
        {
            if (_loginOverlayCoroutine != null)
            {
                StopCoroutine(_loginOverlayCoroutine);
            }
            _loginOverlayCoroutine = StartCoroutine(CRHandlePostLogin());
        }
        
        /// <summary>
        /// Brings the logged-in player's crews and characters into memory. When the client is
        /// signed in to PlayFab, it waits for the player load and, unless that load errored, runs
        /// the server diff. Each crew id with no loaded crew is then fetched from the server, and
        /// so is each missing character. The first crew or character that errors ends the loops.
        /// Errors are only logged, and the game type choice is shown either way.
        /// </summary>
        private IEnumerator CRHandlePostLogin()
        {
            bool playerError = false;

            if (I.PlayerData != null && PlayFabClientAPI.IsClientLoggedIn())
            {
                GeneralPresenter.I.PresentMessageOverlay("SYNCING TO SERVER");

                yield return new WaitWhile(() => I.PlayerData.IsPopulating());

                if (I.PlayerData.HasError)
                {
                    playerError = true;
                }
                else
                {
                    yield return StartCoroutine(BasePlayfabServerManager.I.CRGetServerDiff());
                }
            }

            bool crewError = false;
            bool characterError = false;

            if (I.PlayerData != null)
            {
                foreach (string crewId in I.PlayerData.crewIdsCD.ListStringValue)
                {
                    CrewDataModel newCrewData = null;

                    try
                    {
                        // First throws when no crew matches; the empty catch leaves the value
                        // null, so the crew is fetched instead.
                        newCrewData = I.PlayerData.crews.First(cdm => cdm.id == crewId);
                    }
                    catch { }

                    if (newCrewData == null)
                    {
                        newCrewData = CrewDataModel.GenerateDataModelFromServer(crewId, I.PlayerData);
                        yield return new WaitWhile(() => newCrewData.IsPopulating());
                        crewError = newCrewData.HasError;
                        // A crew that errored is not added, and its characters are not visited.
                        if (crewError) break;
                        I.PlayerData.crews.Add(newCrewData);
                    }

                    foreach (string characterId in newCrewData.characterIdsCD.ListStringValue)
                    {
                        CharacterDataModel newCharacterData = null;

                        try
                        {
                            newCharacterData = newCrewData.characters.First(cdm => cdm.id == characterId);
                        }
                        catch { }

                        if (newCharacterData == null)
                        {
                            newCharacterData = CharacterDataModel.GenerateDataModelFromServer(characterId, I.PlayerData, newCrewData);
                            yield return new WaitWhile(() => newCharacterData.IsPopulating());
                            characterError = newCharacterData.HasError;
                            if (characterError) break;
                            newCrewData.characters.Add(newCharacterData);
                        }
                    }

                    // Carries a character error out of the crew loop as well.
                    if (characterError) break;
                }
            }

            if (playerError)
            {
                Debug.LogError("ERRORS IN PLAYER LOADING");
            }

            if (crewError)
            {
                Debug.LogError("ERRORS IN CREW LOADING");
            }

            if (characterError)
            {
                Debug.LogError("ERRORS IN CHARACTER LOADING");
            }

            GeneralPresenter.I.HideOverlay();
            ViewStackManager.I.ViewStack.Clear();

            GeneralPresenter.I.PresentGameTypeChoice();

            GeneralPresenter.I.backgroundView.AnimateIn();
        }

        /// <summary>
        /// Creates a crew under a fresh GUID, makes it the current CrewData and opens its screen;
        /// AddCrewWithId saves both the crew and the player.
        /// </summary>
        public void CreateCrew()
        {
            GeneralPresenter.I.PresentMessageOverlay("CREATING CREW");

            string crewId = System.Guid.NewGuid().ToString();
            
            GeneralPresenter.I.HideOverlay();
            
            I.CrewData = I.PlayerData.AddCrewWithId(crewId);

            GeneralPresenter.I.PresentCrewScreen();
        }


        /// <summary>
        /// Requires CrewData to be set; the new character becomes the current CharacterData.
        /// </summary>
        public void CreateCharacter()
        {
            string newCharacterId = System.Guid.NewGuid().ToString();

            I.CharacterData = I.CrewData.AddCharacterWithId(newCharacterId);

            GeneralPresenter.I.PresentCharacterScreen();
        }

        /// <summary>
        /// Requires both CrewData and NPCData; the instance refers to the NPC by its id, and
        /// NPCData is cleared afterwards.
        /// </summary>
        public void CreateNPCInstance()
        {
            string newNPCInstanceId = System.Guid.NewGuid().ToString();
            I.CrewData.AddNPCInstanceWithId(newNPCInstanceId, I.NPCData.id);
            I.NPCData = null;
        }
    }
}
