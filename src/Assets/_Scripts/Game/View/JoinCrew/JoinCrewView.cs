/*
 * Lets the player join an existing crew by typing a join key. Submit, reached from the button or
 * the Enter callback, sends the key to the PlayFab cloud script addPlayerWithJoinKey. A SUCCESS
 * result starts a coroutine that loads the crew and each of its characters from the server, saves
 * them, links the crew into the player's data and then pops this view. OnEnable and OnDisable add
 * and remove Submit on the base view's Enter callback as a pair, and only one finishing coroutine
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

namespace ZALDELIA.DuskCityCompanion {
    public class JoinCrewView : BaseView {

        public TMP_InputField joinKeyInputField;
        public Button joinButton;

        /// <summary>
        /// The running CRFinishJoinCrew coroutine, kept so a second successful submit can stop the
        /// first before starting another.
        /// </summary>
        private Coroutine _finishJoin;

        private struct AddPlayerWithJoinKeyResponse {
            public string result;
            public string sharedGroupId;
        }

        public void Awake() {
            joinKeyInputField = transform.Find("Frame Image/Join Key InputField").GetComponent<TMP_InputField>();
            joinButton = transform.Find("Frame Image/Join Button").GetComponent<Button>();

            // Tab order holds only the key field.
            tabGameObjects = new List<GameObject>();
            tabGameObjects.Add(joinKeyInputField.gameObject);

            joinButton.onClick.AddListener(() => { Submit(); });
        }

        private void OnEnable() {
            // Removed again in OnDisable, so repeated enable cycles do not stack duplicate Submit
            // handlers.
            enterPressedCallback += Submit;
        }

        private void OnDisable() {
            enterPressedCallback -= Submit;
        }

        public override void Reset(bool hide = true) {
            joinKeyInputField.text = string.Empty;
            base.Reset(hide);
        }

        private void Submit() {

            // The field text is sent as typed, with no empty check here.
            string joinKey = joinKeyInputField.text;

            var request = new ExecuteCloudScriptRequest {
                FunctionName = "addPlayerWithJoinKey",
                FunctionParameter = new Dictionary<string, string> { { "joinKey", joinKey } }
            };

            PlayFabClientAPI.ExecuteCloudScript(request, executeResult => {

                // Only Info-level cloud script log lines are echoed to the Unity console.
                foreach (LogStatement log in executeResult.Logs) {
                    if (log.Level == "Info") {
                        Debug.LogFormat("\t\tLOG:  {0}", log.Message);
                    }
                }

                GeneralPresenter.I.HideOverlay();
                GeneralPresenter.I.PresentBackgroundOverlay(false);
                base.Present();
                GeneralPresenter.I.foregroundView.Present();

                // A null function result yields a default struct whose result is null, so it falls
                // into the not-found branch below.
                AddPlayerWithJoinKeyResponse addPlayerWithJoinKeyResponse = executeResult.FunctionResult == null ? default : JsonUtility.FromJson<AddPlayerWithJoinKeyResponse>(executeResult.FunctionResult.ToString());
                if(addPlayerWithJoinKeyResponse.result == "SUCCESS") {

                    string sharedGroupId = addPlayerWithJoinKeyResponse.sharedGroupId;
                    if(_finishJoin != null) {
                        StopCoroutine(_finishJoin);
                    }
                    _finishJoin = StartCoroutine(CRFinishJoinCrew(sharedGroupId));

                } else {
                    Debug.LogFormat("NO GROUP FOUND: " + Time.time);
                }

            }, executeError => {
                GeneralPresenter.I.HideOverlay(); 
                Debug.Log(executeError.GenerateErrorReport());
                GeneralPresenter.I.PresentConfirmOk("Join Crew Error", executeError.ErrorMessage, () => {
                    ViewStackManager.I.NavigateBack();
                });
            });

        }

        /// <summary>
        /// Steps run in order: the crew must finish populating before it is saved and linked into
        /// the player data, and the player data is saved before characters are fetched. Characters
        /// are then fetched one at a time, each waited on, saved and added to the crew's characters
        /// collection.
        /// </summary>
        private IEnumerator CRFinishJoinCrew(string crewId) {

            CrewDataModel newCrew = CrewDataModel.GenerateDataModelFromServer(crewId, AppManager.I.PlayerData);
            yield return new WaitWhile(() => { return newCrew.IsPopulating(); });
            newCrew.Save();

            AppManager.I.PlayerData.crewIdsCD.ListStringValue.Add(crewId);
            AppManager.I.PlayerData.crews.Add(newCrew);
            AppManager.I.PlayerData.Save();

            Debug.LogFormat("CHARS:  {0}", newCrew.characterIdsCD.ListStringValue.Count);

            // Iterates over an array copy of the id list, so changes to the list during the waits
            // do not disturb the loop.
            foreach (string characterId in newCrew.characterIdsCD.ListStringValue.ToArray()) {
                CharacterDataModel newCharacter = CharacterDataModel.GenerateDataModelFromServer(characterId, AppManager.I.PlayerData, newCrew);
                yield return new WaitWhile(() => { return newCharacter.IsPopulating(); });
                newCharacter.Save();

                Debug.LogFormat("\tFOUND:  {0}", newCharacter.displayNameCD.StringValue);

                newCrew.characters.Add(newCharacter);
            }

            // Leaves the join view only after every character has been loaded.
            ViewStackManager.I.NavigateBack();

        }
    }

}
