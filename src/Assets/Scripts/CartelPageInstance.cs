/*
 * On Awake, looks up its two direct child objects 'Page 1 Null' and 'Page 2 Null' and keeps them
 * as the card's pages.
 */
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    public class CartelPageInstance : BaseInstance
    {
        public GameObject page1;
        public GameObject page2;

        public void Awake()
        {
            page1 = transform.Find("Page 1 Null").gameObject;
            page2 = transform.Find("Page 2 Null").gameObject;
        }
    }
}
