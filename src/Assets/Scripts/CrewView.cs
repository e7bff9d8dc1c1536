/*
 * Binds a crew sheet screen to the crew data held by AppManager.I.CrewData: the crew name, crew
 * experience and eight faction name/XP pairs. Edits flow from the input fields into the data
 * models on submit or deselect. Changes to the data flow back into the fields through callbacks
 * that are attached in OnEnable and removed in OnDisable. Present fills every field from the
 * stored string values and rebuilds the list of character entries under charactersNull, with a
 * judge entry first in judge games. While the view is enabled, a UniRx subscription also adds a
 * list entry for each character added to the crew.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
	/// <summary>
	/// Derives from BaseView, so presenting, resetting and help display go through the overrides
	/// below, and each override defers to the base implementation where it calls it.
	/// </summary>
	public class CrewView: BaseView
	{
		/// <summary>
		/// Neither help view is assigned anywhere in this class, so both must be set before Reset,
		/// ShowHelp or ShowHelpIfFirstRun run, because all three dereference them.
		/// </summary>
		public HelpView playerHelpView;
		public HelpView judgeHelpView;

		// Crew UI
		public Button createNewCharacterButton;
		/// <summary>
		/// Parent transform for the judge and character list entries; Present and Reset search its
		/// children to return old entries before rebuilding.
		/// </summary>
		public RectTransform charactersNull;
		/// <summary>
		/// This and the other UI fields are public, but Awake overwrites each of them except the
		/// two help views by looking it up by hierarchy path, so any value set on them beforehand
		/// is replaced.
		/// </summary>
		public TMP_InputField crewNameInputField;
		public TMP_InputField crewExperienceInputField;
		/// <summary>
		/// The faction fields come in eight numbered pairs, a name field and an XP field, each pair
		/// wired to the matching factionNNameCD and factionNXPCD entries on CrewData.
		/// </summary>
		public TMP_InputField faction1NameInputField;
		public TMP_InputField faction1XPInputField;
		public TMP_InputField faction2NameInputField;
		public TMP_InputField faction2XPInputField;
		public TMP_InputField faction3NameInputField;
		public TMP_InputField faction3XPInputField;
		public TMP_InputField faction4NameInputField;
		public TMP_InputField faction4XPInputField;
		public TMP_InputField faction5NameInputField;
		public TMP_InputField faction5XPInputField;
		public TMP_InputField faction6NameInputField;
		public TMP_InputField faction6XPInputField;
		public TMP_InputField faction7NameInputField;
		public TMP_InputField faction7XPInputField;
		public TMP_InputField faction8NameInputField;
		public TMP_InputField faction8XPInputField;

		// Crew Rx
		private IDisposable _crewCharacterSubscription = null;

		#region MonoBehaviour Functions

		/// <summary>
		/// Resolves every UI component by a fixed child path under this transform and then wires
		/// the edit listeners; renaming or moving any of these children in the hierarchy makes Find
		/// return null and the GetComponent call fail.
		/// </summary>
		public void Awake()
		{
			// get the UI components
			createNewCharacterButton = transform.Find("Frame Image/Create New Character Button").GetComponent<Button>();
			// The character list parent sits inside the scroll rect under the frame image, unlike
			// the crew and faction fields, which are found by their own paths.
			charactersNull = transform.Find("Frame Image/Scroll Rect/Characters Null").GetComponent<RectTransform>();
			crewNameInputField = transform.Find("Crew Name InputField").GetComponent<TMP_InputField>();
			crewExperienceInputField = transform.Find("Crew Experience InputField").GetComponent<TMP_InputField>();
			// Each faction child holds two input fields with the same names, "Faction InputField"
			// and "XP InputField", so only the faction number in the path tells the pairs apart.
			faction1NameInputField = transform.Find("Faction Frame Image/Faction 1/Faction InputField").GetComponent<TMP_InputField>();
			faction1XPInputField = transform.Find("Faction Frame Image/Faction 1/XP InputField").GetComponent<TMP_InputField>();
			faction2NameInputField = transform.Find("Faction Frame Image/Faction 2/Faction InputField").GetComponent<TMP_InputField>();
			faction2XPInputField = transform.Find("Faction Frame Image/Faction 2/XP InputField").GetComponent<TMP_InputField>();
			faction3NameInputField = transform.Find("Faction Frame Image/Faction 3/Faction InputField").GetComponent<TMP_InputField>();
			faction3XPInputField = transform.Find("Faction Frame Image/Faction 3/XP InputField").GetComponent<TMP_InputField>();
			faction4NameInputField = transform.Find("Faction Frame Image/Faction 4/Faction InputField").GetComponent<TMP_InputField>();
			faction4XPInputField = transform.Find("Faction Frame Image/Faction 4/XP InputField").GetComponent<TMP_InputField>();
			faction5NameInputField = transform.Find("Faction Frame Image/Faction 5/Faction InputField").GetComponent<TMP_InputField>();
			faction5XPInputField = transform.Find("Faction Frame Image/Faction 5/XP InputField").GetComponent<TMP_InputField>();
			faction6NameInputField = transform.Find("Faction Frame Image/Faction 6/Faction InputField").GetComponent<TMP_InputField>();
			faction6XPInputField = transform.Find("Faction Frame Image/Faction 6/XP InputField").GetComponent<TMP_InputField>();
			faction7NameInputField = transform.Find("Faction Frame Image/Faction 7/Faction InputField").GetComponent<TMP_InputField>();
			faction7XPInputField = transform.Find("Faction Frame Image/Faction 7/XP InputField").GetComponent<TMP_InputField>();
			faction8NameInputField = transform.Find("Faction Frame Image/Faction 8/Faction InputField").GetComponent<TMP_InputField>();
			faction8XPInputField = transform.Find("Faction Frame Image/Faction 8/XP InputField").GetComponent<TMP_InputField>();

			// setup listeners
			createNewCharacterButton.onClick.SetListener(() =>
			{
				// SetListener is used here, while the input fields below use AddListener, so the
				// two kinds of wiring differ in how they treat any listeners already present.
				AppManager.I.CreateCharacter();
			});

			// Both submit and deselect write the field's current text into the data model, so an
			// edit is stored whether the user presses enter or moves focus away; the text goes in
			// as a string even for numeric entries.
			crewNameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.displayNameCD.UpdateStringValue(value,true);
			});
			// If a field is submitted and then loses focus, both listeners fire and the same text
			// is passed to UpdateStringValue twice.
			crewNameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.displayNameCD.UpdateStringValue(value,true);
			});
			// Experience is entered as text, yet OnEnable subscribes to experienceCD.intCallback,
			// so the data model is what turns this string into the integer sent back to
			// UpdateCrewXP.
			crewExperienceInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.experienceCD.UpdateStringValue(value,true);
			});
			crewExperienceInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.experienceCD.UpdateStringValue(value,true);
			});
			// The faction listeners repeat the crew-name pattern for every name and XP field, each
			// pair of lambdas writing to one CrewData member.
			faction1NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction1NameCD.UpdateStringValue(value,true);
			});
			faction1NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction1NameCD.UpdateStringValue(value,true);
			});
			// Like crew experience, faction XP is written as text and comes back to the view
			// through an int callback.
			faction1XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction1XPCD.UpdateStringValue(value,true);
			});
			faction1XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction1XPCD.UpdateStringValue(value,true);
			});
			faction2NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction2NameCD.UpdateStringValue(value,true);
			});
			faction2NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction2NameCD.UpdateStringValue(value,true);
			});
			faction2XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction2XPCD.UpdateStringValue(value,true);
			});
			faction2XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction2XPCD.UpdateStringValue(value,true);
			});
			faction3NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction3NameCD.UpdateStringValue(value,true);
			});
			faction3NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction3NameCD.UpdateStringValue(value,true);
			});
			faction3XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction3XPCD.UpdateStringValue(value,true);
			});
			faction3XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction3XPCD.UpdateStringValue(value,true);
			});
			faction4NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction4NameCD.UpdateStringValue(value,true);
			});
			faction4NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction4NameCD.UpdateStringValue(value,true);
			});
			faction4XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction4XPCD.UpdateStringValue(value,true);
			});
			faction4XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction4XPCD.UpdateStringValue(value,true);
			});
			faction5NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction5NameCD.UpdateStringValue(value,true);
			});
			faction5NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction5NameCD.UpdateStringValue(value,true);
			});
			faction5XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction5XPCD.UpdateStringValue(value,true);
			});
			faction5XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction5XPCD.UpdateStringValue(value,true);
			});
			faction6NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction6NameCD.UpdateStringValue(value,true);
			});
			faction6NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction6NameCD.UpdateStringValue(value,true);
			});
			faction6XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction6XPCD.UpdateStringValue(value,true);
			});
			faction6XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction6XPCD.UpdateStringValue(value,true);
			});
			faction7NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction7NameCD.UpdateStringValue(value,true);
			});
			faction7NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction7NameCD.UpdateStringValue(value,true);
			});
			faction7XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction7XPCD.UpdateStringValue(value,true);
			});
			faction7XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction7XPCD.UpdateStringValue(value,true);
			});
			faction8NameInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction8NameCD.UpdateStringValue(value,true);
			});
			faction8NameInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction8NameCD.UpdateStringValue(value,true);
			});
			faction8XPInputField.onSubmit.AddListener((value) =>
			{
				AppManager.I.CrewData.faction8XPCD.UpdateStringValue(value,true);
			});
			faction8XPInputField.onDeselect.AddListener((value) =>
			{
				AppManager.I.CrewData.faction8XPCD.UpdateStringValue(value,true);
			});
		}

		/// <summary>
		/// Attaches the data-to-UI callbacks and the character-add subscription; this pairs with
		/// OnDisable, which must remove the same handlers so they stop running while the view is
		/// off.
		/// </summary>
		private void OnEnable()
		{
			// When no crew data is loaded, nothing is attached and the subscription field keeps
			// its previous value, so the later Dispose in OnDisable only affects an earlier
			// subscription, if one exists.
			if (AppManager.I.CrewData != null)
			{
				// Name members raise stringCallback, while experience and XP members raise
				// intCallback, and each handler below matches the signature of the callback it is
				// attached to.
				AppManager.I.CrewData.displayNameCD.stringCallback += UpdateCrewName;
				AppManager.I.CrewData.experienceCD.intCallback += UpdateCrewXP;
				AppManager.I.CrewData.faction1NameCD.stringCallback += UpdateCrewFaction1Name;
				AppManager.I.CrewData.faction1XPCD.intCallback += UpdateCrewFaction1XP;
				AppManager.I.CrewData.faction2NameCD.stringCallback += UpdateCrewFaction2Name;
				AppManager.I.CrewData.faction2XPCD.intCallback += UpdateCrewFaction2XP;
				AppManager.I.CrewData.faction3NameCD.stringCallback += UpdateCrewFaction3Name;
				AppManager.I.CrewData.faction3XPCD.intCallback += UpdateCrewFaction3XP;
				AppManager.I.CrewData.faction4NameCD.stringCallback += UpdateCrewFaction4Name;
				AppManager.I.CrewData.faction4XPCD.intCallback += UpdateCrewFaction4XP;
				AppManager.I.CrewData.faction5NameCD.stringCallback += UpdateCrewFaction5Name;
				AppManager.I.CrewData.faction5XPCD.intCallback += UpdateCrewFaction5XP;
				AppManager.I.CrewData.faction6NameCD.stringCallback += UpdateCrewFaction6Name;
				AppManager.I.CrewData.faction6XPCD.intCallback += UpdateCrewFaction6XP;
				AppManager.I.CrewData.faction7NameCD.stringCallback += UpdateCrewFaction7Name;
				AppManager.I.CrewData.faction7XPCD.intCallback += UpdateCrewFaction7XP;
				AppManager.I.CrewData.faction8NameCD.stringCallback += UpdateCrewFaction8Name;
				AppManager.I.CrewData.faction8XPCD.intCallback += UpdateCrewFaction8XP;

				// crew characters
				_crewCharacterSubscription = AppManager.I.CrewData.characters.ObserveAdd().Subscribe((evt) =>
				{
					// Each character added to CrewData.characters while the view is enabled gets a
					// list entry under the crew view's charactersNull; the click handler captures
					// evt.Value, so clicking that entry selects that character.
					CharacterListInstance.GetCharacterListInstance(GeneralPresenter.I.crewView.charactersNull,evt.Value,(arg) =>
					{
						// The character is stored as AppManager.I.CharacterData before the
						// character screen is presented, so that screen finds the selected
						// character already set.
						AppManager.I.CharacterData = evt.Value;
						GeneralPresenter.I.PresentCharacterScreen();
					},null,true);
				});
			}
		}

		/// <summary>
		/// Removes the handlers attached in OnEnable; they are removed from whatever CrewData is
		/// current at disable time, so the same crew object must still be loaded for the removal to
		/// reach the handlers that were added.
		/// </summary>
		private void OnDisable()
		{
			// The null check mirrors OnEnable, so disabling with no crew data loaded skips removal
			// of the field callbacks but still disposes the character subscription below.
			if (AppManager.I.CrewData != null)
			{
				AppManager.I.CrewData.displayNameCD.stringCallback -= UpdateCrewName;
				AppManager.I.CrewData.experienceCD.intCallback -= UpdateCrewXP;
				AppManager.I.CrewData.faction1NameCD.stringCallback -= UpdateCrewFaction1Name;
				AppManager.I.CrewData.faction1XPCD.intCallback -= UpdateCrewFaction1XP;
				AppManager.I.CrewData.faction2NameCD.stringCallback -= UpdateCrewFaction2Name;
				AppManager.I.CrewData.faction2XPCD.intCallback -= UpdateCrewFaction2XP;
				AppManager.I.CrewData.faction3NameCD.stringCallback -= UpdateCrewFaction3Name;
				AppManager.I.CrewData.faction3XPCD.intCallback -= UpdateCrewFaction3XP;
				AppManager.I.CrewData.faction4NameCD.stringCallback -= UpdateCrewFaction4Name;
				AppManager.I.CrewData.faction4XPCD.intCallback -= UpdateCrewFaction4XP;
				AppManager.I.CrewData.faction5NameCD.stringCallback -= UpdateCrewFaction5Name;
				AppManager.I.CrewData.faction5XPCD.intCallback -= UpdateCrewFaction5XP;
				AppManager.I.CrewData.faction6NameCD.stringCallback -= UpdateCrewFaction6Name;
				AppManager.I.CrewData.faction6XPCD.intCallback -= UpdateCrewFaction6XP;
				AppManager.I.CrewData.faction7NameCD.stringCallback -= UpdateCrewFaction7Name;
				AppManager.I.CrewData.faction7XPCD.intCallback -= UpdateCrewFaction7XP;
				AppManager.I.CrewData.faction8NameCD.stringCallback -= UpdateCrewFaction8Name;
				AppManager.I.CrewData.faction8XPCD.intCallback -= UpdateCrewFaction8XP;
			}

			// The null-conditional call skips disposal when no subscription was ever made; the
			// field is not cleared afterwards, so it keeps pointing at the disposed subscription.
			_crewCharacterSubscription?.Dispose();
		}

		#endregion

		// Functions overriding BaseView
		#region BaseView Functions

		public override void Present()
		{
			// The base presentation runs first, then every field is filled from its model's
			// StringValue, so the fields show the stored data even though they were not being
			// updated while the view was disabled.
			base.Present();

			// initialize the data right before we show it
			crewNameInputField.text = AppManager.I.CrewData.displayNameCD.StringValue;
			// Experience and XP fields are filled from StringValue here, while later updates
			// arrive as integers through the int callbacks and are converted with ToString.
			crewExperienceInputField.text = AppManager.I.CrewData.experienceCD.StringValue;
			faction1NameInputField.text = AppManager.I.CrewData.faction1NameCD.StringValue;
			faction1XPInputField.text = AppManager.I.CrewData.faction1XPCD.StringValue;
			faction2NameInputField.text = AppManager.I.CrewData.faction2NameCD.StringValue;
			faction2XPInputField.text = AppManager.I.CrewData.faction2XPCD.StringValue;
			faction3NameInputField.text = AppManager.I.CrewData.faction3NameCD.StringValue;
			faction3XPInputField.text = AppManager.I.CrewData.faction3XPCD.StringValue;
			faction4NameInputField.text = AppManager.I.CrewData.faction4NameCD.StringValue;
			faction4XPInputField.text = AppManager.I.CrewData.faction4XPCD.StringValue;
			faction5NameInputField.text = AppManager.I.CrewData.faction5NameCD.StringValue;
			faction5XPInputField.text = AppManager.I.CrewData.faction5XPCD.StringValue;
			faction6NameInputField.text = AppManager.I.CrewData.faction6NameCD.StringValue;
			faction6XPInputField.text = AppManager.I.CrewData.faction6XPCD.StringValue;
			faction7NameInputField.text = AppManager.I.CrewData.faction7NameCD.StringValue;
			faction7XPInputField.text = AppManager.I.CrewData.faction7XPCD.StringValue;
			faction8NameInputField.text = AppManager.I.CrewData.faction8NameCD.StringValue;
			faction8XPInputField.text = AppManager.I.CrewData.faction8XPCD.StringValue;

			// Get rid of all of the currently listed elements (so we can regenerate from scratch)
			foreach (JudgeListInstance judgeInstance in charactersNull.GetComponentsInChildren<JudgeListInstance>())
			{
				// Existing entries are collected with GetComponentsInChildren before any new ones
				// are created, so only the entries from an earlier build are returned, along with
				// any added by the OnEnable subscription, and the list is rebuilt without
				// duplicates.
				judgeInstance.Return();
			}

			// Character entries are cleared separately from judge entries because each type is
			// returned through its own component.
			foreach (CharacterListInstance characterInstance in charactersNull.GetComponentsInChildren<CharacterListInstance>())
			{
				characterInstance.Return();
			}

			// add judge if this is a judge game
			if (AppManager.I.gameType == GameType.JUDGE)
				JudgeListInstance.GetJudgeListInstance(charactersNull,(arg)=>
				{
					// The judge entry is created only when the game type is JUDGE and before any
					// character entry; clicking it opens the judge screen without changing
					// CharacterData.
					GeneralPresenter.I.PresentJudgeScreen();
				});

			// add each existing character to the list of character instances
			foreach (CharacterDataModel cdm in AppManager.I.CrewData.characters)
			{
				// Entries are created in the order of CrewData.characters; an empty collection
				// leaves the list with only the judge entry in judge games, or with no entries
				// otherwise.
				CharacterListInstance.GetCharacterListInstance(charactersNull,cdm,(arg) =>
				{
					// C# gives each foreach iteration its own cdm variable, so with three
					// characters each of the three click handlers stores its own character, not
					// the last one in the loop.
					AppManager.I.CharacterData = cdm;
					GeneralPresenter.I.PresentCharacterScreen();
				},null,true);
			}
		}

		/// <summary>
		/// Clears the character list and hides both help views before the base reset, so whether
		/// the view is hidden is left to base.Reset and its hide argument.
		/// </summary>
		public override void Reset(bool hide = true)
		{
			// Get rid of all of the currently listed elements (so we can regenerate from scratch)
			foreach (JudgeListInstance judgeInstance in charactersNull.GetComponentsInChildren<JudgeListInstance>())
			{
				// This uses the same collect-then-return pass as Present, so a later Present
				// starts from an empty list.
				judgeInstance.Return();
			}

			foreach (CharacterListInstance characterInstance in charactersNull.GetComponentsInChildren<CharacterListInstance>())
			{
				characterInstance.Return();
			}

			// make sure the help screens are off
			playerHelpView.gameObject.SetActive(false);
			// Both help views are turned off whatever the game type is, so a help view left open
			// from one game type does not carry over.
			judgeHelpView.gameObject.SetActive(false);

			// The base reset runs last and receives the caller's hide flag unchanged; by default,
			// true.
			base.Reset(hide);
		}

		/// <summary>
		/// Picks the help view for the current game type; a game type other than PLAYER or JUDGE
		/// shows no help.
		/// </summary>
		public override void ShowHelp()
		{
			// Help is shown through the help view's own Present, not by activating its game
			// object, so any setup in HelpView.Present takes place.
			if (AppManager.I.gameType == GameType.PLAYER)
				playerHelpView.Present();
			else if (AppManager.I.gameType == GameType.JUDGE)
				judgeHelpView.Present();
		}

		/// <summary>
		/// Shows the matching help view only when that view's NeedsFirstRun returns true, so
		/// calling this on every presentation shows help once at most for as long as NeedsFirstRun
		/// keeps returning false after the first showing.
		/// </summary>
		public override void ShowHelpIfFirstRun()
		{
			// Game type is checked before NeedsFirstRun, so the judge view's first-run state is
			// not queried in a player game, and the player view's is not queried in a judge game.
			if (AppManager.I.gameType == GameType.PLAYER && playerHelpView.NeedsFirstRun())
				playerHelpView.Present();
			else if (AppManager.I.gameType == GameType.JUDGE && judgeHelpView.NeedsFirstRun())
				judgeHelpView.Present();
		}

		#endregion
		
		// CrewData UI callbacks
		#region CrewData UI Callbacks

		void UpdateCrewName(string value) { if (EventSystem.current.currentSelectedGameObject != crewNameInputField.gameObject) crewNameInputField.text = value; }
		/// <summary>
		/// Each data-to-UI handler writes to its field only while that field is not the selected
		/// object in the EventSystem, so a model change arriving while the user types does not
		/// overwrite the edit in progress; for example, an int value of 12 becomes the text "12"
		/// only when the field is unfocused.
		/// </summary>
		void UpdateCrewXP(int value) { if (EventSystem.current.currentSelectedGameObject != crewExperienceInputField.gameObject) crewExperienceInputField.text = value.ToString(); }

		/// <summary>
		/// The faction handlers repeat the same focus check per field, with name handlers taking
		/// the string as it is and XP handlers converting the integer with ToString.
		/// </summary>
		void UpdateCrewFaction1Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction1NameInputField.gameObject) faction1NameInputField.text = value; }
		void UpdateCrewFaction1XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction1XPInputField.gameObject) faction1XPInputField.text = value.ToString(); }

		void UpdateCrewFaction2Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction2NameInputField.gameObject) faction2NameInputField.text = value; }
		void UpdateCrewFaction2XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction2XPInputField.gameObject) faction2XPInputField.text = value.ToString(); }

		void UpdateCrewFaction3Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction3NameInputField.gameObject) faction3NameInputField.text = value; }
		void UpdateCrewFaction3XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction3XPInputField.gameObject) faction3XPInputField.text = value.ToString(); }

		void UpdateCrewFaction4Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction4NameInputField.gameObject) faction4NameInputField.text = value; }
		void UpdateCrewFaction4XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction4XPInputField.gameObject) faction4XPInputField.text = value.ToString(); }

		void UpdateCrewFaction5Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction5NameInputField.gameObject) faction5NameInputField.text = value; }
		void UpdateCrewFaction5XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction5XPInputField.gameObject) faction5XPInputField.text = value.ToString(); }

		void UpdateCrewFaction6Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction6NameInputField.gameObject) faction6NameInputField.text = value; }
		void UpdateCrewFaction6XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction6XPInputField.gameObject) faction6XPInputField.text = value.ToString(); }

		void UpdateCrewFaction7Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction7NameInputField.gameObject) faction7NameInputField.text = value; }
		void UpdateCrewFaction7XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction7XPInputField.gameObject) faction7XPInputField.text = value.ToString(); }

		void UpdateCrewFaction8Name(string value) { if (EventSystem.current.currentSelectedGameObject != faction8NameInputField.gameObject) faction8NameInputField.text = value; }
		/// <summary>
		/// When a field is skipped because it has focus, its text catches up only when the model
		/// raises its callback again or Present refills it; the deselect listener writes the
		/// field's own text back to the model instead.
		/// </summary>
		void UpdateCrewFaction8XP(int value) { if (EventSystem.current.currentSelectedGameObject != faction8XPInputField.gameObject) faction8XPInputField.text = value.ToString(); }

		#endregion
	}
}
