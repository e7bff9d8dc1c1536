/*
 * Lists each quirk from the quirk database as a row under the scroll content. Start first returns
 * any rows already present, then creates one row per quirk, and Present scrolls back to the start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element listing the quirks
    public class QuirkListView : BaseView
    {
        public RectTransform quirksNull;

        public void Awake()
        {
            quirksNull = transform.Find("Frame Image/Scroll Rect/Quirks Null").GetComponent<RectTransform>();
        }

        public void Start()
        {
            var insts = quirksNull.GetComponentsInChildren<QuirkListInstance>();
            for (int i = 0; i < insts.Length; i++)
            {
                insts[i].Return();
            }

            foreach (var qdm in AppManager.I.quirkDatabase.quirks)
            {
                QuirkListInstance.GetQuirkListInstance(quirksNull, qdm);
            }
        }

        public override void Present()
        {
            base.Present();

            // Resetting both position and velocity stops leftover scroll motion from moving the
            // list after it reopens.
            quirksNull.anchoredPosition = Vector2.zero;
            quirksNull.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        }
    }
}
