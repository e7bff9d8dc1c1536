/*
 * Holds a player's record: a display name and a list of crew ids, both kept as registered
 * ClientData fields, plus the crew models in memory. An instance comes from a local JSON file,
 * from the server through LoadAsync, or straight from the constructor. JSON passes through
 * PlayerJsonObject in both directions. Adding or deleting a crew keeps crewIdsCD and crews in step
 * and saves the player afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using PlayFab.ClientModels;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
	public class PlayerDataModel : BaseDataModel
	{
        public ClientData displayNameCD;
		public ClientData crewIdsCD;
        public ReactiveCollection<CrewDataModel> crews;


        public PlayerDataModel(string inId, string displayName = "")
		{
            ModelType = EModelType.Player;

            id = inId;

            // Registered with the base class under the keys crewIds and displayName.
            crewIdsCD = CreateRegisteredListClientData("crewIds");
            displayNameCD = CreateRegisteredStringClientData("displayName", displayName);

            crews = new ReactiveCollection<CrewDataModel>();
		}

		/// <summary>
		/// Returns at once while the load goes on; callers wait on IsPopulating.
		/// </summary>
		public static PlayerDataModel GenerateDataModelFromServer(string inId)
		{		
			var playerData = new PlayerDataModel(inId);
			playerData.LoadAsync();

            return playerData;
        }
		
		private static PlayerDataModel GenerateDataModelFromJson(PlayerJsonObject playerObject)
		{
            var playerData = new PlayerDataModel(playerObject.id);

			playerData.BaseModelInitialize(playerObject);
			// Forces the JSON values into the model without saving a parent.
			playerData.UpdateProperties(playerData.LastModifiedLocal, playerObject, true, false);
			
			return playerData;
        }

		public static PlayerDataModel GenerateDataModelFromFile(string playerDataFilePath)
		{
            if (!File.Exists(playerDataFilePath))
			{
				Debug.LogWarningFormat("Crew data file not found:  {0}", playerDataFilePath);
			
				return null;
			}
			
			string jsonFromFile = null;
			
			using (StreamReader sr = new StreamReader(playerDataFilePath))
			{
				jsonFromFile = sr.ReadToEnd();
			}
			
			PlayerJsonObject playerObject = JsonUtility.FromJson<PlayerJsonObject>(jsonFromFile);
			
			PlayerDataModel playerData = GenerateDataModelFromJson(playerObject);
			playerData.StartDataUpdateLoop();
			
			return playerData;
		}

		protected override void UpdateProperties(DateTime modelLastModifiedLocal, BaseJsonObject jsonObject, bool forceUpdate, bool saveParent)
		{
			PlayerJsonObject playerJsonObject = (PlayerJsonObject) jsonObject;

			LastModifiedLocal = modelLastModifiedLocal;

            crewIdsCD.UpdateFromJsonIfNeeded(forceUpdate, saveParent, playerJsonObject.crewIds.ToList());
            // The display name is overwritten from the JSON on every update.
            displayNameCD.UpdateStringValue(playerJsonObject.displayName, false);
		}

		public override bool IsPopulating()
		{
			// True while this record is populating or, when it lists crews, while any loaded crew
			// is still populating. For example, two crew ids with one crew still loading gives
			// true.
			return base.IsPopulating() ||
                  (crewIdsCD.ListStringValue.Count > 0 && (crews.Count(cdm => cdm.IsPopulating()) > 0));
		}

		public override void SaveLocal()
		{
			PlayerJsonObject playerObject = new PlayerJsonObject(this);			
			string jsonString = JsonUtility.ToJson(playerObject);

            SaveJsonLocal(jsonString);
		}

        public CrewDataModel AddCrewWithId(string crewId)
        {
            crewIdsCD.AddListEntry(crewId);

            CrewDataModel newCrewData = new CrewDataModel(crewId, playerParent: this);
            // The crew is saved as new first; Save on the player then persists the updated id
            // list.
            newCrewData.Save(isNew: true);
		    
            crews.Add(newCrewData);
            Save();
            
            return newCrewData;
        }

        public void DeleteCrewWithId(string crewId)
        {
            CrewDataModel crewToRemove = null;

            try
            {
                crewToRemove = crews.First(cdm => cdm.id == crewId);
            }
            catch { }

            if (crewToRemove != null)
            {
                if (crewIdsCD.ListStringValue.Contains(crewId))
                {
                    // The id is removed only when a loaded crew matches it; an id with no loaded
                    // crew stays in the list.
                    crewIdsCD.ListStringValue.Remove(crewId);
                }

                if (crews.Contains(crewToRemove))
                {
                    crews.Remove(crewToRemove);
                }

                Save();

                Debug.LogFormat("DELETED CREW:  {0}", crewId);
            }
            else
            {
                Debug.LogWarningFormat("CANT DELETE CREW:  {0}", crewId);
            }
        }
	}
}
