/*
 * Collects a username and password, hands them to AppManager.Login and pops this view; if either
 * field is empty it shows an Incomplete confirm instead. Buttons and tab order are wired in Awake,
 * the Enter callback in OnEnable, and Reset clears only the password.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace ZALDELIA.DuskCityCompanion {
    public class LoginView : BaseView {

        public TMP_InputField usernameInputField;
        public TMP_InputField passwordInputField;
        public Button cancelButton;
        public Button okButton;
        public Button forgotButton;

        public void Awake() {
            usernameInputField = transform.Find("Frame Image/Username InputField").GetComponent<TMP_InputField>();
            passwordInputField = transform.Find("Frame Image/Password InputField").GetComponent<TMP_InputField>();
            cancelButton = transform.Find("Frame Image/Cancel Button").GetComponent<Button>();
            okButton = transform.Find("Frame Image/Ok Button").GetComponent<Button>();
            forgotButton = transform.Find("Frame Image/Forgot Button").GetComponent<Button>();

            cancelButton.onClick.SetListener(() => { ViewStackManager.I.NavigateBack(); });
            okButton.onClick.SetListener(() => { Submit(); });

            // Tab order runs username then password.
            tabGameObjects = new List<GameObject>();
            tabGameObjects.Add(usernameInputField.gameObject);
            tabGameObjects.Add(passwordInputField.gameObject);
        }

        private void OnEnable() {
            // Paired with the removal in OnDisable so Submit is registered once per enable.
            enterPressedCallback += Submit;
        }

        private void OnDisable() {
            enterPressedCallback -= Submit;
        }

        private void Submit() {
            // Both fields must be non-empty; text made only of spaces still passes this check.
            if (!string.IsNullOrEmpty(usernameInputField.text) && !string.IsNullOrEmpty(passwordInputField.text)) {
                AppManager.I.Login(usernameInputField.text, passwordInputField.text);
                ViewStackManager.I.NavigateBack(); // Cancel login view	
            } else {
                GeneralPresenter.I.PresentConfirmOk("Incomplete", "Please fill in both username & password.", () => { // Close this confirm	
                    ViewStackManager.I.NavigateBack();
                });
            }
        }

        /// <summary>
        /// The username is kept between visits; any exception from clearing the password is
        /// swallowed so base.Reset still runs.
        /// </summary>
        public override void Reset(bool hide = true) {
            try {
                passwordInputField.text = string.Empty;
            } catch { }
            base.Reset(hide);
        }
    }

}
