using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace ZALDELIA.DuskCityCompanion
{
    // CREW DATA MODEL

    public class CrewDataModel : BaseDataModel
    {
        // PARENT PLAYER IS NOT SAVED 
        public PlayerDataModel playerParent = null;
        
        // VALUES

        // BASE
        public ClientData displayNameCD;
        public ClientData experienceCD;
        public ClientData characterIdsCD;
        public ClientData npcInstanceIdsCD;

        // FACTION
        public ClientData faction1NameCD;
        public ClientData faction1XPCD;        
        
        public ClientData faction2NameCD;
        public ClientData faction2XPCD;
        
        public ClientData faction3NameCD;
        public ClientData faction3XPCD;
        
        public ClientData faction4NameCD;
        public ClientData faction4XPCD;
        
        public ClientData faction5NameCD;
        public ClientData faction5XPCD;
        
        public ClientData faction6NameCD;
        public ClientData faction6XPCD;
        
        public ClientData faction7NameCD;
        public ClientData faction7XPCD;
        
        public ClientData faction8NameCD;
        public ClientData faction8XPCD;

        // INFLUENCE
        public ClientData heatCD;

        // NOTES
        public ClientData judgeNotesCD;
        
        // COLLECTIONS

        public ReactiveCollection<PlayerDataModel> otherPlayers = null;
        public ReactiveCollection<CharacterDataModel> characters = null;
        public ReactiveCollection<NPCInstanceDataModel> npcInstances = null;
        
        // CALLBACKS

        // PROCESS
        public UnityEngine.Events.UnityAction<string> PlayerAddedCallback = null;
        public UnityEngine.Events.UnityAction<string> CharacterAddedCallback = null;
        public UnityEngine.Events.UnityAction<string> CharacterDeletedCallback = null;
        public UnityEngine.Events.UnityAction<string> CrewDetailsModifiedCallback = null;
        
        // CONSTRUCTORS

        public CrewDataModel(string inId, PlayerDataModel playerParent) 
        {
            ModelType = EModelType.Data;
            
            this.id = inId;
            this.playerParent = playerParent;
            
            // A null parent is only logged and construction goes on; DeleteCrew would later throw
            // on it.
            if(playerParent == null)
            {
                Debug.LogError("PLAYER IS NULL");
            }
            
            // VALUES
            
            // BASE
            this.characterIdsCD = this.CreateRegisteredListClientData("characterIds", "BASE");
            // New crews start with name "New Crew", experience, faction XP and heat "0", and empty
            // faction names and notes. Numbers are kept as strings.
            this.npcInstanceIdsCD = this.CreateRegisteredListClientData("npcInstanceIds", "BASE");
            this.displayNameCD = this.CreateRegisteredStringClientData("displayName", "New Crew", "BASE");
            this.experienceCD = this.CreateRegisteredStringClientData("experience", "0", "BASE");
            
            // FACTION
            this.faction1NameCD = this.CreateRegisteredStringClientData("faction1", string.Empty, "BASE");
            this.faction1XPCD = this.CreateRegisteredStringClientData("faction1XP", "0", "BASE");
            
            this.faction2NameCD = this.CreateRegisteredStringClientData("faction2", string.Empty, "BASE");
            this.faction2XPCD = this.CreateRegisteredStringClientData("faction2XP", "0", "BASE");
            
            this.faction3NameCD = this.CreateRegisteredStringClientData("faction3", string.Empty, "BASE");
            this.faction3XPCD = this.CreateRegisteredStringClientData("faction3XP", "0", "BASE");
            
            this.faction4NameCD = this.CreateRegisteredStringClientData("faction4", string.Empty, "BASE");
            this.faction4XPCD = this.CreateRegisteredStringClientData("faction4XP", "0", "BASE");
            
            this.faction5NameCD = this.CreateRegisteredStringClientData("faction5", string.Empty, "BASE");
            this.faction5XPCD = this.CreateRegisteredStringClientData("faction5XP", "0", "BASE");
            
            this.faction6NameCD = this.CreateRegisteredStringClientData("faction6", string.Empty, "BASE");
            this.faction6XPCD = this.CreateRegisteredStringClientData("faction6XP", "0", "BASE");
            
            this.faction7NameCD = this.CreateRegisteredStringClientData("faction7", string.Empty, "BASE");
            this.faction7XPCD = this.CreateRegisteredStringClientData("faction7XP", "0", "BASE");
            
            this.faction8NameCD = this.CreateRegisteredStringClientData("faction8", string.Empty, "BASE");
            this.faction8XPCD = this.CreateRegisteredStringClientData("faction8XP", "0", "BASE");

            // INFLUENCE
            this.heatCD = this.CreateRegisteredStringClientData("heat", "0", "BASE");

            // NOTES
            this.judgeNotesCD = this.CreateRegisteredStringClientData("judgeNotes", string.Empty, "NOTES");
            
            // COLLECTIONS
            
            // OTHER PLAYERS
            this.otherPlayers = new ReactiveCollection<PlayerDataModel>();
            
            // CHARACTERS
            this.characters = new ReactiveCollection<CharacterDataModel>();
            
            // When a new one is added, we'll add its info to the list of crew details for tooltips and save, too 
            this.characters.ObserveAdd().Subscribe(evt =>
            {
                // ObserveAdd fires after the character is already in the collection, so the
                // refreshed details include its name.
                ProcessCrewDetails();

                CharacterDataModel characterData = evt.Value;
                // Renames then refresh the details too. ObserveRemove detaches this handler;
                // adding the same instance twice attaches it twice.
                characterData.displayNameCD.modifiedCallback += ProcessCrewDetails;
            });
            
            // When one is removed it's a bit trickier.  Just subscribe to the event but since we can't tell what value changed we'll have to
            // just raise and process the crew details everytime.  No actual cost unless one is added or removed so it's fine.
            this.characters.ObserveRemove().Subscribe(evt =>
            {
                // Runs after removal, so the removed character's name is already gone from the
                // joined list.
                ProcessCrewDetails();

                CharacterDataModel characterData = evt.Value;
                // Detaching stops a removed character's renames from refreshing this crew's
                // details.
                characterData.displayNameCD.modifiedCallback -= ProcessCrewDetails;
            });

            // NPCINSTANCE
            this.npcInstances = new ReactiveCollection<NPCInstanceDataModel>();
        }
        

        // Simple helper function to create a Data model from a json file on server

        public static CrewDataModel GenerateDataModelFromServer(string inId, PlayerDataModel playerParent)
        {
            CrewDataModel crewDataModel = new CrewDataModel(inId, playerParent);
            // LoadAsync is not awaited, so the returned model may still be populating;
            // IsPopulating reports when it is done.
            crewDataModel.LoadAsync();

            return crewDataModel;
        }

        static CrewDataModel GenerateDataModelFromJson(CrewJsonObject crewObject, PlayerDataModel playerParent)
        {
            CrewDataModel ownCrewDataModel = new CrewDataModel(crewObject.id, playerParent);  // Attempt to load 
            ownCrewDataModel.BaseModelInitialize(crewObject);
            // forceUpdate is true, so every value is taken from the file, and saveParent is false.
            // Passing the model's own LastModifiedLocal leaves that timestamp as it is.
            ownCrewDataModel.UpdateProperties(ownCrewDataModel.LastModifiedLocal, crewObject, true, false);

            return ownCrewDataModel;
        }

        /// <summary>
        /// Returns null when the file is missing. Otherwise the model is filled with forced updates
        /// and its data update loop is started, which GenerateDataModelFromServer does not do.
        /// </summary>
        public static CrewDataModel GenerateDataModelFromFile(string crewDataFilePath, PlayerDataModel playerParent)
        {
            if (!File.Exists(crewDataFilePath))
            {
                Debug.LogWarningFormat("Crew data file not found:  {0}", crewDataFilePath);
                return null;
            }

            // Open the stream and read it back.
            string crewDataString = null;
            using (StreamReader crewDataReader = new StreamReader(crewDataFilePath))
            {
                crewDataString = crewDataReader.ReadToEnd();
            }

            CrewJsonObject jsonObject = JsonUtility.FromJson<CrewJsonObject>(crewDataString);

            // Take our json object and generate an actual data model out of it so we can return it here.
            CrewDataModel ownCrewData = GenerateDataModelFromJson(jsonObject, playerParent);
            
            // This function should only be called for data that needs monitoring so kick off the loop here.
            ownCrewData.StartDataUpdateLoop();
            
            return ownCrewData;
        }
        
        public override void SaveLocal()
        {
            string crewDataJson = JsonUtility.ToJson(new CrewJsonObject(this));
            
            // Save to our local stream
            SaveJsonLocal(crewDataJson);
        }

        /// <summary>
        /// Populating while the base model is, while any NPC instance is, or while any character is
        /// and the crew lists at least one character id. With no character ids, characters in the
        /// collection are not checked at all.
        /// </summary>
        public override bool IsPopulating()
        {
            if (base.IsPopulating())
            {
                return true;
            }
            
            // While we have characters that are still populating we are not done
            if (characterIdsCD.ListStringValue.Count > 0 && characters.Count(cdm => cdm.IsPopulating()) > 0)
            {
                return true;
            }

            // Otherwise it comes down to the NPC instances
            return npcInstances.Count(nidm => nidm.IsPopulating()) > 0;
        }
        
       
        // We have to override this for every derived class so we can process our specific data into serialized version,
        // or vice versa.
        
        protected override void UpdateProperties(DateTime modelLastModifiedLocal, BaseJsonObject jsonObject, bool forceUpdate, bool saveParent)
        {
            // Grab the correct deriv from the base argument.
            CrewJsonObject crewJsonObject = (CrewJsonObject)jsonObject;
            
            // LastModifiedLocal needs to be set first
            LastModifiedLocal = modelLastModifiedLocal;
            
            // VALUES
            
            // BASE

            this.characterIdsCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.characterIds.ToList());
            // ToList copies each id array into a new list, so the list values do not share the
            // json object's arrays.
            this.npcInstanceIdsCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.npcInstanceIds.ToList());
            this.displayNameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.displayName);
            this.experienceCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.experience);

            // FACTION
            this.faction1NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction1Name);
            this.faction1XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction1XP);
            
            this.faction2NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction2Name);
            this.faction2XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction2XP);
            
            this.faction3NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction3Name);
            this.faction3XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction3XP);
            
            this.faction4NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction4Name);
            this.faction4XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction4XP);
            
            this.faction5NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction5Name);
            this.faction5XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction5XP);
            
            this.faction6NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction6Name);
            this.faction6XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction6XP);
            
            this.faction7NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction7Name);
            this.faction7XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction7XP);
            
            this.faction8NameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction8Name);
            this.faction8XPCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.faction8XP);

            // INFLUENCE
            this.heatCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.heat);
            
            // NOTES
            this.judgeNotesCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, crewJsonObject.judgeNotes);
        }

        // Process Crew Details - we need to collect all the character names and anything else we want here for a tooltip and then
        // save the parent campaign data again since it will need to save that info too.
        // This doesn't really do much outside of our prototype setup because the tooltip needs to be connected some other way.
        // Since we're using ObjectFollower we have to cascade the tooltip callback through that and come back here.  It's done - it's just
        // annoying, and not very ideal code. Would be cleaner if we could just directly reference where it needs to go.
        public void ProcessCrewDetails()
        {
            // If the tooltip doesn't exist or isn't connected, there's no reason to process it.
            if (CrewDetailsModifiedCallback != null)
            {
                // An empty crew yields "No characters in crew". Otherwise names are joined in
                // collection order, so characters named Ana and Bo give "Ana, Bo".
                string crewDetails = characters.Count == 0 ? "No characters in crew" :
                    string.Join(", ", characters.Select(cdm => cdm.displayNameCD.StringValue).ToArray());
                CrewDetailsModifiedCallback(crewDetails);
            }
        }
        
        
        
        // Character functions
        
        // When we click on new but don't create a character, we DO add it to the character ids but we don't actually save it here immediately.
        // The Id is tracked so if the user later saves the character after editing their details, the character will be added with its proper id.
        // If we've removed it then we don't need to look for it.
        
        public CharacterDataModel AddCharacterWithId(string characterId)
        {
            // The id is added with no duplicate check, so calling this twice with one id lists it
            // twice.
            characterIdsCD.ListStringValue.Add(characterId);
            
            CharacterDataModel characterData = new CharacterDataModel(characterId, playerParent, this);
            characterData.Save(false, true);
            
            // Adding fires ObserveAdd, which refreshes the details and hooks the name callback.
            // The crew save comes after, so the saved id list includes the new id.
            characters.Add(characterData);
            Save(false, false);
            
            return characterData;
        }

        public void DeleteCharacterWithId(string characterId, bool localOnly = false)
        {
            CharacterDataModel foundCDM = null;
            try
            {
                // First throws when no character has this id; the catch leaves foundCDM null, so
                // the method then does nothing, not even a save. An id in characterIdsCD with no
                // loaded model stays listed.
                foundCDM = characters.First(cdm => cdm.id == characterId);
            }
            catch
            {
            }

            if(foundCDM != null)
            {
                if (characterIdsCD.ListStringValue.Contains(characterId))
                {
                    // List.Remove drops only the first matching entry, so a duplicated id stays
                    // listed once more.
                    characterIdsCD.ListStringValue.Remove(characterId);
                }

                if (characters.Contains(foundCDM))
                {
                    // Removing fires ObserveRemove, which refreshes the details and detaches the
                    // name callback.
                    characters.Remove(foundCDM);
                }

                // Local data is deleted only after the model has left both lists. The crew save
                // follows, with localOnly passed through.
                foundCDM.DeleteLocalData();
                
                // Save the crew
                
                this.Save(localOnly, false);
            }
        }
        
        /// <summary>
        /// Order is own data, then every character and NPC instance, then removal from the parent
        /// and the parent save. Loops run over array copies, and the collections themselves are not
        /// cleared. A null playerParent throws at the end.
        /// </summary>
        public void DeleteCrew()
        {
            // Delete our data, including stuff that resides on the server.
            this.DeleteLocalData();

            // Delete our characters
            foreach (CharacterDataModel characterDataModel in characters.ToArray())
            {
                characterDataModel.DeleteLocalData();
            }

            // Delete our NPC instances
            foreach (NPCInstanceDataModel npcInstanceDataModel in npcInstances.ToArray())
            {
                npcInstanceDataModel.DeleteLocalData();
            }
            
            // Save the parent.
            playerParent.DeleteCrewWithId(id);
            playerParent.Save(false, false);
        }
        
        

        // NPC Instance functions
        
        // When we click on new but don't create an NPC Instance, we DO add it to the NPC Instance ids but we don't actually save it here immediately.
        // The Id is tracked so if the user later saves the NPC Instance after editing their details, the NPC Instance will be added with its proper id.
        // If we've removed it then we don't need to look for it.
        
        public NPCInstanceDataModel AddNPCInstanceWithId(string npcInstanceId, string npcId)
        {
            // As with characters, the id is added with no duplicate check.
            npcInstanceIdsCD.ListStringValue.Add(npcInstanceId);
            
            NPCInstanceDataModel npcInstanceData = new NPCInstanceDataModel(npcInstanceId, playerParent, this, npcId);
            int luck = 0;
            // TryParse sets luck to 0 when it fails, so "" or "high" become 0, while " 7" parses
            // to 7.
            int.TryParse(AppManager.I.npcDatabase.GetNPCDataWithId(npcId).luck, out luck);
            // Stores the parsed number rather than the database text, so " 7" is saved as "7".
            npcInstanceData.luckCD.UpdateStringValue(luck.ToString(), true);
            
            // Looks the NPC up a second time just for this log line.
            Debug.LogFormat("LUCK:  {0}  {1}", AppManager.I.npcDatabase.GetNPCDataWithId(npcId).luck, luck);
            
            npcInstanceData.Save(false, true);
            
            npcInstances.Add(npcInstanceData);
            // The instance is saved before it joins npcInstances, and the crew save comes last so
            // the saved id list includes the new id.
            Save(false, false);
            
            return npcInstanceData;
        }
        
        public void DeleteNPCInstanceWithId(string npcInstanceId, bool localOnly = false)
        {
            NPCInstanceDataModel foundNIDM = null;
            try
            {
                // As in DeleteCharacterWithId, an unknown id makes this method do nothing, not
                // even save, and the Remove below drops only one copy of a duplicated id.
                foundNIDM = npcInstances.First(nidm => nidm.id == npcInstanceId);
            }
            catch
            {
            }

            if(foundNIDM != null)
            {
                if (npcInstanceIdsCD.ListStringValue.Contains(npcInstanceId))
                {
                    npcInstanceIdsCD.ListStringValue.Remove(npcInstanceId);
                }

                if (npcInstances.Contains(foundNIDM))
                {
                    npcInstances.Remove(foundNIDM);
                }

                foundNIDM.DeleteLocalData();
                
                // Save the crew
                this.Save(localOnly, false);
            }
        }
        
        
        
    }
}
