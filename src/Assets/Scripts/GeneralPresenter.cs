/*
 * Finds each screen view under the main canvas by its child name, prepares all of them, and
 * exposes paired Present and Hide methods that control which screens are visible. Each Present
 * method builds a present delegate and a hide delegate that calls the matching Hide method. It
 * passes both, with a view-type constant from AppManager, to
 * ViewStackManager.I.AddToViewStackAndShow, so screens are shown and taken down through that
 * stack. The overlay view is shared: it serves as a backdrop, a message box with a loading wheel,
 * and a tap target, and many Hide methods reset it. Awake must run before InitializeViews, which
 * uses the fields that Awake fills.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using DG.Tweening;

namespace ZALDELIA.DuskCityCompanion
{
	public class GeneralPresenter : BasePresenter
	{
		/// <summary>
		/// Backing field for I. Only the first GeneralPresenter whose Awake runs sets it, and later
		/// instances never replace it. The Present and Hide delegates below act through I, so they
		/// work on that first instance's views.
		/// </summary>
		private static GeneralPresenter _instance = null;
		/// <summary>
		/// Every view field below is overwritten in Awake by a lookup under the main canvas, so a
		/// value assigned in the Inspector is replaced.
		/// </summary>
		public SplashView splashView;
		public BackgroundView backgroundView;
		public CreateAccountView createAccountView;
		public LoginView loginView;
		public GameTypeChoiceView gameTypeChoiceView;
		public CrewListView crewListView;
		public EditTextView editTextView;
		public JudgeView judgeView;
		public NPCListView npcListView;
		public NPCInstanceView npcInstanceView;
		public CrewView crewView;
		public CharacterView characterView;
		public CartelListView cartelListView;
		public CartelView cartelView;
		public SpecialtyListView specialtyListView;
		public SpecialtyView specialtyView;
		public QuirkListView quirkListView;
		public QuirkView quirkView;
		public ForegroundView foregroundView;
		public MenuView menuView;
		public OverlayView overlayView;
		public ConfirmView confirmView;
		public InviteOthersView inviteOthersView;
		public JoinCrewView joinCrewView;

		/// <summary>
		/// Returns null until some instance's Awake has run.
		/// </summary>
		public static GeneralPresenter I{ get { return _instance; } }

		/// <summary>
		/// Unity calls this when the object loads. It claims the singleton slot only if it is
		/// empty, but it fills this instance's view fields either way.
		/// </summary>
		public void Awake()
		{
			if (_instance == null) {
				_instance = this;
			}
			// GameObject.Find resolves this as an absolute path to a root object. Each view must
			// be a direct child with exactly this name: if a child is renamed or missing,
			// Transform.Find returns null and the GetComponent call on it throws.
			Transform canvas = GameObject.Find ("/Main Canvas").transform;
			splashView = canvas.Find ("Splash View").GetComponent<SplashView>();
			backgroundView = canvas.Find ("Background View").GetComponent<BackgroundView> ();
			createAccountView = canvas.Find ("Create Account View").GetComponent<CreateAccountView>();
			loginView = canvas.Find ("Login View").GetComponent<LoginView> ();
			gameTypeChoiceView = canvas.Find ("Game Type Choice View").GetComponent<GameTypeChoiceView>();
			crewListView = canvas.Find ("Crew List View").GetComponent<CrewListView> ();
			editTextView = canvas.Find ("Edit Text View").GetComponent<EditTextView> ();
			judgeView = canvas.Find ("Judge View").GetComponent<JudgeView>();
			npcListView = canvas.Find ("NPC List View").GetComponent<NPCListView> ();
			npcInstanceView = canvas.Find ("NPC View").GetComponent<NPCInstanceView> ();
			crewView = canvas.Find ("Crew View").GetComponent<CrewView>();
			characterView = canvas.Find ("Character View").GetComponent<CharacterView>();
			cartelListView = canvas.Find ("Cartel List View").GetComponent<CartelListView> ();
			cartelView = canvas.Find ("Cartel View").GetComponent<CartelView> ();
			specialtyListView = canvas.Find ("Specialty List View").GetComponent<SpecialtyListView> ();
			specialtyView = canvas.Find ("Specialty View").GetComponent<SpecialtyView> ();
			foregroundView = canvas.Find ("Foreground View").GetComponent<ForegroundView> ();
			quirkListView = canvas.Find ("Quirk List View").GetComponent<QuirkListView> ();
			quirkView = canvas.Find ("Quirk View").GetComponent<QuirkView> ();
			menuView = canvas.Find ("Menu View").GetComponent<MenuView>();
			overlayView = canvas.Find ("Overlay View").GetComponent<OverlayView>();
			confirmView = canvas.Find ("Confirm View").GetComponent<ConfirmView>();
			inviteOthersView = canvas.Find ("Invite Others View").GetComponent<InviteOthersView> ();
			joinCrewView = canvas.Find ("Join Crew View").GetComponent<JoinCrewView> ();
		}

		/// <summary>
		/// Runs in two passes. First, every view receives Initialize(this). Then each view is given
		/// Reset(true), the same call the Hide methods use to take a screen down, so no screen is
		/// up until a Present method shows it.
		/// </summary>
		public override void InitializeViews()
		{
			splashView.Initialize(this);
			backgroundView.Initialize(this);
			createAccountView.Initialize (this);
			loginView.Initialize (this);
			gameTypeChoiceView.Initialize (this);
			crewListView.Initialize (this);
			editTextView.Initialize (this);
			judgeView.Initialize (this);
			npcListView.Initialize(this);
			npcInstanceView.Initialize (this);
			crewView.Initialize (this);
			characterView.Initialize (this);
			cartelListView.Initialize (this);
			cartelView.Initialize (this);
			specialtyListView.Initialize (this);
			specialtyView.Initialize (this);
			quirkListView.Initialize (this);
			quirkView.Initialize (this);
			foregroundView.Initialize (this);
			menuView.Initialize (this);
			overlayView.Initialize (this);
			confirmView.Initialize (this);
			inviteOthersView.Initialize (this);
			joinCrewView.Initialize (this);

			splashView.Reset(true);
			backgroundView.Initialize (this);
			createAccountView.Reset (true);
			loginView.Reset (true);
			gameTypeChoiceView.Reset(true);
			crewListView.Reset (true);
			editTextView.Reset (true);
			judgeView.Reset (true);
			npcListView.Reset (true);
			npcInstanceView.Reset (true);
			crewView.Reset (true);
			characterView.Reset (true);
			cartelListView.Reset (true);
			cartelView.Reset (true);
			specialtyListView.Reset (true);
			specialtyView.Reset (true);
			quirkListView.Reset (true);
			quirkView.Reset (true);
			foregroundView.Reset (true);
			menuView.Reset (true);
			overlayView.Reset(true);
			confirmView.Reset (true);
			inviteOthersView.Reset(true);
			joinCrewView.Reset (true);
		}

		/// <summary>
		/// Shows the overlay as a message box. showLoadingWheel sets the loading indicator's active
		/// state directly. With canDismiss, SetListener gives the background button a HideOverlay
		/// handler; without it, the button's runtime listeners are removed. A null or empty message
		/// deactivates the text object instead of showing blank text.
		/// </summary>
		public void PresentMessageOverlay(string message, bool showLoadingWheel = false, bool canDismiss = false)
		{
			overlayView.Present ();
			overlayView.loadingNull.gameObject.SetActive (showLoadingWheel);
			if (canDismiss) {
				overlayView.backgroundButton.onClick.SetListener(()=>{HideOverlay();});
			} else {
				overlayView.backgroundButton.onClick.RemoveAllListeners();
			}
			if (!string.IsNullOrEmpty(message)) {
				overlayView.messageText.gameObject.SetActive (true);
				overlayView.messageText.text = message;
			} else {
				overlayView.messageText.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Changes only the text. It does not present the overlay and does not reactivate a text
		/// object that an empty message deactivated, so use it after PresentMessageOverlay was
		/// called with a non-empty message.
		/// </summary>
		public void UpdateOverlay(string message)
		{
			overlayView.messageText.text = message;
		}

		/// <summary>
		/// Shows the overlay as a backdrop only, without touching the loading wheel or the message
		/// text. With canDismiss, a tap calls ViewStackManager.I.NavigateBack, which goes back
		/// through the view stack instead of hiding just the overlay; without it, the runtime
		/// listeners are removed.
		/// </summary>
		public void PresentBackgroundOverlay(bool canDismiss = true)
		{
			overlayView.Present ();
			if (canDismiss) {
				overlayView.backgroundButton.onClick.SetListener(()=>{ViewStackManager.I.NavigateBack();});
			} else {
				overlayView.backgroundButton.onClick.RemoveAllListeners();
			}
		}

		/// <summary>
		/// Switches the loading wheel off before resetting. PresentBackgroundOverlay never sets the
		/// wheel, so without this a later backdrop could show a wheel left on by
		/// PresentMessageOverlay.
		/// </summary>
		public void HideOverlay() {
			overlayView.loadingNull.gameObject.SetActive (false);
			overlayView.Reset(true);
		}

		/// <summary>
		/// Shows the confirm dialog with one OK button over a backdrop that cannot be dismissed, so
		/// a tap outside does nothing and the user must answer through the dialog. The object[]
		/// argument passed to each delegate is ignored here.
		/// </summary>
		public void PresentConfirmOk(string title, string message, UnityAction okCallback) {
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (false);
				I.confirmView.PresentOkButton (title, message, okCallback);
			};
			Action<object[]> hide = o => {
				I.HideConfirm ();
			};
			ViewStackManager.I.AddToViewStackAndShow (AppManager.ViewTypeCreateAccount, this, present, hide, false);
		}

		/// <summary>
		/// Same flow as PresentConfirmOk, but the dialog has separate No and Yes callbacks.
		/// </summary>
		public void PresentConfirmNoYes(string title, string message, UnityAction noCallback, UnityAction yesCallback) {
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (false);
				I.confirmView.PresentYesNoButton (title, message, noCallback, yesCallback);
			};
			Action<object[]> hide = o => {
				I.HideConfirm ();
			};
			ViewStackManager.I.AddToViewStackAndShow (AppManager.ViewTypeCreateAccount, this, present, hide, false);
		}

		/// <summary>
		/// Same flow again, with Cancel, No and Yes callbacks.
		/// </summary>
		public void PresentConfirmCancelNoYes(string title, string message, UnityAction cancelCallback, UnityAction noCallback, UnityAction yesCallback) {
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (false);
				I.confirmView.PresentYesNoCancelButton (title, message, cancelCallback, noCallback, yesCallback);
			};
			Action<object[]> hide = o => {
				I.HideConfirm ();
			};
			ViewStackManager.I.AddToViewStackAndShow (AppManager.ViewTypeCreateAccount, this, present, hide, false);
		}

		/// <summary>
		/// The hide delegate of each of the three confirm methods calls this, and it resets both
		/// the backdrop and the dialog.
		/// </summary>
		public void HideConfirm()
		{
			I.overlayView.Reset(true);
			I.confirmView.Reset(true);
		}

		/// <summary>
		/// Presents the overlay with plain Present, so its background button keeps whatever runtime
		/// listeners it already has, and then shows the account form over it.
		/// </summary>
		public void PresentCreateAccount()
		{
			Action<object[]> present = o => {
				I.overlayView.Present();
				I.createAccountView.Present();
			};
			Action<object[]> hide = o => {
				I.HideCreateAccount();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCreateAccount, this, present, hide, false);
		}

		public void HideCreateAccount()
		{
			I.overlayView.Reset(true);
			I.createAccountView.Reset(true);
		}

		/// <summary>
		/// Login sits over a dismissable backdrop, so tapping outside the form navigates back
		/// through the view stack.
		/// </summary>
		public void PresentLogin()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay();
				I.loginView.Present();
			};
			Action<object[]> hide = o => {
				I.HideLogin();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeLogin, this, present, hide, false);
		}

		public void HideLogin()
		{
			I.overlayView.Reset(true);
			I.loginView.Reset(true);
		}

		/// <summary>
		/// Presents the view first, then sets up the menu for this screen, then lets the view show
		/// its first-run help.
		/// </summary>
		public void PresentGameTypeChoice()
		{
			Action<object[]> present = o => {
				I.gameTypeChoiceView.Present();
				I.menuView.PrepareGameTypeChoiceMenu ();
				I.gameTypeChoiceView.ShowHelpIfFirstRun ();
			};
			Action<object[]> hide = o => {
				I.HideGameTypeChoice();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeGameTypeChoice, this, present, hide, false, true);
		}

		public void HideGameTypeChoice()
		{
			I.gameTypeChoiceView.Reset(true);
			I.menuView.Reset (true);
			I.menuView.Reset (true);
		}

		/// <summary>
		/// Hides the game type choice screen before showing the crew list, so going forward from
		/// the choice screen does not leave it up. The background view is presented here as well.
		/// </summary>
		public void PresentCrewList()
		{
			Action<object[]> present = o => {
				HideGameTypeChoice();
				I.backgroundView.Present();
				I.crewListView.Present();
				I.foregroundView.Present ();
				I.menuView.PrepareCrewListScreenMenu ();
				I.crewListView.ShowHelpIfFirstRun ();
			};
			Action<object[]> hide = o => {
				I.HideCrewList();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCrewList, this, present, hide);
		}

		/// <summary>
		/// Leaves backgroundView up; only the crew list, the menu and the foreground are reset.
		/// </summary>
		public void HideCrewList()
		{
			I.crewListView.Reset(true);
			I.menuView.Reset (true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Presents the crew view, then the foreground, then the crew menu, and lets the view show
		/// its first-run help.
		/// </summary>
		public void PresentCrewScreen()
		{
			Action<object[]> present = o => {
				I.crewView.Present();
				I.foregroundView.Present ();
				I.menuView.PrepareCrewScreenMenu ();
				I.crewView.ShowHelpIfFirstRun ();
			};
			Action<object[]> hide = o => {
				I.HideCrewScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCrew, this, present, hide, true);
		}

		public void HideCrewScreen()
		{
			I.crewView.Reset(true);
			I.menuView.Reset (true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Presents only the invite view, but HideInviteOthersScreen also hides the overlay and
		/// resets the foreground.
		/// </summary>
		public void PresentInviteOthersScreen()
		{
			Action<object[]> present = o => {
				I.inviteOthersView.Present ();
			};
			Action<object[]> hide = o => {
				I.HideInviteOthersScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeInviteOthers, this, present, hide, true);
		}

		/// <summary>
		/// Calls HideOverlay rather than overlayView.Reset, so the loading wheel is switched off as
		/// well.
		/// </summary>
		public void HideInviteOthersScreen()
		{
			I.HideOverlay ();
			I.inviteOthersView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Shows the join form over a dismissable backdrop, with the foreground presented after it.
		/// </summary>
		public void PresentJoinCrewScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.joinCrewView.Present ();
				I.foregroundView.Present ();
			};
			Action<object[]> hide = o => {
				I.HideJoinCrewScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeInviteOthers, this, present, hide, true);
		}

		public void HideJoinCrewScreen()
		{
			I.HideOverlay ();
			I.joinCrewView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Skips judgeView.Present when the view is already active in the hierarchy, for example
		/// after HideNPCInstanceScreen has reactivated its object. The foreground and the judge
		/// menu are set up on every run.
		/// </summary>
		public void PresentJudgeScreen()
		{
			Action<object[]> present = o => {
				if(!I.judgeView.gameObject.activeInHierarchy) {
					I.judgeView.Present();
				}
				I.foregroundView.Present ();
				I.menuView.PrepareJudgeScreenMenu ();
			};
			Action<object[]> hide = o => {
				I.HideJudgeScreen ();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeJudge, this, present, hide, true);
		}

		public void HideJudgeScreen()
		{
			I.judgeView.Reset(true);
			I.menuView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Same pattern as the crew screen: view, foreground, character menu, first-run help.
		/// </summary>
		public void PresentCharacterScreen()
		{
			Action<object[]> present = o => {
				I.characterView.Present();
				I.foregroundView.Present ();
				I.menuView.PrepareCharacterScreenMenu ();
				I.characterView.ShowHelpIfFirstRun ();
			};
			Action<object[]> hide = o => {
				I.HideCharacterScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCharacter, this, present, hide, true);
		}

		public void HideCharacterScreen()
		{
			I.characterView.Reset(true);
			I.menuView.Reset (true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// The cartel, specialty, quirk and NPC list screens share one pattern: a dismissable
		/// backdrop, the list view, then the foreground. Their Hide methods reset the overlay too.
		/// </summary>
		public void PresentCartelListScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.cartelListView.Present();
				I.foregroundView.Present ();
			};
			Action<object[]> hide = o => {
				I.HideCartelListScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCartelList, this, present, hide, true);
		}

		public void HideCartelListScreen()
		{
			I.overlayView.Reset (true);
			I.cartelListView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// The present closure captures cartelId, so every run of that delegate presents the same
		/// cartel.
		/// </summary>
		public void PresentCartelScreenWithID(string cartelId)
		{
			Action<object[]> present = o => {
				I.cartelView.PresentWithID(cartelId);
				I.foregroundView.Present();
			};
			Action<object[]> hide = o => {
				I.HideCartelScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeCartel, this, present, hide, true);
		}

		/// <summary>
		/// Leaves the overlay unchanged; only the cartel view and the foreground are reset.
		/// </summary>
		public void HideCartelScreen()
		{
			I.cartelView.Reset(true);
			I.foregroundView.Reset (true);
		}

		public void PresentSpecialtyListScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.specialtyListView.Present();
				I.foregroundView.Present ();
			};
			Action<object[]> hide = o => {
				I.HideSpecialtyListScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeSpecialtyList, this, present, hide, true);
		}

		public void HideSpecialtyListScreen()
		{
			I.overlayView.Reset (true);
			I.specialtyListView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// The present closure captures specialtyId, as with the cartel screen.
		/// </summary>
		public void PresentSpecialtyScreenWithID(string specialtyId)
		{
			Action<object[]> present = o => {
				I.specialtyView.PresentWithID(specialtyId);
				I.foregroundView.Present();
			};
			Action<object[]> hide = o => {
				I.HideSpecialtyScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeSpecialty, this, present, hide, true);
		}

		/// <summary>
		/// As with the cartel screen, the overlay is not reset here.
		/// </summary>
		public void HideSpecialtyScreen()
		{
			I.specialtyView.Reset(true);
			I.foregroundView.Reset (true);
		}

		public void PresentQuirkListScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.quirkListView.Present();
				I.foregroundView.Present ();
			};
			Action<object[]> hide = o => {
				I.HideQuirkListScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeQuirkList, this, present, hide);
		}

		public void HideQuirkListScreen()
		{
			I.overlayView.Reset (true);
			I.quirkListView.Reset(true);
			I.foregroundView.Reset (true);
		}

		/// <summary>
		/// Stores quirkData in AppManager.I.QuirkData at call time, not inside the present
		/// delegate, and quirkView.Present receives no data itself. A second call overwrites the
		/// stored value.
		/// </summary>
		public void PresentQuirkScreenWithData(QuirkDataModel quirkData)
		{
			AppManager.I.QuirkData = quirkData;
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.quirkView.Present();
				I.foregroundView.Present();
			};
			Action<object[]> hide = o => {
				I.HideQuirkScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeQuirk, this, present, hide);
		}

		public void HideQuirkScreen()
		{
			I.overlayView.Reset (true);
			I.quirkView.Reset(true);
			I.foregroundView.Reset(true);
		}

		public void PresentNPCListScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay (true);
				I.npcListView.Present();
				I.foregroundView.Present();
			};
			Action<object[]> hide = o => {
				I.HideNPCListScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeNPCList, this, present, hide);
		}

		public void HideNPCListScreen()
		{
			I.overlayView.Reset(true);
			I.npcListView.Reset(true);
			I.foregroundView.Reset(true);
		}

		/// <summary>
		/// Besides the usual backdrop and foreground, this deactivates the judge view's object and
		/// the background logo. HideNPCInstanceScreen switches both back on, so the two methods
		/// must change together.
		/// </summary>
		public void PresentNPCInstanceScreen()
		{
			Action<object[]> present = o => {
				I.PresentBackgroundOverlay(true);
				I.npcInstanceView.Present();
				I.foregroundView.Present();
				I.judgeView.gameObject.SetActive(false);
				I.backgroundView.logoImage.gameObject.SetActive(false);
			};
			Action<object[]> hide = o => {
				I.HideNPCInstanceScreen();
			};
			ViewStackManager.I.AddToViewStackAndShow(AppManager.ViewTypeNPCInstance, this, present, hide);
		}

		/// <summary>
		/// Sets the judge view's object and the logo active whatever state they were in before
		/// PresentNPCInstanceScreen ran.
		/// </summary>
		public void HideNPCInstanceScreen()
		{
			I.overlayView.Reset(true);
			I.npcInstanceView.Reset(true);
			I.foregroundView.Reset(true);
			I.judgeView.gameObject.SetActive(true);
			I.backgroundView.logoImage.gameObject.SetActive(true);
		}
	}
}
