/*
 * Represents one NPC instance owned by a player and a crew, with four registered client-data
 * fields for name, NPC id, luck and notes. The server path builds a model with default values and
 * calls LoadAsync. The file path reads JSON, copies every field in with forceUpdate set, saves
 * locally and only then starts the data update loop. Each property update ends in SaveLocal, which
 * serializes the model through NPCInstanceJsonObject. Deleting removes local data, saves the
 * player and asks the crew to drop this instance by id.
 */
using UnityEngine;
using System;
using System.IO;

namespace ZALDELIA.DuskCityCompanion
{
	public class NPCInstanceDataModel : BaseDataModel
	{
		public PlayerDataModel playerParent;
		public CrewDataModel crewParent;
		public string playFabId;
		public ClientData charNameCD;
		public ClientData npcIdCD;
		public ClientData notesCD;
		public ClientData luckCD;

		public NPCInstanceDataModel(string inId, PlayerDataModel playerParent, CrewDataModel crewParent, string npcId = "")
		{
			ModelType = EModelType.Data;
			id = inId;
			this.playerParent = playerParent;
			this.crewParent = crewParent;
			// This only logs: a null playerParent still throws on the next line, and a null
			// crewParent is stored as is.
			if (playerParent == null || crewParent == null) Debug.LogError ("PLAYER OR CREW NULL.");
			playFabId = playerParent.id;
			charNameCD = CreateRegisteredStringClientData ("displayName", "New NPC", "BASE");
			npcIdCD = CreateRegisteredStringClientData ("npcId", npcId, "BASE");
			luckCD = CreateRegisteredStringClientData ("luck", "0", "BASE");
			// Name, id and luck are registered under "BASE" and notes under "NOTES"; luck is held
			// as a string and starts at "0".
			notesCD = CreateRegisteredStringClientData ("notes", string.Empty, "NOTES");
		}

		public string DataFileName{ get { return id; } }

		public static NPCInstanceDataModel GenerateDataModelFromServer(string inId, PlayerDataModel playerParent, CrewDataModel crewParent)
		{
			NPCInstanceDataModel npcInstanceDataModel = new NPCInstanceDataModel (inId, playerParent, crewParent);
			npcInstanceDataModel.LoadAsync ();
			return npcInstanceDataModel;
		}

		private static NPCInstanceDataModel GenerateDataModelFromJson(NPCInstanceJsonObject npcInstanceObject, PlayerDataModel playerParent, CrewDataModel crewParent)
		{
			NPCInstanceDataModel npcInstanceDataModel = new NPCInstanceDataModel (npcInstanceObject.id, playerParent, crewParent, npcInstanceObject.npcId);
			npcInstanceDataModel.BaseModelInitialize (npcInstanceObject);
			// Passes the model's own LastModifiedLocal so the timestamp is kept, forces every
			// field to take the JSON value, and does not save the parent.
			npcInstanceDataModel.UpdateProperties (npcInstanceDataModel.LastModifiedLocal, npcInstanceObject, true, false);
			return npcInstanceDataModel;
		}

		/// <summary>
		/// Creates model object with data from specified file
		/// </summary>
		public static NPCInstanceDataModel GenerateDataModelFromFile(string npcInstanceDataFilePath, PlayerDataModel playerParent, CrewDataModel crewParent)
		{
			// A missing file gives null with a warning instead of an exception.
			if (!File.Exists (npcInstanceDataFilePath)) {
				Debug.LogWarningFormat ("Npc instance data file not found:  {0}", npcInstanceDataFilePath);
				return null;
			}

			string npcInstanceDataString = null;
			using (StreamReader streamReader = new StreamReader (npcInstanceDataFilePath)) {
				npcInstanceDataString = streamReader.ReadToEnd ();
			}

			NPCInstanceJsonObject npcInstanceJsonObject = JsonUtility.FromJson<NPCInstanceJsonObject> (npcInstanceDataString);
			NPCInstanceDataModel npcInstanceModel = GenerateDataModelFromJson (npcInstanceJsonObject, playerParent, crewParent);
			npcInstanceModel.StartDataUpdateLoop ();
			return npcInstanceModel;
		}

		protected override void UpdateProperties(DateTime modelLastModifiedLocal, BaseJsonObject jsonObject, bool forceUpdate, bool saveParent)
		{
			NPCInstanceJsonObject npcInstanceObject = (NPCInstanceJsonObject)jsonObject;
			// Replaces the playFabId that the constructor took from playerParent with the value
			// stored in the JSON.
			LastModifiedLocal = modelLastModifiedLocal;
			playFabId = npcInstanceObject.playFabId;
			charNameCD.UpdateFromJsonIfNeeded (forceUpdate, saveParent, npcInstanceObject.charName);
			npcIdCD.UpdateFromJsonIfNeeded (forceUpdate, saveParent, npcInstanceObject.npcId);
			notesCD.UpdateFromJsonIfNeeded (forceUpdate, saveParent, npcInstanceObject.notes);
			luckCD.UpdateFromJsonIfNeeded (forceUpdate, saveParent, npcInstanceObject.luck);
			SaveLocal ();
		}

		public override void SaveLocal()
		{
			string npcInstanceDataText = JsonUtility.ToJson (new NPCInstanceJsonObject (this));
			SaveJsonLocal (npcInstanceDataText);
		}

		public NPCDataModel NPCData()
		{
			// Resolves static NPC data through the app-wide database using the stored npcId,
			// giving null if that id is empty or unknown.
			return AppManager.I.npcDatabase.GetNPCDataWithId (npcIdCD.StringValue);
		}

		public void DeleteNPCInstance()
		{
			DeleteLocalData ();
			playerParent.Save (false, false);
			crewParent.DeleteNPCInstanceWithId (id, false);
		}
	}
}
