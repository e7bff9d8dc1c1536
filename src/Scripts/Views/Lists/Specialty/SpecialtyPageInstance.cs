/*
 * Pooled view that on Awake only caches its child object named "Page 1 Null".
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class SpecialtyPageInstance : BaseInstance
    {
        public GameObject page1;

        public void Awake()
        {
            page1 = transform.Find("Page 1 Null").gameObject;
        }
    }
}
