/*
 * Multi-frame help overlay whose children named "Frame 0", "Frame 1" and so on are shown one at a
 * time. Present hides and offsets the frames and calls AdvanceFrame, which moves the view under
 * the canvas root, slides and fades the previous frame out and the next in, and after the last
 * frame fades the view off, restores its original parent and can send a message upwards. Taps,
 * clicks, Escape and the click-through button all advance, with an Animating flag ignoring input
 * for 0.5 s after each step. Each step stores helpKey in PlayerPrefs, which NeedsFirstRun reads to
 * decide on automatic display.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZALDELIA.DuskCityCompanion;

namespace ZALDELIA
{
    public class HelpView : BaseView
    {
        public string helpKey;
        public Button clickThroughButton;

        public bool autoDisplay = true;
        public bool animateTransformIn = true;
        public bool animateFadeIn = true;
        public bool animateTransformOut = true;
        public bool animateFadeOut = true;

        public bool Displaying { get; private set; }

        public bool Animating { get; private set; }

        public string afterSeqSendMessageUpwards;

        /// <summary>
        /// _frameNumber is the index of the next frame to show; _prevFrame is the frame now on
        /// screen, moved out by the next step.
        /// </summary>
        private Transform _origParent;
        private int _frameNumber;
        private CanvasGroup _prevFrame;

        /// <summary>
        /// Frames start 15 units left of their resting x, come in to x = 0 and leave toward x = 15;
        /// each move, fade and input lock lasts 0.5 s.
        /// </summary>
        private float _xTravel = 15f, _animDur = 0.5f;

        public void Awake()
        {
            clickThroughButton = transform.Find("Click through button").GetComponent<Button>();
            clickThroughButton.onClick.SetListener(delegate
            {
                AdvanceFrame();
            });

            _origParent = transform.parent;
            var tmpPros = GetComponentsInChildren<TMPro.TextMeshProUGUI>();
            foreach(var tmp in tmpPros)
            {
                // Only texts containing '[' are passed through PlatformMessageParse, once in
                // Awake.
                if (tmp.text.Contains("["))
                {
                    tmp.text = tmp.text.PlatformMessageParse();
                }
            }
        }

        /// <summary>
        /// Shows frame 0 at once, without Present's fade or slide, while still locking input for
        /// 0.5 s and storing helpKey when that delay ends. Unlike Present it shifts every frame
        /// left by 15 whatever animateTransformIn says, then snaps frame 0 to x = 0 at full alpha.
        /// </summary>
        public void ForceOn()
        {
            if (Displaying)
            {
                return;
            }

            base.Present();
            Displaying = true;

            _frameNumber = 0;
            _prevFrame = null;

            // Only indices below the child count are looked up, and names that are not found are
            // skipped.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform frame = transform.Find(string.Format("Frame {0}", i));
                if (frame != null)
                {
                    frame.GetComponent<CanvasGroup>().Hide();
                    frame.localPosition = new Vector3(frame.localPosition.x - _xTravel, frame.localPosition.y, frame.localPosition.z);
                }
            }

            // Moving under the canvas root with world position kept and making it the last sibling
            // draws the overlay above the rest of the UI; the parent check limits this to once per
            // showing, since the end sequence restores the parent.
            if (transform.parent == _origParent)
            {
                transform.SetParent(GameObject.Find(BaseAppManager.I.canvasRootPath).transform, true);
                transform.SetAsLastSibling(); 
            }

            CanvasGroup nextFrame = null;

            if (transform.Find(string.Format("Frame {0}", _frameNumber)))
            {
                nextFrame = transform.Find(string.Format("Frame {0}", _frameNumber)).GetComponent<CanvasGroup>();
            }

            Animating = true;
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(_animDur);
            sequence.AppendCallback(() =>
            {
                Animating = false;

                if(!string.IsNullOrEmpty(helpKey))
                {
                    PlayerPrefs.SetInt(helpKey, 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("HelpView.helpKey for object {0} is empty.", this.gameObject.GetScenePath()));
                }
            });
            ViewStackManager.I.CurrentHelpView = this;
            this.CanvasGroup().TurnOn();
            this.CanvasGroup().alpha = 1f;
            if (nextFrame != null)
            {
                nextFrame.alpha = 1f;
                nextFrame.transform.localPosition = new Vector3(0f, nextFrame.transform.localPosition.y, nextFrame.transform.localPosition.z);
            }

            _prevFrame = nextFrame;
            _frameNumber++;
        }

        public override void Present()
        {
            if (Displaying)
            {
                return;
            }

            base.Present();
            Displaying = true;

            _frameNumber = 0;
            _prevFrame = null;

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform frame = transform.Find(string.Format("Frame {0}", i));
                if (frame != null)
                {
                    frame.GetComponent<CanvasGroup>().Hide();

                    float moveX = animateTransformIn ? frame.localPosition.x - _xTravel : frame.localPosition.x;
                    frame.localPosition = new Vector3(moveX, frame.localPosition.y, frame.localPosition.z);
                }
            }

            AdvanceFrame();
        }

        public void AdvanceFrame()
        {
            // Input during the 0.5 s after a step is ignored; the sequence callback below clears
            // the flag.
            if(Animating)
            {
                return;
            }

            if (transform.parent == _origParent)
            {
                transform.SetParent(GameObject.Find(BaseAppManager.I.canvasRootPath).transform, true);
                transform.SetAsLastSibling(); 
            }

            // A missing "Frame N" leaves nextFrame null, which ends the help below, so frames
            // after a gap in the numbering are never reached.
            CanvasGroup nextFrame = null;

            if (transform.Find(string.Format("Frame {0}", _frameNumber)))
            {
                nextFrame = transform.Find(string.Format("Frame {0}", _frameNumber)).GetComponent<CanvasGroup>();
            }

            Animating = true;
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(_animDur);
            sequence.AppendCallback(() =>
            {
                Animating = false;

                if(!string.IsNullOrEmpty(helpKey))
                {
                    PlayerPrefs.SetInt(helpKey, 1);
                    PlayerPrefs.Save();
                }
                else
                {
                    Debug.LogWarning(string.Format("HelpView.helpKey for object {0} is empty.", this.gameObject.GetScenePath()));
                }
            });

            // On the first step the whole view is turned on at alpha 0 and, when animateFadeIn is
            // set, faded up to 1 over 0.5 s.
            if(_frameNumber == 0)
            {
                ViewStackManager.I.CurrentHelpView = this;
                this.CanvasGroup().TurnOn();
                this.CanvasGroup().alpha = 0f;
                if(animateFadeIn)
                {
                    this.CanvasGroup().DOFade(1F, _animDur);
                }
            }

            // Move old frame off screen
            if (_prevFrame != null)
            {
                if(animateTransformOut)
                {
                    float toX = _xTravel;
                    _prevFrame.RectTransform().DOLocalMoveX(toX, _animDur);
                }

                if(animateFadeOut)
                {
                    _prevFrame.DOFade(0, _animDur);
                }
            }

            // Move new frame on screen
            if (nextFrame != null)
            {
                // With animateTransformIn off the frame keeps its position, and with animateFadeIn
                // off its alpha is not raised here.
                if(animateTransformIn)
                {
                    float toX = 0;
                    nextFrame.RectTransform().DOLocalMoveX(toX, _animDur);
                }

                if(animateFadeIn)
                {
                    nextFrame.DOFade(1, _animDur);
                }
            }
            else // End. Hide help view. Go back to calling view.
            {
                // Kills tweens on the view's canvas group without completing them, then after 0.5
                // s clears CurrentHelpView, turns the view off, restores its original parent and
                // resets Displaying so Present can run again.
                DOTween.Kill(this.CanvasGroup(), false);
                var endSequence = DOTween.Sequence();
                endSequence.AppendInterval(_animDur);
                endSequence.AppendCallback(() =>
                {
                    ViewStackManager.I.CurrentHelpView = null;
                    Animating = false;
                    this.CanvasGroup().TurnOff();
                    transform.SetParent(_origParent, true);
                    transform.SetAsLastSibling();
                    Displaying = false;
                    if(!string.IsNullOrEmpty(afterSeqSendMessageUpwards))
                    {
                        this.gameObject.SendMessageUpwards(afterSeqSendMessageUpwards);
                    }	
                });
            }

            // The index advances even on the final step; Present and ForceOn set it back to 0.
            _prevFrame = nextFrame;
            _frameNumber++;
        }

        private void Update()
        {
            // Escape, a left or right mouse release, or a new first touch all advance while
            // displaying; a click on the click-through button in the same frame also calls
            // AdvanceFrame, and the Animating check keeps this to one step.
            if (Displaying && (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)))
            {
                this.AdvanceFrame();
            }
        }

        /// <summary>
        /// True when autoDisplay is set and the value stored under helpKey is still 0, the default
        /// when absent; an empty helpKey only logs a warning and the lookup still runs.
        /// </summary>
        public bool NeedsFirstRun()
        {
            if(string.IsNullOrEmpty(helpKey))
            {
                Debug.LogWarning(string.Format("HelpView.helpKey for object {0} is empty.", this.gameObject.GetScenePath()));
            }
            return this.autoDisplay && PlayerPrefs.GetInt(helpKey, 0) == 0;
        }
    }

}
