/*
 * Pooled row for a character list. Awake wires its child controls once, GetCharacterListInstance
 * pops a row from the "Character List" pooler and binds it to one character, and Reset undoes that
 * binding before reuse. The options toggle slides the select button left while fading in a close
 * control, and deleting asks for confirmation first. The row follows the character's name and
 * details through callbacks and returns itself to the pool when that character is removed from its
 * crew's collection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using Newtonsoft.Json.Linq;
using TMPro;

namespace ZALDELIA.DuskCityCompanion
{
    public class CharacterListInstance : BaseInstance
    {
        public Button deleteButton;
        public Button selectButton;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI detailsText;

        public Button optionsButton;
        public Button optionsCloseButton; // also the options button when options are on 
        public Image optionsCloseImage;

        [SerializeField] private Sprite _menuSprite;
        [SerializeField] private Sprite _closeSprite;

        /// <summary>
        /// Kept so each toggle can kill a slide or fade still running from the previous toggle
        /// before starting its own.
        /// </summary>
        private Tweener _optionsMoveTween;
        private Tweener _optionsFadeTween;

        private CharacterDataModel _characterData;

        /// <summary>
        /// Watches the crew's character collection for removal of this row's character; disposed in
        /// Reset and in its own handler.
        /// </summary>
        private IDisposable _charRemoveSubsription;

        public void Awake()
        {
            selectButton = transform.Find("Select Button").GetComponent<Button>();
            nameText = transform.Find("Select Button/Name Text").GetComponent<TextMeshProUGUI>();
            detailsText = transform.Find("Select Button/Details Text").GetComponent<TextMeshProUGUI>();

            optionsButton = transform.Find("Select Button/Options Button").GetComponent<Button>();
            optionsCloseButton = transform.Find("Select Button/Options Close Button").GetComponent<Button>();
            optionsCloseImage = transform.Find("Select Button/Options Close Button/Image").GetComponent<Image>();

            deleteButton = transform.Find("Delete Button").GetComponent<Button>();

            // Both toggles use the same 0.33 s duration; the close control starts fully
            // transparent so the first open fades it in from zero.
            float animDur = 0.33F;
            optionsCloseButton.image.color = new Color(0f, 0f, 0f, 0f);
            optionsButton.onClick.SetListener(delegate
            {
                if(_optionsMoveTween != null)
                {
                    _optionsMoveTween.Kill();
                }

                if(_optionsFadeTween != null)
                {
                    _optionsFadeTween.Kill();
                }

                optionsButton.gameObject.SetActive(false);
                optionsCloseButton.gameObject.SetActive(true);
                // Opening hides the menu button at once, slides the select button to x = -80 and
                // fades the close control to alpha 0.75; the icon becomes the close sprite only
                // when the fade completes, not if it is killed first.
                _optionsMoveTween = selectButton.RectTransform().DOAnchorPosX(-80, animDur);
                _optionsFadeTween = optionsCloseButton.image.DOFade(0.75F, animDur).OnComplete(() =>
                    {
                        optionsCloseImage.sprite = _closeSprite;
                    });
            });
            optionsCloseButton.onClick.SetListener(delegate
            {
                if(_optionsMoveTween != null)
                {
                    _optionsMoveTween.Kill();
                }

                if(_optionsFadeTween != null)
                {
                    _optionsFadeTween.Kill();
                }

                _optionsMoveTween = selectButton.RectTransform().DOAnchorPosX(0, animDur);
                // Closing reverses it: slide back to x = 0 and fade to 0, and only on completion
                // swap to the menu sprite and switch which button is active, so a re-open that
                // kills this tween leaves the close button showing.
                _optionsFadeTween = optionsCloseButton.image.DOFade(0F, animDur).OnComplete(() =>
                    {
                        optionsCloseImage.sprite = _menuSprite;
                        optionsCloseButton.gameObject.SetActive(false);
                        optionsButton.gameObject.SetActive(true);
                    });
            });

            deleteButton.onClick.SetListener(delegate
            {
                // The first delegate only dismisses the confirmation; the second deletes the bound
                // character and then dismisses it.
                GeneralPresenter.I.PresentConfirmNoYes("Delete Character?", "Are you sure you want to delete this character permanently?\r\n\r\nThis is not undoable.", delegate
                {
                    ViewStackManager.I.NavigateBack();
                }, 
                    delegate
                    {
                        _characterData.DeleteCharacter();
                        ViewStackManager.I.NavigateBack();
                    });
            });
        }

        /// <summary>
        /// Binds a pooled row to one character: action is called with args on each tap of the
        /// select button, and enableInteraction sets the row's canvas group interactable state.
        /// </summary>
        public static CharacterListInstance GetCharacterListInstance(RectTransform parent, CharacterDataModel characterData, Action<object[]> action, object[] args, bool enableInteraction = true)
        {
            CharacterListInstance cli = PoolManager.I.GetPooler("Character List").Pop<CharacterListInstance>();
            cli._characterData = characterData;
            cli.RectTransform().SetParent(parent, false);

			cli.selectButton.onClick.SetListener(delegate {
                action(args);
            });

            cli.optionsCloseButton.gameObject.SetActive(false);
            cli.CanvasGroup().SetInteractible(enableInteraction);
			cli._characterData.displayNameCD.stringCallback += cli.UpdateCharacterName;
            cli._characterData.CharacterDetailsModifiedCallback += cli.UpdateCharacterDetails;
            cli.nameText.text = cli._characterData.displayNameCD.StringValue;
            // The details callback is subscribed before ProcessCharacterDetails runs, so details
            // it reports through CharacterDetailsModifiedCallback reach this row; the name is
            // copied directly from its current value.
            cli._characterData.ProcessCharacterDetails();

            // Removals are matched by id, so removing another character from the same crew is
            // ignored; on a match the subscription is disposed and the row returns itself to the
            // pool.
            cli._charRemoveSubsription = characterData.crewParent.characters.ObserveRemove().Subscribe(evt => {
                if(evt.Value.id == characterData.id)
                {
                    cli._charRemoveSubsription.Dispose();
                    cli.Return();
                }
            });
            
            return cli;
        }

        /// <summary>
        /// Restores the closed layout, stops running tweens and unsubscribes from this character's
        /// callbacks, so a reused row does not receive updates for the old character, then hands
        /// off to the base reset.
        /// </summary>
        public override void Reset()
        {
            _charRemoveSubsription.Dispose();
            if(_optionsMoveTween != null)
            {
                _optionsMoveTween.Kill();
            }

            if(_optionsFadeTween != null)
            {
                _optionsFadeTween.Kill();
            }

            selectButton.RectTransform().anchoredPosition = Vector2.zero;
            optionsButton.gameObject.SetActive(true);
            optionsCloseButton.gameObject.SetActive(true);
            optionsCloseButton.image.color = new Color(0f, 0f, 0f, 0f);
            optionsCloseImage.sprite = _menuSprite;
            _characterData.displayNameCD.stringCallback -= UpdateCharacterName;
            _characterData.CharacterDetailsModifiedCallback -= UpdateCharacterDetails;
            base.Reset();
        }

        private void UpdateCharacterName(string value)
        {
            nameText.text = value;
        }

        private void UpdateCharacterDetails(string value)
        {
            detailsText.text = value;
        }
    }
}
