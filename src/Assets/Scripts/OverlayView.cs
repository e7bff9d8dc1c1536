using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ZALDELIA.DuskCityCompanion.ExtensionMethods;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element for the loading overlay
    public class OverlayView : BaseView
    {
        public Button backgroundButton;
        public TextMeshProUGUI messageText;
        public RectTransform loadingNull;
        public Image loadingImage;
        public TextMeshProUGUI copyrightText;

        public void Awake()
        {
            backgroundButton = transform.Find("Background Image").GetComponent<Button>();
            messageText = transform.Find("GameObject/Message Text").GetComponent<TextMeshProUGUI>();
            loadingNull = transform.Find("GameObject/Loading Null").GetComponent<RectTransform>();
            loadingImage = transform.Find("GameObject/Loading Null/Loading Image").GetComponent<Image>();
            copyrightText = transform.Find("Copyright Text").GetComponent<TextMeshProUGUI>();

            // Turns the loading image one full clockwise circle every three seconds at a constant
            // speed, looping forever.
            loadingImage.rectTransform.DORotate(new Vector3(0f, 0f, -360f), 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

            var dt = DateTime.Now;
            if (dt.Year > 2018)
            {
                copyrightText.text = $"© 2018-{dt.Year} Example Studio";
            }
            else
            {
                copyrightText.text = $"© 2018 Example Studio";
            }
        }
    }
}
