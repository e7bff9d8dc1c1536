/*
 * Hides the background and logo in Awake by offsetting them, then AnimateIn tweens both back to
 * their recorded layout positions over animInDur seconds while fading the background in. When the
 * logo arrives, it asks the game type choice view to show help if this is the first run. Awake
 * must run before AnimateIn.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class BackgroundView : BaseView
    {
        public Image backgroundImage, logoImage;
        public float animInDur = 2f;
        
        private Vector2 _backgroundEndPos, _logoEndPos;

        public void Awake()
        {
            backgroundImage = transform.Find("Background Image").GetComponent<Image>();
            logoImage = transform.Find("DCC Logo Image").GetComponent<Image>();
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Count minus 1.
            backgroundImage.sprite = AppManager.I.backgroundSprites[UnityEngine.Random.Range(0, AppManager.I.backgroundSprites.Count)];

            backgroundImage.color = new Color(1, 1, 1, 0);
            // End positions are recorded before the offsets, so AnimateIn returns each image to
            // its layout position.
            _backgroundEndPos = backgroundImage.rectTransform.anchoredPosition;
            backgroundImage.rectTransform.anchoredPosition = new Vector2(backgroundImage.rectTransform.anchoredPosition.x, backgroundImage.rectTransform.anchoredPosition.y - 250);

            _logoEndPos = logoImage.rectTransform.anchoredPosition;
            logoImage.rectTransform.anchoredPosition = new Vector2(logoImage.rectTransform.anchoredPosition.x, logoImage.rectTransform.anchoredPosition.y + 500);
        }

        public void AnimateIn()
        {
            backgroundImage.DOFade(1, animInDur);
            backgroundImage.rectTransform.DOAnchorPos(_backgroundEndPos, animInDur);

            // The help check hangs off the logo tween alone; the background tweens share the same
            // duration.
            logoImage.rectTransform.DOAnchorPos(_logoEndPos, animInDur).OnComplete(() =>
            {
                GeneralPresenter.I.gameTypeChoiceView.ShowHelpIfFirstRun();
            });
        }
    }
}
