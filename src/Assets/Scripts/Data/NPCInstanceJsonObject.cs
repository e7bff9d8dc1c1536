using UniRx;
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    // NPCINSTANCE EDITOR DATA

    public class NPCInstanceJsonObject : BaseJsonObject
    {
        // VALUES
        public string playFabId = null;
        public string charName = null;
        public string npcId = null;
        public string notes = null;
        public string luck = null;

        /// <summary>
        /// Every field starts as an empty string rather than null.
        /// </summary>
        public NPCInstanceJsonObject()
        {
            this.playFabId = string.Empty;
            this.charName = string.Empty;
            this.npcId = string.Empty;
            this.notes = string.Empty;
            this.luck = string.Empty;
        }

        // Helper constructor that accepts a model and sets up our serialized object using the model data
        public NPCInstanceJsonObject(NPCInstanceDataModel npcInstanceData)
        {
            // Base data
            this.BaseObjectInitialize(npcInstanceData);

            // Do the actual work here

            this.playFabId = npcInstanceData.playFabId;
            // playFabId above is copied from a plain field, while these take each ClientData's
            // FileJsonValue.
            this.charName = npcInstanceData.charNameCD.FileJsonValue;
            this.npcId = npcInstanceData.npcIdCD.FileJsonValue;
            this.notes = npcInstanceData.notesCD.FileJsonValue;
            this.luck = npcInstanceData.luckCD.FileJsonValue;
        }
    }
}
