/*
 * Caches the Cartels Null rect transform found under the frame's scroll rect when Awake runs.
 */
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    public class CartelListView : BaseView
    {
        public RectTransform cartelsNull;

        public void Awake()
        {
            cartelsNull = transform.Find("Frame Image/Scroll Rect/Cartels Null").GetComponent<RectTransform>();
        }
    }
}
