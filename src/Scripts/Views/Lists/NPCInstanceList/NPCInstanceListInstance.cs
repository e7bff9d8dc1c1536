/*
 * Binds one pooled row of the NPC instance list to an NPCInstanceDataModel and shows the character
 * name, the NPC's display name and an editable luck value. Luck changes from the step buttons and
 * from the input field all go through luckCD.UpdateStringValue. The field is refreshed only
 * through the luckCD int callback. GetNPCInstanceListInstance binds the row and watches the crew's
 * NPC list, so the row returns itself to the pool when its NPC is removed. Reset ends that watch
 * and the callbacks. The options slide and fade share two tween fields, as in the crew list row.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
    public class NPCInstanceListInstance : BaseInstance
    {
        private NPCInstanceDataModel _npcInstanceData;

        [SerializeField] private Sprite _menuSprite;

        [SerializeField] private Sprite _closeSprite;

        public Button deleteButton;
        public Button selectButton;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI detailsText;
        public Button luckNeg5Button;
        public Button luckNeg1Button;
        public TMP_InputField luckInputField;
        public Button luckPos1Button;
        public Button luckPos5Button;
        public Button optionsButton;
        public Button infoButton;
        public Button portraitButton;
        public Button optionsCloseButton;
        public Image optionsCloseImage;

        private Tweener _optionsMoveTween = null;
        private Tweener _optionsFadeTween = null;

        /// <summary>
        /// Both the removal callback and Reset end the subscription to the crew's NPC list through
        /// this field.
        /// </summary>
        private System.IDisposable _npcRemoveSubsription;

        public void Awake()
        {
            // Children are found by fixed hierarchy paths. If any of these objects is renamed or
            // moved in the prefab, GetComponent throws on the null result.
            deleteButton = transform.Find("Delete Button").GetComponent<Button>();
            selectButton = transform.Find("Select Button").GetComponent<Button>();
            nameText = transform.Find("Select Button/Name Text").GetComponent<TextMeshProUGUI>();
            detailsText = transform.Find("Select Button/Details Text").GetComponent<TextMeshProUGUI>();
            luckNeg5Button = transform.Find("Select Button/Luck -5 Button").GetComponent<Button>();
            luckNeg1Button = transform.Find("Select Button/Luck -1 Button").GetComponent<Button>();
            luckInputField = transform.Find("Select Button/Luck InputField").GetComponent<TMP_InputField>();
            luckPos1Button = transform.Find("Select Button/Luck +1 Button").GetComponent<Button>();
            luckPos5Button = transform.Find("Select Button/Luck +5 Button").GetComponent<Button>();
            optionsButton = transform.Find("Select Button/Options Button").GetComponent<Button>();
            infoButton = transform.Find("Select Button/Info Button").GetComponent<Button>();
            portraitButton = transform.Find("Select Button/Portrait Button").GetComponent<Button>();
            optionsCloseButton = transform.Find("Select Button/Options Close Button").GetComponent<Button>();
            optionsCloseImage = transform.Find("Select Button/Options Close Button/Image").GetComponent<Image>();

            // All four step buttons go through AdjustLuck, which keeps the result within 0 to 999.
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

            // Submitting and losing focus both pass the typed text to luckCD unchanged. No clamp
            // is applied on this path, unlike the step buttons.
            luckInputField.onSubmit.AddListener((string value) =>
            {
                _npcInstanceData.luckCD.UpdateStringValue(value);
            });

            luckInputField.onDeselect.AddListener((string value) =>
            {
                _npcInstanceData.luckCD.UpdateStringValue(value);
            });

            infoButton.onClick.SetListener(() =>
            {
                // The NPC is stored on AppManager before PresentNPCInstanceScreen is called. The
                // info and portrait buttons differ only in the PortraitActive flag they set.
                AppManager.I.NPCInstanceData = _npcInstanceData;
                GeneralPresenter.I.npcInstanceView.PortraitActive = false;
                GeneralPresenter.I.PresentNPCInstanceScreen();
            });

            portraitButton.onClick.SetListener(() =>
            {
                  AppManager.I.NPCInstanceData = _npcInstanceData;
                  GeneralPresenter.I.npcInstanceView.PortraitActive = true;
                  GeneralPresenter.I.PresentNPCInstanceScreen();
            });
            float animDur = 0.33f;

            optionsCloseButton.image.color = new Color(0, 0, 0, 0);
            optionsButton.onClick.SetListener(() =>
            {
                // Killing first stops two tweens from driving the same anchor or alpha. A killed
                // close tween never runs its OnComplete, so it cannot undo the button swap below.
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

                // The button swap waits for OnComplete, so an open click during the slide back
                // kills this tween before the swap happens.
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
                // Both choices navigate back. Only yes deletes the NPC, and it deletes before
                // navigating back.
                GeneralPresenter.I.PresentConfirmNoYes("Delete NPC?",
                                                       "Are you sure you want to delete this NPC permanently?\r\n\r\nThis is not undoable.",
                                                       () => ViewStackManager.I.NavigateBack(),
                                                       () =>
                                                       {
                                                           _npcInstanceData.DeleteNPCInstance();
                                                           ViewStackManager.I.NavigateBack();
                                                       });
            });
        }

        /// <summary>
        /// args defaults to null, so action may receive null when the caller omits it.
        /// </summary>
        public static NPCInstanceListInstance GetNPCInstanceListInstance(RectTransform parent,
                                                                         NPCInstanceDataModel npcInstanceData,
                                                                         System.Action<object[]> action,
                                                                         object[] args = null,
                                                                         bool enableInteraction = true)
        {
            NPCInstanceListInstance nili = PoolManager.I.GetPooler("NPC Instance List").Pop<NPCInstanceListInstance>();
            nili._npcInstanceData = npcInstanceData;
            nili.RectTransform().SetParent(parent, false);

            nili.selectButton.onClick.SetListener(() =>
            {
                action(args);
            });
            nili.optionsCloseButton.gameObject.SetActive(false);
            nili.CanvasGroup().SetInteractible(enableInteraction);

            // The details text is set once from the NPC's display name and is not subscribed to,
            // so later changes to it are not shown.
            nili.detailsText.text = nili._npcInstanceData.NPCData().displayName;

            nili._npcInstanceData.charNameCD.stringCallback += nili.UpdateCharacterName;
            nili._npcInstanceData.luckCD.intCallback += nili.UpdateLuck;
            nili.nameText.text = nili._npcInstanceData.charNameCD.StringValue;
            // Luck is zero-padded to three digits, for example 7 becomes "007" and 45 becomes
            // "045".
            nili.luckInputField.text = nili._npcInstanceData.luckCD.IntValue.ToString("000");


            // The callback reads nili._npcRemoveSubsription, which is assigned once Subscribe
            // returns; it fires only on a later removal. Removals are matched by id, so removing
            // other NPCs from the crew leaves this row alone.
            nili._npcRemoveSubsription = npcInstanceData.crewParent.npcInstances.ObserveRemove().Subscribe( evt =>
             {
                 if (evt.Value.id == npcInstanceData.id)
                 {
                     nili._npcRemoveSubsription.Dispose();
                     nili.Return();
                 }
             });

            return nili;
        }

        /// <summary>
        /// Reset disposes the subscription before anything else. It relies on the row having been
        /// bound through GetNPCInstanceListInstance, because only that method sets
        /// _npcRemoveSubsription and _npcInstanceData.
        /// </summary>
        public override void Reset()
        {
            _npcRemoveSubsription.Dispose();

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

            // These subscriptions are removed so that a reused row stops following its previous
            // NPC's name and luck.
            _npcInstanceData.charNameCD.stringCallback -= UpdateCharacterName;
            _npcInstanceData.luckCD.intCallback -= UpdateLuck;
            
            base.Reset();
        }

        private void UpdateCharacterName(string value)
        {
            nameText.text = value;
        }

        /// <summary>
        /// For example, luck 997 with +5 gives 1002, which is clamped to 999. At 999, +5 gives 999
        /// again, so nothing is sent. Luck 3 with -5 gives 0.
        /// </summary>
        private void AdjustLuck(int value)
        {
            int prLuck = _npcInstanceData.luckCD.IntValue;
            int newLuck = Mathf.Clamp(prLuck + value, 0, 999);

            if (newLuck != prLuck)
            {
                _npcInstanceData.luckCD.UpdateStringValue(newLuck.ToString());
            }
        }

        /// <summary>
        /// UpdateLuck is called through luckCD.intCallback. When the field is not selected, the
        /// value is written zero-padded, so 12 shows as "012".
        /// </summary>
        private void UpdateLuck(int value)
        {
            if (EventSystem.current.currentSelectedGameObject != luckInputField.gameObject) //NOTE: This is to avoid overwriting field while player is typing into it.
            { 
                luckInputField.text = value.ToString("000");
            }
        }
    }
}
