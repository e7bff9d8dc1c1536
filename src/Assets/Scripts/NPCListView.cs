/*
 * Builds the NPC list once at start, one entry per database NPC in displayName order, and scrolls
 * back to the top each time the view is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    // ui element listing the npcs by name
    public class NPCListView : BaseView
    {
        public RectTransform npcsNull;

        public void Awake()
        {
            npcsNull = transform.Find("Frame Image/Scroll Rect/NPCs Null").GetComponent<RectTransform>();
        }

        public void Start()
        {
            // Returns any entries already under npcsNull so that only freshly built ones remain.
            var insts = npcsNull.GetComponentsInChildren<NPCListInstance>();
            for (int i = 0; i < insts.Length; i++)
            {
                insts[i].Return();
            }

            // Sorted with the default string comparer for displayName.
            var npcDatas = AppManager.I.npcDatabase.npcs.OrderBy(ndm => ndm.displayName).ToArray();

            for (int i = 0; i < npcDatas.Length; i++)
            {
                NPCListInstance.GetNPCListInstance(npcsNull, npcDatas[i]);
            }
        }

        public override void Present()
        {
            base.Present();

            // Resets both the position and the scroll velocity so leftover inertia does not move
            // the list after it is shown.
            npcsNull.anchoredPosition = Vector2.zero;
            npcsNull.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        }
    }
}
