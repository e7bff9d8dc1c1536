/*
 * Shows one NPC instance from AppManager.I.NPCInstanceData as either an info card or a portrait
 * card, and the change button switches between them. Awake finds each child widget by its
 * hierarchy path and wires edits back into the data: the text fields push their text on submit or
 * deselect, and the six luck buttons step the luck value through AdjustLuck. While enabled, the
 * view listens to the name, notes and luck callbacks, so changes made elsewhere refresh the
 * fields. Present redraws through UpdateDisplay, and Reset clears the data reference and both card
 * sprites before the base reset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ZALDELIA.DuskCityCompanion.ExtensionMethods;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element for viewing and setting the npc instance
    public class NPCInstanceView : BaseView
    {
        public RectTransform infoNull;
        public Image infoCardImage;
        public TMP_InputField characterNameInputField;
        public TMP_InputField notesInputField;
        public Button luckNeg10Button;
        public Button luckNeg5Button;
        public Button luckNeg1Button;
        public TMP_InputField luckInputField;
        public Button luckPos1Button;
        public Button luckPos5Button;
        public Button luckPos10Button;

        public RectTransform portraitNull;
        public Image portraitCardImage;

        public Button changeButton;
        public TextMeshProUGUI changeText;

        /// <summary>
        /// Selects which card UpdateDisplay shows; false means the info card with its editable
        /// fields. Awake sets it to false, so a new instance opens on the info side.
        /// </summary>
        public bool PortraitActive { get; set; }

        public void Awake()
        {
            PortraitActive = false;
            
            // Each lookup needs these exact child names. If a path is missing, Find returns null,
            // the GetComponent call throws, and the rest of Awake does not run.
            infoNull = transform.Find("Info Null").GetComponent<RectTransform>();
            infoCardImage = transform.Find("Info Null/Card Image").GetComponent<Image>();
            characterNameInputField = transform.Find("Info Null/Character Name InputField").GetComponent<TMP_InputField>();
            notesInputField = transform.Find("Info Null/Notes InputField").GetComponent<TMP_InputField>();
            luckNeg10Button = transform.Find("Info Null/Luck -10 Button").GetComponent<Button>();
            luckNeg5Button = transform.Find("Info Null/Luck -5 Button").GetComponent<Button>();
            luckNeg1Button = transform.Find("Info Null/Luck -1 Button").GetComponent<Button>();
            luckInputField = transform.Find("Info Null/Luck InputField").GetComponent<TMP_InputField>();
            luckPos1Button = transform.Find("Info Null/Luck +1 Button").GetComponent<Button>();
            luckPos5Button = transform.Find("Info Null/Luck +5 Button").GetComponent<Button>();
            luckPos10Button = transform.Find("Info Null/Luck +10 Button").GetComponent<Button>();

            portraitNull = transform.Find("Portrait Null").GetComponent<RectTransform>();
            portraitCardImage = transform.Find("Portrait Null/Card Image").GetComponent<Image>();
            
            changeButton = transform.Find("Change Button").GetComponent<Button>();
            changeText = transform.Find("Change Button/Text").GetComponent<TextMeshProUGUI>();

            // Submit and deselect both push the text, so leaving a field without pressing enter
            // still stores the edit. The luck field sends its raw text as a string.
            characterNameInputField.onSubmit.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.charNameCD.UpdateStringValue(value);
            });

            characterNameInputField.onDeselect.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.charNameCD.UpdateStringValue(value);
            });

            notesInputField.onSubmit.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.notesCD.UpdateStringValue(value);
            });

            notesInputField.onDeselect.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.notesCD.UpdateStringValue(value);
            });

            luckInputField.onSubmit.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.luckCD.UpdateStringValue(value);
            });

            luckInputField.onDeselect.AddListener((value) =>
            {
                AppManager.I.NPCInstanceData.luckCD.UpdateStringValue(value);
            });

            luckNeg10Button.onClick.SetListener(() =>
            {
                AdjustLuck(-10);
            });

            luckNeg5Button.onClick.SetListener(() =>
            {
                AdjustLuck(-5);
            });

            luckNeg1Button.onClick.SetListener(() =>
            {
                AdjustLuck(-1);
            });

            luckPos1Button.onClick.SetListener(() =>
            {
                AdjustLuck(1);
            });

            luckPos5Button.onClick.SetListener(() =>
            {
                AdjustLuck(5);
            });

            luckPos10Button.onClick.SetListener(() =>
            {
                AdjustLuck(10);
            });

            // Flips the side and redraws at once, so the visible panel and the button label change
            // together.
            changeButton.onClick.SetListener(() =>
            {
                PortraitActive = !PortraitActive;
                UpdateDisplay();
            });
        }

        /// <summary>
        /// Subscribes only when NPC data is already set. If the data is assigned after the view is
        /// enabled, these callbacks stay unattached until the next enable.
        /// </summary>
        void OnEnable()
        {
            if (AppManager.I.NPCInstanceData != null)
            {
                AppManager.I.NPCInstanceData.charNameCD.stringCallback += UpdateCharacterName;
                AppManager.I.NPCInstanceData.notesCD.stringCallback += UpdateNotes;
                AppManager.I.NPCInstanceData.luckCD.intCallback += UpdateLuck;
            }
        }

        /// <summary>
        /// Mirrors OnEnable by removing the three handlers from the current NPC data, when there is
        /// any.
        /// </summary>
        void OnDisable()
        {
            if (AppManager.I.NPCInstanceData != null)
            {
                AppManager.I.NPCInstanceData.charNameCD.stringCallback -= UpdateCharacterName;
                AppManager.I.NPCInstanceData.notesCD.stringCallback -= UpdateNotes;
                AppManager.I.NPCInstanceData.luckCD.intCallback -= UpdateLuck;
            }
        }

        public override void Present()
        {
            base.Present();

            UpdateDisplay();
        }

        /// <summary>
        /// Clears the shared NPC data reference. Until new data is assigned, UpdateDisplay and the
        /// enable and disable hooks do nothing.
        /// </summary>
        public override void Reset(bool hide = true)
        {
            AppManager.I.NPCInstanceData = null;
            infoCardImage.sprite = null;
            portraitCardImage.sprite = null;

            base.Reset(hide);
        }

        public void UpdateDisplay()
        {
            // Does no work while the view is inactive in the hierarchy or has no NPC data.
            if (gameObject.activeInHierarchy)
            {
                if (AppManager.I.NPCInstanceData == null) return;

                if (PortraitActive)
                {
                    portraitNull.gameObject.SetActive(true);
                    infoNull.gameObject.SetActive(false);

                    // The portrait side loads the NPC's back image from the Resources path npc
                    // cards/<name>. The info side below loads the front image.
                    portraitCardImage.sprite = Resources.Load<Sprite>($"npc cards/{AppManager.I.NPCInstanceData.NPCData().backImage}");

                    // The label names the side the button will switch to, not the side on screen.
                    changeText.text = "Show Info Card";
                }
                else
                {
                    infoNull.gameObject.SetActive(true);
                    portraitNull.gameObject.SetActive(false);

                    infoCardImage.sprite = Resources.Load<Sprite>($"npc cards/{AppManager.I.NPCInstanceData.NPCData().frontImage}");

                    notesInputField.text = AppManager.I.NPCInstanceData.notesCD.StringValue;
                    characterNameInputField.text = AppManager.I.NPCInstanceData.charNameCD.StringValue;
                    // A luck of -1 shows as a dash. Any other value is padded to three digits, so
                    // 7 shows as 007 and 120 as 120.
                    luckInputField.text =
                        AppManager.I.NPCInstanceData.luckCD.IntValue == -1 ?
                        "-" :
                        AppManager.I.NPCInstanceData.luckCD.IntValue.ToString("000");

                    changeText.text = "Show Portrait Card";
                }
            }
        }

        void UpdateCharacterName(string value)
        {
            // Leaves the field alone while it has focus, so an update from elsewhere does not
            // overwrite text being typed. UpdateLuck uses the same check.
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != characterNameInputField.gameObject)
            {
                characterNameInputField.text = value;
            }
        }

        /// <summary>
        /// Steps luck and clamps it to 0..999. At 995, +10 gives 999. At 999, +5 gives 999 again,
        /// so nothing is written. An unset -1 stepped by -1 clamps to 0, which differs from -1 and
        /// is stored. The result goes back as a string, the same way as typed input.
        /// </summary>
        void AdjustLuck(int value)
        {
            var currLuck = AppManager.I.NPCInstanceData.luckCD.IntValue;
            var nextValue = Mathf.Clamp(currLuck + value, 0, 999);
            if (nextValue != currLuck)
            {
                AppManager.I.NPCInstanceData.luckCD.UpdateStringValue(nextValue.ToString());
            }
        }
        
        void UpdateLuck(int value)
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != luckInputField.gameObject)
            {
                luckInputField.text = value == -1 ? "-" : value.ToString("000");
            }
        }

        void UpdateNotes(string value)
        {
            notesInputField.text = value;
        }
    }
}
