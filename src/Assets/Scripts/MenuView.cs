/*
 * Drives a slide-out side menu whose entries depend on the current screen. A screen calls one
 * Prepare* method, which shows the view with only the open button visible and binds that button to
 * a matching Present* method. That method adds the screen's entries under menuItemsNull, then
 * hands off to PostPresent, which fills the header texts and animates the panel in. The _seq field
 * holds whichever open or close sequence is running, so each new one kills the last, and every
 * closing path recycles the entries through PoolManager.
 */
using DG.Tweening;
using Opencoding.CommandHandlerSystem;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ZALDELIA.DuskCityCompanion.ExtensionMethods;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element for the slide-out menu
    public class MenuView : BaseView
    {
        public Button backgroundButton;
        public Button menuOpenButton;
        public Button menuCloseButton;
        /// <summary>
        /// Panel moved horizontally to slide the menu; x of 0 is closed and x of -380 is open.
        /// </summary>
        public RectTransform shiftNull;
        /// <summary>
        /// Parent of the per-screen entries; closing finds them here by their MenuInstance
        /// component and recycles them.
        /// </summary>
        public RectTransform menuItemsNull;

        public TextMeshProUGUI usernameText;
        public TextMeshProUGUI appInfoText;

        /// <summary>
        /// Current open or close sequence, killed before a new one starts so the earlier sequence's
        /// remaining callbacks do not run.
        /// </summary>
        private Sequence _seq;

        /// <summary>
        /// Every reference is resolved by path from this transform, so renaming or moving these
        /// children breaks the lookups. Tapping the dimmed background and tapping the close button
        /// both run the animated close.
        /// </summary>
        public void Awake()
        {
            backgroundButton = transform.Find("Background Button").GetComponent<Button>();
            
            menuOpenButton = transform.Find("Menu Null/Menu Open Button").GetComponent<Button>();
            menuCloseButton = transform.Find("Menu Null/Menu Close Button").GetComponent<Button>();
            shiftNull = transform.Find("Menu Null").GetComponent<RectTransform>();
            menuItemsNull = transform.Find("Menu Null/Frame Image/Menu Items Null").GetComponent<RectTransform>();

            usernameText = transform.Find("Menu Null/Frame Image/Logged In Null/Username Text").GetComponent<TextMeshProUGUI>();
            appInfoText = transform.Find("Menu Null/Frame Image/Logged In Null/App Info Text").GetComponent<TextMeshProUGUI>();

            backgroundButton.onClick.SetListener(() =>
            {
                AnimateCloseMenu();
            });

            menuCloseButton.onClick.SetListener(() =>
            {
                AnimateCloseMenu();
            });
        }

        /// <summary>
        /// Puts the button pair in the closed state and binds the open button to this screen's menu
        /// before showing the view; the other Prepare* methods follow the same pattern with a
        /// different Present* target.
        /// </summary>
        public void PrepareGameTypeChoiceMenu()
        {
            menuCloseButton.gameObject.SetActive(false);
            menuOpenButton.gameObject.SetActive(true);
            menuOpenButton.onClick.SetListener(() =>
            {
                PresentGameTypeChoiceMenu();
            });

            Present();
        }

        /// <summary>
        /// The background is hidden first, and PostPresent's first callback turns it back on at
        /// alpha 0 before fading it in. Each entry closes the menu without animation before running
        /// its action.
        /// </summary>
        void PresentGameTypeChoiceMenu()
        {
            backgroundButton.gameObject.SetActive(false);

            MenuInstance.GetMenuInstance(menuItemsNull, "See Help", (args) => {
                CloseMenu();
                GeneralPresenter.I.gameTypeChoiceView.ShowHelp();
            });

            MenuInstance.GetMenuInstance(menuItemsNull, "Log In", (args) => {
                CloseMenu();
                GeneralPresenter.I.PresentLogin();
            });

            MenuInstance.GetMenuInstance(menuItemsNull, "Create Account", (args) => {
                CloseMenu();
                GeneralPresenter.I.PresentCreateAccount();
            });

            PostPresent();
        }

        public void PrepareCrewListScreenMenu()
        {
            menuCloseButton.gameObject.SetActive(false);
            menuOpenButton.gameObject.SetActive(true);
            menuOpenButton.onClick.SetListener(() =>
            {
                PresentCrewListScreenMenu();
            });

            Present();
        }

        void PresentCrewListScreenMenu()
        {
            backgroundButton.gameObject.SetActive(false);

            MenuInstance.GetMenuInstance(menuItemsNull, "See Help", (args) => {
                CloseMenu();
                GeneralPresenter.I.crewListView.ShowHelp();
            });

            PostPresent();
        }

        public void PrepareCrewScreenMenu()
        {
            menuCloseButton.gameObject.SetActive(false);
            menuOpenButton.gameObject.SetActive(true);
            menuOpenButton.onClick.SetListener(() =>
            {
                PresentCrewScreenMenu();
            });

            Present();
        }

        void PresentCrewScreenMenu()
        {
            backgroundButton.gameObject.SetActive(false);

            MenuInstance.GetMenuInstance(menuItemsNull, "See Help", (args) => {
                CloseMenu();
                GeneralPresenter.I.crewView.ShowHelp();
            });

            // Invite Others is offered only while the PlayFab client holds a login session.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                MenuInstance.GetMenuInstance(menuItemsNull, "Invite Others", (args) => {
                    CloseMenu();
                    GeneralPresenter.I.PresentInviteOthersScreen();
                });
            }

            PostPresent();
        }

        public void PrepareJudgeScreenMenu()
        {
            menuCloseButton.gameObject.SetActive(false);
            menuOpenButton.gameObject.SetActive(true);
            menuOpenButton.onClick.SetListener(() =>
            {
                PresentJudgeScreenMenu();
            });

            Present();
        }

        void PresentJudgeScreenMenu()
        {
            backgroundButton.gameObject.SetActive(false);

            MenuInstance.GetMenuInstance(menuItemsNull, "See Help", (args) => {
                CloseMenu();
                GeneralPresenter.I.judgeView.ShowHelp();
            });

            PostPresent();
        }

        public void PrepareCharacterScreenMenu()
        {
            menuCloseButton.gameObject.SetActive(false);
            menuOpenButton.gameObject.SetActive(true);
            menuOpenButton.onClick.SetListener(() =>
            {
                PresentCharacterScreenMenu();
            });

            Present();
        }

        /// <summary>
        /// Adds no entries, so opening shows only the username and app info.
        /// </summary>
        void PresentCharacterScreenMenu()
        {
            backgroundButton.gameObject.SetActive(false);
            
            PostPresent();
        }

        void PostPresent()
        {
            // Version info and the username are read again on each open, so both show current
            // values; an unset username falls back to an empty string before
            // LimitWithElipsesBeginning(25).
            var vi = Resources.Load<VersionInfo>("Settings/Version Info");
            appInfoText.text = $"Dusk City Companion   v {vi.buildId}";
            usernameText.text = PlayerPrefs.GetString(BasePlayfabServerManager.UserNamePrefName, string.Empty).LimitWithElipsesBeginning(25);

            if (_seq != null) _seq.Kill();
            _seq = DOTween.Sequence();

            // Open timeline: at t=0 the panel snaps to x=0 and the background appears fully
            // transparent. The panel then tweens to x=-380 while the background fades to 1 over
            // 0.33 s, and at about t=0.33 the close button replaces the open button.
            var animDur = 0.33f;
            const float SHIFT = 380f;

            _seq.AppendCallback(() =>
            {
                shiftNull.anchoredPosition = Vector2.zero;
                menuOpenButton.gameObject.SetActive(false);
                backgroundButton.gameObject.SetActive(true);
                backgroundButton.CanvasGroup().alpha = 0f;
            });

            _seq.AppendCallback(() =>
            {
                // These tweens are started from inside a callback, so they run on their own
                // outside _seq; killing _seq stops only the later callbacks.
                shiftNull.DOAnchorPos(new Vector2(-SHIFT, 0f), animDur);
                backgroundButton.CanvasGroup().DOFade(1f, animDur);
            });

            _seq.AppendInterval(animDur);

            _seq.AppendCallback(() =>
            {
                menuOpenButton.gameObject.SetActive(false);
                menuCloseButton.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Animated reverse of the open: the panel returns to x=0 and the background fades to 0
        /// over 0.33 s, then the entries are recycled and the buttons reset.
        /// </summary>
        void AnimateCloseMenu()
        {
            if (_seq != null) _seq.Kill();
            _seq = DOTween.Sequence();

            var animDur = 0.33f;

            _seq.AppendCallback(() =>
            {
                shiftNull.DOAnchorPos(Vector2.zero, animDur);
                backgroundButton.CanvasGroup().DOFade(0f, animDur);
            });

            _seq.AppendInterval(animDur);

            // Recycling waits for the interval so the entries stay visible while the panel slides
            // out.
            _seq.AppendCallback(() =>
            {
                var mis = menuItemsNull.GetComponentsInChildren<MenuInstance>();
                for (int i = 0; i < mis.Length; i++)
                {
                    PoolManager.I.Recycle(mis[i]);
                }
                
                menuOpenButton.gameObject.SetActive(true);
                menuCloseButton.gameObject.SetActive(false);
                backgroundButton.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Immediate close used by entry callbacks before they navigate. It also kills tweens
        /// targeting shiftNull and the background's CanvasGroup, because the open animation's
        /// tweens live outside the sequence and would otherwise keep moving the panel after it
        /// snaps to zero.
        /// </summary>
        void CloseMenu()
        {
            if (_seq != null) _seq.Kill();
            DOTween.Kill(shiftNull);
            DOTween.Kill(backgroundButton.CanvasGroup());
            _seq = DOTween.Sequence();

            shiftNull.anchoredPosition = Vector2.zero;

            var mis = menuItemsNull.GetComponentsInChildren<MenuInstance>();
            for (int i = 0; i < mis.Length; i++)
            {
                PoolManager.I.Recycle(mis[i]);
            }

            menuOpenButton.gameObject.SetActive(true);
            menuCloseButton.gameObject.SetActive(false);
            backgroundButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the entries, stops the sequence and snaps the panel closed with a hidden
        /// background before the base reset; the open and close buttons are left as they were.
        /// </summary>
        public override void Reset(bool hide = true)
        {
            var mis = menuItemsNull.GetComponentsInChildren<MenuInstance>();
            for (int i = 0; i < mis.Length; i++)
            {
                PoolManager.I.Recycle(mis[i]);
            }

            if (_seq != null) _seq.Kill();

            shiftNull.anchoredPosition = Vector2.zero;
            backgroundButton.CanvasGroup().alpha = 0f;
            backgroundButton.gameObject.SetActive(false);
            
            base.Reset(hide);
        }
    }
}
