/*
 * Binds a character sheet screen to the values held in AppManager.I.CharacterData, in both
 * directions. Awake finds each child widget by its hierarchy path and wires input fields and
 * buttons so user edits are written into the character data. OnEnable and OnDisable add and remove
 * callbacks so that later changes to that data redraw the matching widgets, and Present fills
 * every widget from the current data when the screen is shown. Progress and wounds are each stored
 * as one integer and drawn as a row of marks (ten and five) that are visible up to that integer.
 * Each mark button either sets the integer to its own stage or steps it back by one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
	/// <summary>
	/// A BaseView subclass. Its widget references are filled from the hierarchy in Awake, so values
	/// assigned in the Inspector are replaced at runtime.
	/// </summary>
	public class CharacterView : BaseView
	{

        /// <summary>
        /// Free text fields for names; their edits go into displayNameCD and playerNameCD.
        /// </summary>
        public TMP_InputField characterNameInputField;
        public TMP_InputField playerNameInputField;

        /// <summary>
        /// Each of these buttons shows the current selection's name in its paired text and opens a
        /// detail or list screen when clicked.
        /// </summary>
        public Button cartelButton;
        public TextMeshProUGUI cartelText;

        public Button specialtyButton;
        public TextMeshProUGUI specialtyText;

        public Button quirkButton;
        public TextMeshProUGUI quirkText;

        /// <summary>
        /// The story conflict text, with the ten progress buttons nested beneath it in the
        /// hierarchy.
        /// </summary>
        public TMP_InputField storyConflictInputField;

        /// <summary>
        /// One button per progress stage. The paired text is the mark that is shown or hidden by
        /// UpdateProgress, so it must sit under its own button for the lookups in Awake to find it.
        /// </summary>
        public Button progressStage1Button;
        public TextMeshProUGUI progressStage1Text;
        public Button progressStage2Button;
        public TextMeshProUGUI progressStage2Text;
        public Button progressStage3Button;
        public TextMeshProUGUI progressStage3Text;
        public Button progressStage4Button;
        public TextMeshProUGUI progressStage4Text;
        public Button progressStage5Button;
        public TextMeshProUGUI progressStage5Text;
        public Button progressStage6Button;
        public TextMeshProUGUI progressStage6Text;
        public Button progressStage7Button;
        public TextMeshProUGUI progressStage7Text;
        public Button progressStage8Button;
        public TextMeshProUGUI progressStage8Text;
        public Button progressStage9Button;
        public TextMeshProUGUI progressStage9Text;
        public Button progressStage10Button;
        public TextMeshProUGUI progressStage10Text;

        /// <summary>
        /// Notes, rewards, luck and influence are all kept as strings; luck and influence are
        /// stored as typed, with no parsing into numbers here.
        /// </summary>
        public TMP_InputField notesInputField;
        public TMP_InputField rewardInputField;
        public TMP_InputField luckInputField;
        public TMP_InputField influenceInputField;

        /// <summary>
        /// Wound stage buttons and their marks, five in all, driven by woundsCD the same way
        /// progress is driven by progressCD.
        /// </summary>
        public Button woundsStage1Button;
        public TextMeshProUGUI woundsStage1Text;
        public Button woundsStage2Button;
        public TextMeshProUGUI woundsStage2Text;
        public Button woundsStage3Button;
        public TextMeshProUGUI woundsStage3Text;
        public Button woundsStage4Button;
        public TextMeshProUGUI woundsStage4Text;
        public Button woundsStage5Button;
        public TextMeshProUGUI woundsStage5Text;

        /// <summary>
        /// Every lookup is by a path relative to this object. If a child is renamed or moved,
        /// Transform.Find returns null and the GetComponent call on it throws, which stops Awake
        /// before any listener below is attached.
        /// </summary>
        public void Awake()
		{
            characterNameInputField = transform.Find("Character Name InputField").GetComponent<TMP_InputField>();
            playerNameInputField = transform.Find("Player Name InputField").GetComponent<TMP_InputField>();
            cartelButton = transform.Find("Cartel Button").GetComponent<Button>();
            cartelText = transform.Find("Cartel Button/Text").GetComponent<TextMeshProUGUI>();
            specialtyButton = transform.Find("Specialty Button").GetComponent<Button>();
            specialtyText = transform.Find("Specialty Button/Text").GetComponent<TextMeshProUGUI>();
            quirkButton = transform.Find("Quirk Button").GetComponent<Button>();
            quirkText = transform.Find("Quirk Button/Text").GetComponent<TextMeshProUGUI>();

            storyConflictInputField = transform.Find("Story Conflict InputField").GetComponent<TMP_InputField>();
            progressStage1Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 1 Button").GetComponent<Button>();
            progressStage1Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 1 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage2Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 2 Button").GetComponent<Button>();
            progressStage2Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 2 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage3Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 3 Button").GetComponent<Button>();
            progressStage3Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 3 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage4Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 4 Button").GetComponent<Button>();
            progressStage4Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 4 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage5Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 5 Button").GetComponent<Button>();
            progressStage5Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 5 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage6Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 6 Button").GetComponent<Button>();
            progressStage6Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 6 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage7Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 7 Button").GetComponent<Button>();
            progressStage7Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 7 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage8Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 8 Button").GetComponent<Button>();
            progressStage8Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 8 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage9Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 9 Button").GetComponent<Button>();
            progressStage9Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 9 Button/Progress Text").GetComponent<TextMeshProUGUI>();
            progressStage10Button = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 10 Button").GetComponent<Button>();
            progressStage10Text = transform.Find("Story Conflict InputField/Progress Null/Progress Stage 10 Button/Progress Text").GetComponent<TextMeshProUGUI>();

            notesInputField = transform.Find("Notes InputField").GetComponent<TMP_InputField>();

            rewardInputField = transform.Find("Rewards InputField").GetComponent<TMP_InputField>();

            // Luck and influence fields sit one level down, inside their own container objects, so
            // their paths include that parent.
            luckInputField = transform.Find("Luck Null/Luck InputField").GetComponent<TMP_InputField>();

            influenceInputField = transform.Find("Influence Null/Influence InputField").GetComponent<TMP_InputField>();

            woundsStage1Button = transform.Find("Wounds Null/Wound Stage 1 Button").GetComponent<Button>();
            woundsStage1Text = transform.Find("Wounds Null/Wound Stage 1 Button/Wound Text").GetComponent<TextMeshProUGUI>();
            woundsStage2Button = transform.Find("Wounds Null/Wound Stage 2 Button").GetComponent<Button>();
            woundsStage2Text = transform.Find("Wounds Null/Wound Stage 2 Button/Wound Text").GetComponent<TextMeshProUGUI>();
            woundsStage3Button = transform.Find("Wounds Null/Wound Stage 3 Button").GetComponent<Button>();
            woundsStage3Text = transform.Find("Wounds Null/Wound Stage 3 Button/Wound Text").GetComponent<TextMeshProUGUI>();
            woundsStage4Button = transform.Find("Wounds Null/Wound Stage 4 Button").GetComponent<Button>();
            woundsStage4Text = transform.Find("Wounds Null/Wound Stage 4 Button/Wound Text").GetComponent<TextMeshProUGUI>();
            woundsStage5Button = transform.Find("Wounds Null/Wound Stage 5 Button").GetComponent<Button>();
            woundsStage5Text = transform.Find("Wounds Null/Wound Stage 5 Button/Wound Text").GetComponent<TextMeshProUGUI>();

            // Each text field commits on both submit and deselect, so the value reaches the
            // character data whether the user presses Enter or just moves focus away. A commit may
            // happen twice if both events fire for one edit.
            characterNameInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.displayNameCD.UpdateStringValue(value, true);
            });

            characterNameInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.displayNameCD.UpdateStringValue(value, true);
            });

            playerNameInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.playerNameCD.UpdateStringValue(value, true);
            });

            playerNameInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.playerNameCD.UpdateStringValue(value, true);
            });

            storyConflictInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.storyConflictCD.UpdateStringValue(value, true);
            });

            storyConflictInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.storyConflictCD.UpdateStringValue(value, true);
            });

            notesInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.notesCD.UpdateStringValue(value, true);
            });

            notesInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.notesCD.UpdateStringValue(value, true);
            });

            rewardInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.rewardsCD.UpdateStringValue(value, true);
            });

            rewardInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.rewardsCD.UpdateStringValue(value, true);
            });

            // The raw string is passed on without checking that it is a number.
            luckInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.luckCD.UpdateStringValue(value, true);
            });

            luckInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.luckCD.UpdateStringValue(value, true);
            });

            influenceInputField.onSubmit.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.influenceCD.UpdateStringValue(value, true);
            });

            influenceInputField.onDeselect.AddListener(delegate (string value)
            {
                AppManager.I.CharacterData.influenceCD.UpdateStringValue(value, true);
            });

            // If the stored cartel id is valid, the detail screen for that id opens; otherwise the
            // user is sent to the list to pick one.
            cartelButton.onClick.SetListener(delegate
            {
                if (AppManager.I.CharacterData.IsCartelValid())
                {
                    GeneralPresenter.I.PresentCartelScreenWithID(AppManager.I.CharacterData.cartelIdCD.StringValue);
                }
                else
                {
                    GeneralPresenter.I.PresentCartelListScreen();
                }
            });

            // Same pattern as the cartel button, driven by specialtyIdCD and IsSpecialtyValid.
            specialtyButton.onClick.SetListener(delegate
            {
                if (AppManager.I.CharacterData.IsSpecialtyValid())
                {
                    GeneralPresenter.I.PresentSpecialtyScreenWithID(AppManager.I.CharacterData.specialtyIdCD.StringValue);
                }
                else
                {
                    GeneralPresenter.I.PresentSpecialtyListScreen();
                }
            });

            // Stage 1 uses its own rule so the track can be cleared to zero. From 0 it sets 1,
            // from 1 it sets 0, and from anything above 1 it drops back to 1. For example,
            // progress 6 becomes 1, and clicking again then gives 0. A negative value matches none
            // of the three tests and is left unchanged.
            progressStage1Button.onClick.SetListener(delegate
            {
                // Read once before any write, so the three independent ifs below all test the old
                // value and at most one of them can match.
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 0)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("1", true);
                }
                if (oldStage > 1)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("1", true);
                }
                if (oldStage == 1)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("0", true);
                }
            });

            // Stages 2 to 10 share one rule. Clicking the stage equal to the current value steps
            // it back by one; any other value jumps to this stage. For example, with progress 3,
            // clicking stage 3 gives 2 and clicking stage 7 gives 7.
            progressStage2Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 2)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("1", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("2", true);
                }
            });

            progressStage3Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 3)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("2", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("3", true);
                }
            });

            progressStage4Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 4)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("3", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("4", true);
                }
            });

            progressStage5Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 5)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("4", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("5", true);
                }
            });

            progressStage6Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 6)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("5", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("6", true);
                }
            });

            progressStage7Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 7)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("6", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("7", true);
                }
            });

            progressStage8Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 8)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("7", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("8", true);
                }
            });

            progressStage9Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 9)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("8", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("9", true);
                }
            });

            progressStage10Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.progressCD.IntValue;

                if (oldStage == 10)
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("9", true);
                }
                else
                {
                    AppManager.I.CharacterData.progressCD.UpdateStringValue("10", true);
                }
            });

            // Draws the progress marks from whatever value is stored now, since the modified
            // callback is only subscribed later in OnEnable.
            UpdateProgress();

            // Wounds follow the same rule as progress: stage 1 toggles between 0 and 1 or drops a
            // higher count to 1, and stages 2 to 5 set their own value or step back by one when
            // clicked at the current value. For example, 4 wounds clicked at stage 4 gives 3.
            woundsStage1Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.woundsCD.IntValue;

                if (oldStage == 0)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("1", true);
                }
                if (oldStage > 1)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("1", true);
                }
                if (oldStage == 1)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("0", true);
                }
            });

            woundsStage2Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.woundsCD.IntValue;

                if (oldStage == 2)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("1", true);
                }
                else
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("2", true);
                }
            });

            woundsStage3Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.woundsCD.IntValue;

                if (oldStage == 3)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("2", true);
                }
                else
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("3", true);
                }
            });

            woundsStage4Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.woundsCD.IntValue;

                if (oldStage == 4)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("3", true);
                }
                else
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("4", true);
                }
            });

            woundsStage5Button.onClick.SetListener(delegate
            {
                int oldStage = AppManager.I.CharacterData.woundsCD.IntValue;

                if (oldStage == 5)
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("4", true);
                }
                else
                {
                    AppManager.I.CharacterData.woundsCD.UpdateStringValue("5", true);
                }
            });

            // Initial draw of the wound marks, for the same reason as the progress draw above.
            UpdateWounds();
        }

		/// <summary>
		/// Subscribes a redraw handler to each piece of character data. Handlers on stringCallback
		/// receive the new text, while handlers on modifiedCallback take no argument and read the
		/// data themselves. If CharacterData is null at this point, nothing is subscribed and the
		/// widgets will not follow later changes until the object is enabled again.
		/// </summary>
		void OnEnable()
		{
            if (AppManager.I.CharacterData != null)
            {
                AppManager.I.CharacterData.displayNameCD.stringCallback += UpdateCharacterName;
                AppManager.I.CharacterData.cartelIdCD.modifiedCallback += UpdateCartel;
                AppManager.I.CharacterData.specialtyIdCD.modifiedCallback += UpdateSpecialty;
                AppManager.I.CharacterData.quirkIdCD.modifiedCallback += UpdateQuirk;
                AppManager.I.CharacterData.storyConflictCD.stringCallback += UpdateStoryConflict;
                AppManager.I.CharacterData.progressCD.modifiedCallback += UpdateProgress;
                AppManager.I.CharacterData.playerNameCD.stringCallback += UpdatePlayerName;
                AppManager.I.CharacterData.notesCD.stringCallback += UpdateNotes;
                AppManager.I.CharacterData.rewardsCD.stringCallback += UpdateRewards;
                AppManager.I.CharacterData.influenceCD.stringCallback += UpdateInfluence;
                AppManager.I.CharacterData.luckCD.stringCallback += UpdateLuck;
                AppManager.I.CharacterData.woundsCD.modifiedCallback += UpdateWounds;
            }
		}

		/// <summary>
		/// Removes exactly the handlers added in OnEnable. Without this, a disabled view would keep
		/// being redrawn, and each re-enable would add a further copy of every handler, because +=
		/// on a delegate appends duplicates. Any handler added to OnEnable must also be removed
		/// here.
		/// </summary>
		void OnDisable()
		{
            if (AppManager.I.CharacterData != null)
            {
                AppManager.I.CharacterData.displayNameCD.stringCallback -= UpdateCharacterName;
                AppManager.I.CharacterData.cartelIdCD.modifiedCallback -= UpdateCartel;
                AppManager.I.CharacterData.specialtyIdCD.modifiedCallback -= UpdateSpecialty;
                AppManager.I.CharacterData.quirkIdCD.modifiedCallback -= UpdateQuirk;
                AppManager.I.CharacterData.storyConflictCD.stringCallback -= UpdateStoryConflict;
                AppManager.I.CharacterData.progressCD.modifiedCallback -= UpdateProgress;
                AppManager.I.CharacterData.playerNameCD.stringCallback -= UpdatePlayerName;
                AppManager.I.CharacterData.notesCD.stringCallback -= UpdateNotes;
                AppManager.I.CharacterData.rewardsCD.stringCallback -= UpdateRewards;
                AppManager.I.CharacterData.influenceCD.stringCallback -= UpdateInfluence;
                AppManager.I.CharacterData.luckCD.stringCallback -= UpdateLuck;
                AppManager.I.CharacterData.woundsCD.modifiedCallback -= UpdateWounds;
            }
		}

        /// <summary>
        /// Calls the base Present first, then refreshes every widget from the current character
        /// data, since changes made while the view was disabled were not tracked by callbacks.
        /// </summary>
        public override void Present()
        {
            base.Present();

            // The quirk button is wired here rather than in Awake. It first points
            // AppManager.I.CurrentQuirkCD at this character's quirk id, because
            // ProcessQuirkClicked reads the shared CurrentQuirkCD and not the character data
            // directly.
            quirkButton.onClick.SetListener(delegate
            {
                AppManager.I.CurrentQuirkCD = AppManager.I.CharacterData.quirkIdCD;
                ProcessQuirkClicked();
            });

            // Assigning text directly overwrites anything still being typed in these fields.
            characterNameInputField.text = AppManager.I.CharacterData.displayNameCD.StringValue;
            // Cartel and specialty show display names taken from CharacterData rather than the raw
            // ids.
            cartelText.text = AppManager.I.CharacterData.CartelDisplayName;
            specialtyText.text = AppManager.I.CharacterData.SpecialtyDisplayName;
            playerNameInputField.text = AppManager.I.CharacterData.playerNameCD.StringValue;
            storyConflictInputField.text = AppManager.I.CharacterData.storyConflictCD.StringValue;
            notesInputField.text = AppManager.I.CharacterData.notesCD.StringValue;
            rewardInputField.text = AppManager.I.CharacterData.rewardsCD.StringValue;
            influenceInputField.text = AppManager.I.CharacterData.influenceCD.StringValue;
            luckInputField.text = AppManager.I.CharacterData.luckCD.StringValue;

            // Quirk, progress and wounds are drawn through their update methods so the same rules
            // apply here as in the callbacks.
            UpdateQuirk();
            UpdateProgress();
            UpdateWounds();
        }

        /// <summary>
        /// Works from whatever CD is in AppManager.I.CurrentQuirkCD, so it must run after that has
        /// been assigned. A valid id opens the detail screen with that quirk's data; any other id
        /// opens the quirk list.
        /// </summary>
        void ProcessQuirkClicked()
        {
            if (QuirkDatabase.IsQuirkValid(AppManager.I.CurrentQuirkCD.StringValue))
            {
                QuirkDataModel quirkData = AppManager.I.quirkDatabase.GetQuirkDataWithId(AppManager.I.CurrentQuirkCD.StringValue);
                GeneralPresenter.I.PresentQuirkScreenWithData(quirkData);
            }
            else
            {
                GeneralPresenter.I.PresentQuirkListScreen();
            }
        }

        /// <summary>
        /// Skips the write while this field has focus, so a callback fired by the user's own commit
        /// cannot replace text that is still being edited. The field is refreshed on the next
        /// change after focus leaves, or on the next Present.
        /// </summary>
        void UpdateCharacterName(string value)
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != characterNameInputField.gameObject)
            {
                characterNameInputField.text = value;
            }
        }

        /// <summary>
        /// Same focus guard as UpdateCharacterName, for the story conflict field.
        /// </summary>
        void UpdateStoryConflict(string value)
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != storyConflictInputField.gameObject)
            {
                storyConflictInputField.text = value;
            }
        }

        /// <summary>
        /// Called with no argument, so it reads the display name afresh from the character data.
        /// </summary>
        void UpdateCartel()
        {
            cartelText.text = AppManager.I.CharacterData.CartelDisplayName;
        }

        void UpdateSpecialty()
        {
            specialtyText.text = AppManager.I.CharacterData.SpecialtyDisplayName;
        }

        /// <summary>
        /// Public, and also used by Present. A lookup that returns null, for example when no quirk
        /// has been chosen yet, shows the fixed "No quirk selected" text instead of a name.
        /// </summary>
        public void UpdateQuirk()
        {
            QuirkDataModel quirkData = AppManager.I.quirkDatabase.GetQuirkDataWithId(AppManager.I.CharacterData.quirkIdCD.StringValue);
            quirkText.text = (quirkData != null) ? quirkData.displayName : "No quirk selected";
        }

        /// <summary>
        /// Unlike the name and story conflict handlers, this one and the three after it write
        /// without checking focus, so an incoming value replaces the field's text even while it is
        /// selected.
        /// </summary>
        void UpdatePlayerName(string value)
        {
            playerNameInputField.text = value;
        }

        void UpdateNotes(string value)
        {
            notesInputField.text = value;
        }

        void UpdateRewards(string value)
        {
            rewardInputField.text = value;
        }

        void UpdateInfluence(string value)
        {
            influenceInputField.text = value;
        }

        void UpdateLuck(string value)
        {
            luckInputField.text = value;
        }

        /// <summary>
        /// Shows each stage mark whose number is at or below the stored value and hides the rest.
        /// For example, progress 3 shows marks 1 to 3 and hides 4 to 10; 0 or a negative value
        /// hides all of them, and any value over 10 shows all ten.
        /// </summary>
        void UpdateProgress()
        {
            try
            {
                int progress = AppManager.I.CharacterData.progressCD.IntValue;
                progressStage1Text.gameObject.SetActive(progress >= 1);
                progressStage2Text.gameObject.SetActive(progress >= 2);
                progressStage3Text.gameObject.SetActive(progress >= 3);
                progressStage4Text.gameObject.SetActive(progress >= 4);
                progressStage5Text.gameObject.SetActive(progress >= 5);
                progressStage6Text.gameObject.SetActive(progress >= 6);
                progressStage7Text.gameObject.SetActive(progress >= 7);
                progressStage8Text.gameObject.SetActive(progress >= 8);
                progressStage9Text.gameObject.SetActive(progress >= 9);
                progressStage10Text.gameObject.SetActive(progress >= 10);
            }
            catch { }
        }

        /// <summary>
        /// Same scheme as UpdateProgress with five marks. For example, 2 wounds shows marks 1 and 2
        /// and hides 3 to 5; any value of 5 or more shows all five.
        /// </summary>
        void UpdateWounds()
        {
            try
            {
                int wounds = AppManager.I.CharacterData.woundsCD.IntValue;
                woundsStage1Text.gameObject.SetActive(wounds >= 1);
                woundsStage2Text.gameObject.SetActive(wounds >= 2);
                woundsStage3Text.gameObject.SetActive(wounds >= 3);
                woundsStage4Text.gameObject.SetActive(wounds >= 4);
                woundsStage5Text.gameObject.SetActive(wounds >= 5);
            }
            catch { }
        }

    }
}
