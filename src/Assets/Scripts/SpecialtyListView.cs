/*
 * Backs the specialty list screen. Awake only finds the scroll content container under the frame
 * by its child path.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static ZALDELIA.DuskCityCompanion.ExtensionMethods;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element listing the specialties
    public class SpecialtyListView : BaseView
    {
        public RectTransform specialtiesNull;

        public void Awake()
        {
            specialtiesNull = transform.Find("Frame Image/Scroll Rect/Specialties Null").GetComponent<RectTransform>();
        }
    }
}
