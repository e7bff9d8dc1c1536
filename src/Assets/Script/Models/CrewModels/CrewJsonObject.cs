/*
 * Flattens a crew into a plain object of public string and string-list fields for JSON storage. It
 * is built either empty, for a new crew, or from a CrewDataModel. When built from the model, the
 * shared base fields are filled through BaseObjectInitialize and each other value is read from
 * that field's file JSON form. Faction standings are kept as eight fixed name and XP pairs rather
 * than as a collection.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALDELIA.DuskCityCompanion
{
	public class CrewJsonObject : BaseJsonObject
	{
        public string displayName;
		public string experience;
		/// <summary>
		/// Holds the ids of the crew's characters as strings; the model-based constructor fills it
		/// with a new list.
		/// </summary>
		public List<string> characterIds;
		public List<string> npcInstanceIds;

        // FACTIONS
        public string faction1Name;
		public string faction1XP;
		public string faction2Name;
		public string faction2XP;
		public string faction3Name;
		public string faction3XP;
		public string faction4Name;
		public string faction4XP;
		public string faction5Name;
		public string faction5XP;
		public string faction6Name;
		public string faction6XP;
		public string faction7Name;
		public string faction7XP;
		public string faction8Name;
		public string faction8XP;
		public string heat;
		public string judgeNotes;
		

		/// <summary>
		/// Starts the name, faction pairs, heat, notes and both id lists as empty values instead of
		/// null.
		/// </summary>
		public CrewJsonObject()
		{
			displayName = string.Empty;
			characterIds = new List<string>();

            npcInstanceIds = new List<string>();

            faction1Name = string.Empty;
			faction1XP = string.Empty;
			
			faction2Name = string.Empty;
			faction2XP = string.Empty;
			
			faction3Name = string.Empty;
			faction3XP = string.Empty;
			
			faction4Name = string.Empty;
			faction4XP = string.Empty;
			
			faction5Name = string.Empty;
			faction5XP = string.Empty;
			
			faction6Name = string.Empty;
			faction6XP = string.Empty;

			faction7Name = string.Empty;
			faction7XP = string.Empty;
			
			faction8Name = string.Empty;
			faction8XP = string.Empty;

			heat = string.Empty;
			judgeNotes = string.Empty;
		}
		
		/// <summary>
		/// Takes a snapshot of the model at the time of the call; ToList builds new lists, so later
		/// changes to the model's id lists do not reach this object.
		/// </summary>
		public CrewJsonObject(CrewDataModel crewData)
		{
			// Fills the shared base fields from the same model before the crew-specific ones.
			BaseObjectInitialize(crewData);

            displayName = crewData.displayNameCD.FileJsonValue;
			experience = crewData.experienceCD.FileJsonValue;
			characterIds = crewData.characterIdsCD.ListStringValue.ToList();

            npcInstanceIds = crewData.npcInstanceIdsCD.ListStringValue.ToList();

            faction1Name = crewData.faction1NameCD.FileJsonValue;
			faction1XP = crewData.faction1XPCD.FileJsonValue;
			
			faction2Name = crewData.faction2NameCD.FileJsonValue;
			faction2XP = crewData.faction2XPCD.FileJsonValue;

			faction3Name = crewData.faction3NameCD.FileJsonValue;
			faction3XP = crewData.faction3XPCD.FileJsonValue;

			faction4Name = crewData.faction4NameCD.FileJsonValue;
			faction4XP = crewData.faction4XPCD.FileJsonValue;

			faction5Name = crewData.faction5NameCD.FileJsonValue;
			faction5XP = crewData.faction5XPCD.FileJsonValue;

			faction6Name = crewData.faction6NameCD.FileJsonValue;
			faction6XP = crewData.faction6XPCD.FileJsonValue;

			faction7Name = crewData.faction7NameCD.FileJsonValue;
			faction7XP = crewData.faction7XPCD.FileJsonValue;

			faction8Name = crewData.faction8NameCD.FileJsonValue;
			faction8XP = crewData.faction8XPCD.FileJsonValue;

			heat = crewData.heatCD.FileJsonValue;
			judgeNotes = crewData.judgeNotesCD.FileJsonValue;
		}
	}
}
