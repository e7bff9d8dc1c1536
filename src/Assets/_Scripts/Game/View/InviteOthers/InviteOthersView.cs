/*
 * Shows a crew's join key and its player names so others can be invited. Present asks the PlayFab
 * cloud script createJoinKey for a key for the current crew id, keeping a message overlay up until
 * the reply arrives, then shows the view and fills both texts. While the view is enabled, a UniRx
 * subscription to additions in the crew's characters collection rebuilds the player list, and
 * OnDisable disposes that subscription. Reset puts placeholder text back.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ZALDELIA.DuskCityCompanion {
    public class InviteOthersView : BaseView {

        public TextMeshProUGUI joinKeyText;
        public TextMeshProUGUI playersText;

        /// <summary>
        /// Handle for the character-added subscription made in OnEnable; it stays null when no crew
        /// was loaded at enable time, which is why OnDisable checks it.
        /// </summary>
        private IDisposable _crewPlayerSubscription;

        /// <summary>
        /// Shape of the cloud script reply; JsonUtility fills the fields whose names match the JSON
        /// keys.
        /// </summary>
        private struct CreateJoinKeyResponse {
            public string joinKey;
            public string sharedGroupId;
        }

        public void Awake() {
            joinKeyText = transform.Find("Frame Image/Join Key Text").GetComponent<TextMeshProUGUI>();
            playersText = transform.Find("Frame Image/Players Frame Image/Players Text").GetComponent<TextMeshProUGUI>();
        }

        private void OnEnable() {
            // Without a loaded crew there is nothing to watch, so no subscription is made.
            if (AppManager.I.CrewData != null) {
                _crewPlayerSubscription = AppManager.I.CrewData.characters.ObserveAdd().Subscribe(evt => {
                    ProcessPlayerNames();
                });
            }
        }

        private void OnDisable() {
            if(_crewPlayerSubscription != null) {
                _crewPlayerSubscription.Dispose();
            }
        }

        public override void Present() {

            // The overlay covers the wait for the cloud script and is hidden in both the success
            // and the error callback.
            GeneralPresenter.I.PresentMessageOverlay("GENERATING JOIN KEY", true, false);

            var request = new ExecuteCloudScriptRequest {
                FunctionName = "createJoinKey",
                FunctionParameter = new Dictionary<string, string> { { "sharedGroupId", AppManager.I.CrewData.id } }
            };

            PlayFabClientAPI.ExecuteCloudScript(request, executeResult => {
                GeneralPresenter.I.HideOverlay();
                GeneralPresenter.I.PresentBackgroundOverlay(false);
                base.Present();
                GeneralPresenter.I.foregroundView.Present();

                // A missing function result gives the text "ERROR" instead of a parse.
                CreateJoinKeyResponse result = executeResult.FunctionResult == null ? new CreateJoinKeyResponse { joinKey = "ERROR" } : JsonUtility.FromJson<CreateJoinKeyResponse>(executeResult.FunctionResult.ToString());
                this.joinKeyText.text = result.joinKey;
                ProcessPlayerNames();

            }, executeError => {
                GeneralPresenter.I.HideOverlay();
                Debug.Log(executeError.GenerateErrorReport());
                // On failure the overlay is hidden and one view is popped at once, and the
                // confirm's OK callback pops again to close the confirm itself.
                ViewStackManager.I.NavigateBack();
                GeneralPresenter.I.PresentConfirmOk("Invite Others Error", executeError.ErrorMessage, () => {
                    ViewStackManager.I.NavigateBack();
                });
            });

        }

        public override void Reset(bool hide = true) {
            joinKeyText.text = "ERROR";
            playersText.text = "ERROR";
            base.Reset(hide);
        }

        private void ProcessPlayerNames() {
            // Rebuilds the text from scratch each call: the parent player first, then each other
            // player, each name followed by a newline; for parent A and others B and C the text is
            // A, B, C on three lines with a trailing newline.
            playersText.text = AppManager.I.CrewData.playerParent.displayNameCD.StringValue + Environment.NewLine;
            foreach (PlayerDataModel pdm in AppManager.I.CrewData.otherPlayers) {
                playersText.text += pdm.displayNameCD.StringValue + Environment.NewLine;
            }
        }

        private void Update() {
            if(Input.GetKeyUp(KeyCode.Alpha1) && !Input.GetKey(KeyCode.LeftShift)) {
                Debug.Log("FAKE ADDING 1 USER");
            } else if(Input.GetKeyUp(KeyCode.Alpha1) && Input.GetKey(KeyCode.LeftShift)) {
                Debug.Log("FAKE REMOVING 1 USER");
            }
        }

    }

}
