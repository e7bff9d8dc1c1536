/*
 * A modal prompt panel that reuses three fixed button slots for OK, Yes/No or Cancel/No/Yes
 * choices. Awake looks up the title, message and button components by their child paths, so it
 * must run before any Present method is called. Each Present method first calls the base Present,
 * then fills in the title and message, shows only as many slots as it needs, labels them and
 * attaches the caller's callbacks with SetListener.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
    public class ConfirmView : BaseView
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI messageText;
        public Button button1;
        public TextMeshProUGUI button1Text;
        public Button button2;
        public TextMeshProUGUI button2Text;
        public Button button3;
        public TextMeshProUGUI button3Text;

        /// <summary>
        /// Each lookup uses a fixed path under the view's transform; if the hierarchy is renamed,
        /// Find returns null and the GetComponent call throws.
        /// </summary>
        public void Awake()
        {
            titleText = this.transform.Find("Frame Image/Title Text").GetComponent<TextMeshProUGUI>();
            messageText = this.transform.Find("Frame Image/Inner Frame Image/Message Text").GetComponent<TextMeshProUGUI>();
            button1 = this.transform.Find("Frame Image/Buttons Null/First Button").GetComponent<Button>();
            button1Text = this.transform.Find("Frame Image/Buttons Null/First Button/Text").GetComponent<TextMeshProUGUI>();
            button2 = this.transform.Find("Frame Image/Buttons Null/Second Button").GetComponent<Button>();
            button2Text = this.transform.Find("Frame Image/Buttons Null/Second Button/Text").GetComponent<TextMeshProUGUI>();
            button3 = this.transform.Find("Frame Image/Buttons Null/Third Button").GetComponent<Button>();
            button3Text = this.transform.Find("Frame Image/Buttons Null/Third Button/Text").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// Only the first slot is used, and the other two are hidden so that buttons from an
        /// earlier three-button prompt do not stay visible.
        /// </summary>
        public void PresentOkButton(string title, string message, UnityAction okCallback)
        {
            Present();

            titleText.text = title;
            messageText.text = message;
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(false);
            button3.gameObject.SetActive(false);
            button1Text.text = "OK";
            button1.onClick.SetListener(okCallback);
        }

        /// <summary>
        /// The order of the parameters matches the slots: the first slot is No and the second is
        /// Yes, while the third stays hidden.
        /// </summary>
        public void PresentYesNoButton(string title, string message, UnityAction noCallback, UnityAction yesCallback)
        {
            Present();

            titleText.text = title;
            messageText.text = message;
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            button3.gameObject.SetActive(false);
            button1Text.text = "No";
            button2Text.text = "Yes";
            button1.onClick.SetListener(noCallback);
            button2.onClick.SetListener(yesCallback);
        }

        /// <summary>
        /// The choices run from the first slot to the third as Cancel, No and Yes, in the same
        /// order as the callback parameters. No line here hides the panel on a click, so closing it
        /// falls to the callbacks or to code outside this class.
        /// </summary>
        public void PresentYesNoCancelButton(string title, string message, UnityAction cancelCallback, UnityAction noCallback, UnityAction yesCallback)
        {
            Present();

            titleText.text = title;
            messageText.text = message;
            button1.gameObject.SetActive(true);
            button2.gameObject.SetActive(true);
            button3.gameObject.SetActive(true);
            button1Text.text = "Cancel";
            button2Text.text = "No";
            button3Text.text = "Yes";
            button1.onClick.SetListener(cancelCallback);
            button2.onClick.SetListener(noCallback);
            button3.onClick.SetListener(yesCallback);
        }
    }
}
