/*
 * Runs a form that collects an email, username and password for a new account. Awake finds the
 * fields and buttons under "Frame Image", wires Cancel and OK, and builds the inherited tab list.
 * While the view is enabled, the inherited Enter callback also calls Submit. Submit passes the
 * three values to AppManager and navigates back, or shows a warning if any field is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
    public class CreateAccountView : BaseView
    {
        public TMP_InputField emailInputField;
        public TMP_InputField usernameInputField;
        public TMP_InputField passwordInputField;
        public Button cancelButton;
        public Button okButton;

        public void Awake()
        {
            emailInputField = transform.Find("Frame Image/Email InputField").GetComponent<TMP_InputField>();
            usernameInputField = transform.Find("Frame Image/Username InputField").GetComponent<TMP_InputField>();
            passwordInputField = transform.Find("Frame Image/Password InputField").GetComponent<TMP_InputField>();
            cancelButton = transform.Find("Frame Image/Cancel Button").GetComponent<Button>();
            okButton = transform.Find("Frame Image/Ok Button").GetComponent<Button>();

            cancelButton.onClick.SetListener(() => { ViewStackManager.I.NavigateBack(); });
            okButton.onClick.SetListener(() => { Submit(); });
 
            tabGameObjects = new List<GameObject>();
            tabGameObjects.Add(emailInputField.gameObject);
            tabGameObjects.Add(usernameInputField.gameObject);
            tabGameObjects.Add(passwordInputField.gameObject);
        }

        void OnEnable()
        {
            // Adding the handler here and removing it in OnDisable keeps Submit attached once per
            // activation, so re-enabling never stacks duplicate calls.
            enterPressedCallback += Submit;
        }

        void OnDisable()
        {
            enterPressedCallback -= Submit;
        }

        private void Submit()
        {
            // Only null or empty text fails this check; a field holding just spaces passes.
            if (!string.IsNullOrEmpty(emailInputField.text) && !string.IsNullOrEmpty(usernameInputField.text) && !string.IsNullOrEmpty(passwordInputField.text))
            {
                AppManager.I.CreateAccount(emailInputField.text, usernameInputField.text, passwordInputField.text);
                ViewStackManager.I.NavigateBack();
            }
            else
            {
                GeneralPresenter.I.PresentConfirmOk("Incomplete", "Please fill in email, username, and password.", () => 
                {
                    ViewStackManager.I.NavigateBack();
                });
            }
        }

        public override void Reset(bool hide = true)
        {
            try
            {
                // Only the password is cleared, so email and username survive the next showing;
                // the catch lets base.Reset run even if this assignment throws.
                passwordInputField.text = string.Empty;
            }
            catch { }

            base.Reset(hide);
        }
    }
}
