/*
 * Modal confirmation dialog that finds its child widgets once in Awake and adds itself to the UI
 * manager's helper list. InitializeConfirm is called for each use: it sizes the button row from
 * the UI manager's current size, fills the title and a message capped at 2000 characters, forces
 * layout, then shows the buttons for the chosen ConfirmType and routes their clicks to the yes and
 * no actions, falling back to NavigateBack where none is given. The Yes and No labels can be
 * replaced by a string or a sprite. Reset clears the message and every button listener before the
 * base reset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ZALDELIA.DuskCityCompanion;

namespace ZALDELIA
{
    public class ConfirmView : BaseView, IUIHelper
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI messageText;
        public RectTransform nullRow;
        public Button cancelButton;
        public Button noButton;
        public Button yesButton;
        public Button okButton;
        public TextMeshProUGUI noText;
        public Image noImage;
        public TextMeshProUGUI yesText;
        public Image yesImage;

        private HorizontalLayoutGroup _panelGroup;

        public void Awake()
        {
            titleText = transform.Find("Panel image/Title text").GetComponent<TextMeshProUGUI>();
            messageText = transform.Find("Panel image/Message text").GetComponent<TextMeshProUGUI>();
            nullRow = transform.Find("Panel image/Row null").GetComponent<RectTransform>();
            cancelButton = transform.Find("Panel image/Row null/Cancel button").GetComponent<Button>();
            noButton = transform.Find("Panel image/Row null/No button").GetComponent<Button>();
            yesButton = transform.Find("Panel image/Row null/Yes button").GetComponent<Button>();
            okButton = transform.Find("Panel image/Row null/Ok button").GetComponent<Button>();
            noText = transform.Find("Panel image/Row null/No button/Text").GetComponent<TextMeshProUGUI>();
            noImage = transform.Find("Panel image/Row null/No button/Image").GetComponent<Image>();
            yesText = transform.Find("Panel image/Row null/Yes button/Text").GetComponent<TextMeshProUGUI>();
            yesImage = transform.Find("Panel image/Row null/Yes button/Image").GetComponent<Image>();

            UIManager.I.uiHelpers.Add(this);
        }

        /// <summary>
        /// Sets the height of the button row; InitializeConfirm calls it with UIManager.I.uiSize on
        /// each use.
        /// </summary>
        public void SetSize(int size)
        {
            nullRow.SetHeight(size);
        }

        public void InitializeConfirm(BasePresenter inPresenter, ConfirmType confirmType, string title, string message, System.Action<object[]> yesAction = null, System.Action<object[]> noAction = null, object yesOverride = null, object noOverride = null)
        {
            Initialize(inPresenter);

            SetSize(UIManager.I.uiSize);

            // A missing action defaults to dismissing the dialog, so every visible Yes, No or Ok
            // button closes it even when the caller supplies nothing.
            if(yesAction == null)
            {
                yesAction = delegate (object[] passedArgs)
                {
                    ViewStackManager.I.NavigateBack();
                };
            }

            if(noAction == null)
            {
                noAction = delegate (object[] passedArgs)
                {
                    ViewStackManager.I.NavigateBack();
                };
            }

            titleText.text = title;

            // Messages are clipped to their first 2000 characters, for example a 2500-character
            // message shows characters 0 to 1999.
            if (message.Length > 2000)
            {
                messageText.text = message.Substring(0, 2000);
            }
            else
            {
                messageText.text = message;
            }
            // The text mesh and then the panel layout are rebuilt immediately so the panel's size
            // matches the new text within this call instead of on a later layout pass.
            messageText.ForceMeshUpdate();

            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Panel image").RectTransform());

            // YesNo shows No and Yes; YesNoCancel adds Cancel; OkCancel shows Cancel and Ok; Ok
            // shows only Ok. Cancel only navigates back and Ok runs yesAction. Any other
            // ConfirmType leaves button visibility and listeners unchanged.
            if (confirmType == ConfirmType.YesNo)
            {
                cancelButton.gameObject.SetActive(false);
                noButton.gameObject.SetActive(true);
                yesButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(false);

                noButton.onClick.SetListener(delegate
                {
                    // Every action here is invoked with a null argument array.
                    noAction(null);
                });

                yesButton.onClick.SetListener(delegate
                {
                    yesAction(null);
                });
            }
            else if (confirmType == ConfirmType.YesNoCancel)
            {
                cancelButton.gameObject.SetActive(true);
                noButton.gameObject.SetActive(true);
                yesButton.gameObject.SetActive(true);
                okButton.gameObject.SetActive(false);

                cancelButton.onClick.SetListener(delegate
                {
                    ViewStackManager.I.NavigateBack();
                });

                noButton.onClick.SetListener(delegate
                {
                    noAction(null);
                });

                yesButton.onClick.SetListener(delegate
                {
                    yesAction(null);
                });
            }
            else if (confirmType == ConfirmType.OkCancel)
            {
                cancelButton.gameObject.SetActive(true);
                noButton.gameObject.SetActive(false);
                yesButton.gameObject.SetActive(false);
                okButton.gameObject.SetActive(true);

                cancelButton.onClick.SetListener(delegate
                {
                   ViewStackManager.I.NavigateBack();
                });

                okButton.onClick.SetListener(delegate
                {
                    yesAction(null);
                });
            }
            else if (confirmType == ConfirmType.Ok)
            {
                cancelButton.gameObject.SetActive(false);
                noButton.gameObject.SetActive(false);
                yesButton.gameObject.SetActive(false);
                okButton.gameObject.SetActive(true);

                okButton.onClick.SetListener(delegate
                {
                     yesAction(null);
                });
            }
            
            // A string override replaces the Yes label, a Sprite swaps the label for an image, and
            // anything else, null included, restores the default "Yes" text; the No button follows
            // the same rules below.
            if(yesOverride is string)
            {
                yesImage.gameObject.SetActive(false);
                yesText.gameObject.SetActive(true);
                yesText.text = yesOverride as string;
            }
            else if(yesOverride is Sprite)
            {
                yesText.gameObject.SetActive(false);
                yesImage.gameObject.SetActive(true);
                yesImage.sprite = yesOverride as Sprite;
            }
            else
            {
                yesImage.gameObject.SetActive(false);
                yesText.gameObject.SetActive(true);
                yesText.text = "Yes";
            }

            if (noOverride is string)
            {
                noImage.gameObject.SetActive(false);
                noText.gameObject.SetActive(true);
                noText.text = noOverride as string;
            }
            else if (noOverride is Sprite)
            {
                noText.gameObject.SetActive(false);
                noImage.gameObject.SetActive(true);
                noImage.sprite = noOverride as Sprite;
            }
            else
            {
                noImage.gameObject.SetActive(false);
                noText.gameObject.SetActive(true);
                noText.text = "No";
            }
        }

        /// <summary>
        /// Removing all listeners drops the delegates that captured this use's actions, so a reused
        /// dialog cannot fire a previous caller's callbacks before InitializeConfirm installs new
        /// ones.
        /// </summary>
        public override void Reset(bool hide = true)
        {
            messageText.text = string.Empty;
            cancelButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            yesButton.onClick.RemoveAllListeners();
            okButton.onClick.RemoveAllListeners();

            base.Reset(hide);
        }
    }
}
