/*
 * Binds one pooled row of the crew list to a CrewDataModel and animates the row's options overlay.
 * GetCrewListInstance pops a row from the "Crew List" pool, wires the select action, subscribes
 * the row to the crew's name and details callbacks and fills the name text. Reset removes those
 * subscriptions and puts the visuals back in the closed state before the row is reused. The open
 * and close handlers share two tween fields, so each click cancels whatever slide or fade is still
 * running before it starts its own.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class CrewListInstance : BaseInstance
    {
        private CrewDataModel _crewData;

        [SerializeField] private Sprite _menuSprite;

        [SerializeField] private Sprite _closeSprite;

        public Button deleteButton;
        public Button leaveButton;
        public Button selectButton;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI detailsText;
        public Button optionsButton;
        public Button optionsCloseButton;
        public Image optionsCloseImage;

        private Tweener _optionsMoveTween = null;
        private Tweener _optionsFadeTween = null;

        public void Awake()
        {
            // Children are found by fixed hierarchy paths. If any of these objects is renamed or
            // moved in the prefab, Find returns null and the GetComponent call throws here.
            selectButton = transform.Find("Select Button").GetComponent<Button>();
            nameText = transform.Find("Select Button/Name Text").GetComponent<TextMeshProUGUI>();
            detailsText = transform.Find("Select Button/Details Text").GetComponent<TextMeshProUGUI>();
            optionsButton = transform.Find("Select Button/Options Button").GetComponent<Button>();
            optionsCloseButton = transform.Find("Select Button/Options Close Button").GetComponent<Button>();
            optionsCloseImage = transform.Find("Select Button/Options Close Button/Image").GetComponent<Image>();

            deleteButton = transform.Find("Delete Button").GetComponent<Button>();
            leaveButton = transform.Find("Leave Button").GetComponent<Button>();

            float animDur = 0.33f;

            // The overlay starts fully transparent, so the first open fade runs from alpha 0 up to
            // 0.75.
            optionsCloseButton.image.color = new Color(0, 0, 0, 0);
            optionsButton.onClick.SetListener(() =>
            {
                // A tween still running from an earlier click is killed first so that two tweens
                // never drive the same anchor or alpha. A killed close tween does not run its
                // OnComplete, so it cannot hide the close button that this handler is about to
                // show.
                if (_optionsMoveTween != null)
                {
                    _optionsMoveTween.Kill();
                }

                if (_optionsFadeTween != null)
                {
                    _optionsFadeTween.Kill();
                }

                optionsButton.gameObject.SetActive(false);
                optionsCloseButton.gameObject.SetActive(true);

                // Slides the select button 80 units left of its resting x of 0 while the overlay
                // fades in. The sprite switches to the close icon only after the fade has
                // finished.
                _optionsMoveTween = selectButton.RectTransform().DOAnchorPosX(-80, animDur);
                _optionsFadeTween = optionsCloseButton.image.DOFade(0.75f, animDur).OnComplete(() =>
                {
                    optionsCloseImage.sprite = _closeSprite;
                });
            });

            optionsCloseButton.onClick.SetListener(() =>
            {
                if (_optionsMoveTween != null)
                {
                    _optionsMoveTween.Kill();
                }

                if (_optionsFadeTween != null)
                {
                    _optionsFadeTween.Kill();
                }

                // The button swap waits for OnComplete, so the close button stays in place until
                // the slide back ends.
                _optionsMoveTween = selectButton.RectTransform().DOAnchorPosX(0, animDur);
                _optionsFadeTween = optionsCloseButton.image.DOFade(0f, animDur).OnComplete(() =>
                {
                    optionsCloseImage.sprite = _menuSprite;
                    optionsCloseButton.gameObject.SetActive(false);
                    optionsButton.gameObject.SetActive(true);
                });
            });

            deleteButton.onClick.SetListener(() =>
            {
                // Both choices call NavigateBack. Only the yes branch deletes the crew, and it
                // deletes before navigating back.
                GeneralPresenter.I.PresentConfirmNoYes("Delete Crew?",
                                                       "Are you sure you want to delete this crew permanently?\r\n\r\nThis is not undoable.",
                                                       () => ViewStackManager.I.NavigateBack(),
                                                       () =>
                                                       {
                                                           _crewData.DeleteCrew();
                                                           ViewStackManager.I.NavigateBack();
                                                       });
            });

            leaveButton.onClick.SetListener(() =>
            {
                GeneralPresenter.I.PresentConfirmNoYes("Leave Crew?",
                                                       "Are you sure you want to leave this crew.",
                                                       () =>
                                                       {
                                                           ViewStackManager.I.NavigateBack();
                                                           Debug.Log("LEAVE NO");
                                                       },
                                                       () =>
                                                       {
                                                           ViewStackManager.I.NavigateBack();
                                                           Debug.Log("LEAVE YES");
                                                       });
            });
        }

        /// <summary>
        /// Returns a pooled row that is already bound to crewData and parented under parent.
        /// SetParent with false keeps the prefab's local layout values. A click on the row calls
        /// action with the args captured for this row.
        /// </summary>
        public static CrewListInstance GetCrewListInstance(RectTransform parent,
                                                     CrewDataModel crewData,
                                                     System.Action<object[]> action,
                                                     object[] args,
                                                     bool enableInteraction = true)
        {
            CrewListInstance li = PoolManager.I.GetPooler("Crew List").Pop<CrewListInstance>();
            li._crewData = crewData;
            li.RectTransform().SetParent(parent, false);

            li.selectButton.onClick.SetListener(() =>
            {
                action(args);
            });
            // Reset leaves the close button active, so every row taken from the pool hides it
            // again here.
            li.optionsCloseButton.gameObject.SetActive(false);
            li.CanvasGroup().SetInteractible(enableInteraction);

            // Reset must remove these subscriptions, or a reused row would keep showing updates
            // from its previous crew. The details handler is attached before ProcessCrewDetails is
            // called, so details reported through CrewDetailsModifiedCallback during that call
            // reach this row.
            li._crewData.displayNameCD.stringCallback += li.UpdateCrewName;
            li._crewData.CrewDetailsModifiedCallback += li.UpdateCrewDetails;
            li.nameText.text = li._crewData.displayNameCD.StringValue;
            li._crewData.ProcessCrewDetails();

            return li;
        }

        /// <summary>
        /// Reset reads _crewData, so it relies on the row having been bound through
        /// GetCrewListInstance. Position, colour and sprite are set directly because killing the
        /// tweens leaves them at whatever value they had reached.
        /// </summary>
        public override void Reset()
        {
            if (_optionsMoveTween != null)
            {
                _optionsMoveTween.Kill();
            }

            if (_optionsFadeTween != null)
            {
                _optionsFadeTween.Kill();
            }

            selectButton.RectTransform().anchoredPosition = Vector2.zero;
            optionsButton.gameObject.SetActive(true);
            optionsCloseButton.gameObject.SetActive(true);
            optionsCloseButton.image.color = new Color(0, 0, 0, 0);
            optionsCloseImage.sprite = _menuSprite;

            _crewData.displayNameCD.stringCallback -= UpdateCrewName;
            _crewData.CrewDetailsModifiedCallback -= UpdateCrewDetails;
            base.Reset();
        }

        private void UpdateCrewName(string value)
        {
            nameText.text = value;
        }

        private void UpdateCrewDetails(string value)
        {
            detailsText.text = value;
        }
    }
}
