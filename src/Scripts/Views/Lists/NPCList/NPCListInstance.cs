/*
 * Pooled card row showing an NPC's front image; pressing it makes that NPC the app's current one.
 * GetNPCListInstance stores the model, parents the row and loads its sprite, and Reset clears the
 * sprite before the base reset.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALDELIA.DuskCityCompanion
{
    public class NPCListInstance : BaseInstance
    {
        private NPCDataModel _npcData;

        public Button selectButton;

        public void Awake()
        {
            selectButton = transform.Find("Background Image").GetComponent<Button>();

            // Bound once in Awake, this reads _npcData at click time, so it sees the model set
            // later by GetNPCListInstance. It stores the NPC, navigates back, then asks AppManager
            // to build the NPC instance.
            selectButton.onClick.SetListener(() =>
            {
                AppManager.I.NPCData = _npcData;
                ViewStackManager.I.NavigateBack();
                AppManager.I.CreateNPCInstance();
            });
        }

        public static NPCListInstance GetNPCListInstance(RectTransform parent,
                                                         NPCDataModel npcData)
        {
            NPCListInstance li = PoolManager.I.GetPooler("NPC List").Pop<NPCListInstance>();
            li._npcData = npcData;
            li.RectTransform().SetParent(parent, false);
            // The sprite comes from Resources under "npc cards/" plus the model's frontImage.
            li.selectButton.image.sprite = Resources.Load<Sprite>($"npc cards/{li._npcData.frontImage}");
            return li;
        }

        public override void Reset()
        {
            selectButton.image.sprite = null;
            base.Reset();
        }
    }
}
