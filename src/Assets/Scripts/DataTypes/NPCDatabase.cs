/*
 * A ScriptableObject asset holding NPC records, with a static id-prefix check and a lookup by
 * exact id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    public class NPCDatabase : ScriptableObject
    {
        public TextAsset csvFile;
        public List<NPCDataModel> npcs = null;

        public static bool IsNPCValid(string npcId)
        {
            // Accepts the prefix anywhere in the id, so "x_npc_1" passes; a null id throws.
            return npcId.Contains("npc_");
        }

        public NPCDataModel GetNPCDataWithId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return npcs.Where(ndm => ndm.id == id).FirstOrDefault();
        }
    }
}
