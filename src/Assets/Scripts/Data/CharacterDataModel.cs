/*
 * Keeps one game character in two forms: a flat object with one string per field, which Unity's
 * JsonUtility reads and writes, and a live model that holds each field as a registered ClientData.
 * Loading from a file parses the JSON, builds a model with default values, copies the base data,
 * pushes every field through UpdateFromJsonIfNeeded and then saves the result locally. Saving goes
 * the other way: it builds the flat object from each field's FileJsonValue and passes the JSON
 * text to SaveJsonLocal. Cartel and specialty ids are fixed string constants that map to display
 * names and validity checks, and a change to either id sends a combined label to
 * CharacterDetailsModifiedCallback. The model is bound to a player and a crew, which are passed in
 * at construction and used again by DeleteCharacter.
 */
using System;
using System.IO;
using UnityEngine;

namespace ZALDELIA.DuskCityCompanion
{
    // CHARACTER EDITOR DATA

    public class CharacterJsonObject : BaseJsonObject
    {
        // VALUES
        public string playFabId = null;
        public string displayName = null;
        public string playerName = null;
        public string cartelId = null;
        public string specialtyId = null;
        public string quirkId = null;
        public string storyConflict = null;
        public string progress = null;
        public string notes = null;
        public string rewards = null;
        public string wounds = null;
        public string influence = null;
        public string luck = null;

        /// <summary>
        /// Every field starts as an empty string rather than null, so an object built with this
        /// constructor serializes empty values for fields that have not been filled in.
        /// </summary>
        public CharacterJsonObject()
        {
            this.playFabId = string.Empty;
            this.displayName = string.Empty;
            this.playerName = string.Empty;
            this.cartelId = string.Empty;
            this.specialtyId = string.Empty;
            this.quirkId = string.Empty;
            this.storyConflict = string.Empty;
            this.progress = string.Empty;
            this.notes = string.Empty;
            this.rewards = string.Empty;
            this.wounds = string.Empty;
            this.influence = string.Empty;
            this.luck = string.Empty;
        }
        
        // Helper constructor that accepts a model and sets up our serialized object using the model data
        public CharacterJsonObject(CharacterDataModel characterData)
        {
            // Base data
            this.BaseObjectInitialize(characterData);
            
            // Do the actual work here

            // VALUES
            this.playFabId = characterData.playFabId;
            // Each persisted string is the ClientData's FileJsonValue. playFabId is copied
            // directly because it is a plain string on the model. These field names must stay in
            // step with the ones UpdateProperties reads, or a value will save but not load back,
            // or the reverse.
            this.displayName = characterData.displayNameCD.FileJsonValue;
            this.playerName = characterData.playerNameCD.FileJsonValue;
            this.cartelId = characterData.cartelIdCD.FileJsonValue;
            this.specialtyId = characterData.specialtyIdCD.FileJsonValue;
            this.quirkId = characterData.quirkIdCD.FileJsonValue;
            this.storyConflict = characterData.storyConflictCD.FileJsonValue;
            this.progress = characterData.progressCD.FileJsonValue;
            this.notes = characterData.notesCD.FileJsonValue;
            this.rewards = characterData.rewardsCD.FileJsonValue;
            this.wounds = characterData.woundsCD.FileJsonValue;
            this.influence = characterData.influenceCD.FileJsonValue;
            this.luck = characterData.luckCD.FileJsonValue;
        }
    }



    /// <summary>
    /// The live character model. Its ClientData fields are created and registered in the
    /// constructor, filled from JSON by UpdateProperties, and written out by SaveLocal.
    /// </summary>
    public class CharacterDataModel : BaseDataModel
    {
        // CONSTANTS
        
        // CARTEL
        public const string crt_circle_id = "CRT_CIRCLE";
        /// <summary>
        /// The string value of each id, not the constant's name, is what gets stored and compared.
        /// For example, spc_spectre_id holds "SPC_SPECTER". Changing a value makes any previously
        /// saved id fall through to the "No ... selected" result and fail the validity check.
        /// </summary>
        public const string crt_family_id = "CRT_FAMILY";
        public const string crt_forgotten_id = "CRT_FORGOTTEN";
        public const string crt_gravedigger_id = "CRT_GRAVEDIGGER";
        public const string crt_mummers_id = "CRT_MUMMERS";
        public const string crt_redLotus_id = "CRT_REDLOTUS";
        public const string crt_vesper_id = "CRT_VESPER";
        public const string crt_warden_id = "CRT_WARDEN";
        public const string crt_church_id = "CRT_CHURCH";
        public const string crt_hanged_id = "CRT_HANGED";
        public const string crt_independent_id = "CRT_INDEPENDENT";
        
        // SPECIALTY
        public const string spc_alchemist_id = "SPC_ALCHEMIST";
        public const string spc_assassin_id = "SPC_ASSASSIN";
        public const string spc_basher_id = "SPC_BASHER";
        public const string spc_boss_id = "SPC_BOSS";
        public const string spc_brawler_id = "SPC_BRAWLER";
        public const string spc_cleaner_id = "SPC_CLEANER";
        public const string spc_dabbler_id = "SPC_DABBLER";
        public const string spc_fixer_id = "SPC_FIXER";
        public const string spc_grifter_id = "SPC_GRIFTER";
        public const string spc_mastermind_id = "SPC_MASTERMIND";
        public const string spc_mole_id = "SPC_MOLE";
        public const string spc_poisoner_id = "SPC_POISONER";
        public const string spc_runner_id = "SPC_RUNNER";
        public const string spc_sharpshooter_id = "SPC_SHARPSHOOTER";
        public const string spc_thief_id = "SPC_THIEF";
        public const string spc_trainer_id = "SPC_TRAINER";
        public const string spc_beguiler_id = "SPC_BEGUILER";
        public const string spc_dragon_id = "SPC_DRAGON";
        public const string spc_fortuneTeller_id = "SPC_FORTUNETELLER";
        public const string spc_hexer_id = "SPC_HEXER";
        public const string spc_magus_id = "SPC_MAGUS";
        public const string spc_masquerader_id = "SPC_MASQUERADER";
        public const string spc_pallbearer_id = "SPC_PALLBEARER";
        public const string spc_wyr_id = "SPC_WYR";
        public const string spc_spectre_id = "SPC_SPECTER";
        public const string spc_traveler_id = "SPC_TRAVELER";

        // PARENT PLAYER AND CREW ARE NOT SAVED WITH THE MODEL
        public PlayerDataModel playerParent = null;
        /// <summary>
        /// Neither parent has a field in CharacterJsonObject, so every factory has to pass both in
        /// again when it rebuilds a model.
        /// </summary>
        public CrewDataModel crewParent = null;
        
        /// <summary>
        /// Starts as the owning player's id in the constructor. UpdateProperties then replaces it
        /// with the stored value, without any check, whenever JSON is applied.
        /// </summary>
        public string playFabId;
        
        // VALUES

        public ClientData displayNameCD;
        public ClientData playerNameCD;
        public ClientData cartelIdCD;
        public ClientData specialtyIdCD;
        public ClientData quirkIdCD;
        public ClientData storyConflictCD;
        public ClientData progressCD;
        public ClientData notesCD;
        public ClientData rewardsCD;
        public ClientData woundsCD;
        public ClientData influenceCD;
        public ClientData luckCD;

        // CALLBACKS
        public UnityEngine.Events.UnityAction<string> CharacterDetailsModifiedCallback = null;
        
        // CONSTRUCTORS
        
        public CharacterDataModel(string inId, PlayerDataModel playerParent, CrewDataModel crewParent)
        {
            // The id given here is also the data file name, through DataFileName.
            ModelType = EModelType.Data;
            
            this.id = inId;
            this.playerParent = playerParent;
            this.crewParent = crewParent;
            
            // A null parent is only logged and construction goes on. The next line reads
            // playerParent.id.
            if (playerParent == null || crewParent == null)
            {
                Debug.LogError("PLAYER OR CREW NULL.");
            }
            
            this.playFabId = playerParent.id;
            
            // VALUES

            this.displayNameCD = this.CreateRegisteredStringClientData("displayName", "New Character", "BASE");
            this.playerNameCD = this.CreateRegisteredStringClientData("playerName", string.Empty, "BASE");
            this.cartelIdCD = this.CreateRegisteredStringClientData("cartelId", string.Empty, "BASE");
            this.specialtyIdCD = this.CreateRegisteredStringClientData("specialtyId", string.Empty, "BASE");
            this.quirkIdCD = this.CreateRegisteredStringClientData("quirkId", string.Empty, "BASE");
            this.storyConflictCD = this.CreateRegisteredStringClientData("storyConflict", string.Empty, "BASE");
            this.progressCD = this.CreateRegisteredStringClientData("progress", string.Empty, "BASE");
            // The key here is "wound" while the flat object's field is "wounds", and likewise
            // "reward" against "rewards" below. UpdateProperties and the json constructor pair
            // them by member, not by these keys.
            this.woundsCD = this.CreateRegisteredStringClientData("wound", string.Empty, "BASE");
            this.influenceCD = this.CreateRegisteredStringClientData("influence", "0", "BASE");
            this.luckCD = this.CreateRegisteredStringClientData("luck", "100", "BASE");
            
            // NOTES
            this.notesCD = this.CreateRegisteredStringClientData("notes", string.Empty, "NOTES");
            
            // REWARDS
            this.rewardsCD = this.CreateRegisteredStringClientData("reward", string.Empty, "REWARDS");
            
            // When the cartel or specialty change, we want to process the character detail callback
            this.cartelIdCD.modifiedCallback += ProcessCharacterDetails;
            // Both subscriptions point at the same handler, so a change to either id rebuilds the
            // full "cartel - specialty" label.
            this.specialtyIdCD.modifiedCallback += ProcessCharacterDetails;
        }

        public string DataFileName
        {
            // The file name is the model id as it stands, with no extension or prefix added here.
            get { return this.id; }
        }

        public string CartelDisplayName
        {
            get
            {
                // Known ids map to fixed names, for example "CRT_REDLOTUS" gives "Red Lotus
                // Society". An empty or unknown id gives "No cartel selected". The catch returns
                // the same text if reading StringValue throws.
                try
                {
                    switch (cartelIdCD.StringValue)
                    {
                        case crt_circle_id:
                            return "The Circle";
                        case crt_family_id:
                            return "The Family";
                        case crt_forgotten_id:
                            return "The Forgotten";
                        case crt_gravedigger_id:
                            return "The Gravediggers";
                        case crt_mummers_id:
                            return "The Mummers";
                        case crt_redLotus_id:
                            return "Red Lotus Society";
                        case crt_vesper_id:
                            return "The Vespers";
                        case crt_warden_id:
                            return "Wardens of the Night";
                        case crt_church_id:
                            return "The Church";
                        case crt_hanged_id:
                            return "The Hanged";
                        case crt_independent_id:
                            return "Independent";
                    }
                    
                    return "No cartel selected";
                }
                catch 
                {
                    return "No cartel selected";
                }
            }
        }

        public bool IsCartelValid()
        {
            try
            {
                // Accepts exactly the 11 cartel ids that the switch above names. Adding a cartel
                // means adding its constant, its case and a comparison here, or the display name
                // and the validity check will disagree.
                return cartelIdCD.StringValue == crt_circle_id ||
                       cartelIdCD.StringValue == crt_family_id ||
                       cartelIdCD.StringValue == crt_forgotten_id ||
                       cartelIdCD.StringValue == crt_gravedigger_id ||
                       cartelIdCD.StringValue == crt_mummers_id ||
                       cartelIdCD.StringValue == crt_redLotus_id ||
                       cartelIdCD.StringValue == crt_vesper_id ||
                       cartelIdCD.StringValue == crt_warden_id ||
                       cartelIdCD.StringValue == crt_church_id ||
                       cartelIdCD.StringValue == crt_hanged_id ||
                       cartelIdCD.StringValue == crt_independent_id;
            }
            catch
            {
                return false;
            }
        }
        
        public string SpecialtyDisplayName
        {
            get
            {
                // Same pattern as the cartel name, across 26 specialty ids. For example
                // "SPC_FORTUNETELLER" gives "Fortune Teller", and anything unmatched or any
                // exception gives "No specialty selected".
                try
                {
                    switch (specialtyIdCD.StringValue)
                    {
                        case spc_alchemist_id:
                            return "Alchemist";
                        case spc_assassin_id:
                            return "Assassin";
                        case spc_basher_id:
                            return "Basher";
                        case spc_boss_id:
                            return "Boss";
                        case spc_brawler_id:
                            return "Brawler";
                        case spc_cleaner_id:
                            return "Cleaner";
                        case spc_dabbler_id:
                            return "Dabbler";
                        case spc_fixer_id:
                            return "Fixer";
                        case spc_grifter_id:
                            return "Grifter";
                        case spc_mastermind_id:
                            return "Mastermind";
                        case spc_mole_id:
                            return "Mole";
                        case spc_poisoner_id:
                            return "Poisoner";
                        case spc_runner_id:
                            return "Runner";
                        case spc_sharpshooter_id:
                            return "Sharpshooter";
                        case spc_thief_id:
                            return "Thief";
                        case spc_trainer_id:
                            return "Trainer";
                        case spc_beguiler_id:
                            return "Beguiler";
                        case spc_dragon_id:
                            return "Dragon";
                        case spc_fortuneTeller_id:
                            return "Fortune Teller";
                        case spc_hexer_id:
                            return "Hexer";
                        case spc_magus_id:
                            return "Magus";
                        case spc_masquerader_id:
                            return "Masquerader";
                        case spc_pallbearer_id:
                            return "Pallbearer";
                        case spc_wyr_id:
                            return "Wyr";
                        case spc_spectre_id:
                            return "Specter";
                        case spc_traveler_id:
                            return "Traveler";
                    }
                    
                    return "No specialty selected";
                }
                catch 
                {
                    return "No specialty selected";
                }
            }
        }
        
        public bool IsSpecialtyValid()
        {
            try
            {
                // Accepts the same 26 ids that SpecialtyDisplayName names. Keep the two lists
                // identical when adding or removing a specialty.
                return specialtyIdCD.StringValue == spc_alchemist_id ||
                       specialtyIdCD.StringValue == spc_assassin_id ||
                       specialtyIdCD.StringValue == spc_basher_id ||
                       specialtyIdCD.StringValue == spc_boss_id ||
                       specialtyIdCD.StringValue == spc_brawler_id ||
                       specialtyIdCD.StringValue == spc_cleaner_id ||
                       specialtyIdCD.StringValue == spc_dabbler_id ||
                       specialtyIdCD.StringValue == spc_fixer_id ||
                       specialtyIdCD.StringValue == spc_grifter_id ||
                       specialtyIdCD.StringValue == spc_mastermind_id ||
                       specialtyIdCD.StringValue == spc_mole_id ||
                       specialtyIdCD.StringValue == spc_poisoner_id ||
                       specialtyIdCD.StringValue == spc_runner_id ||
                       specialtyIdCD.StringValue == spc_sharpshooter_id ||
                       specialtyIdCD.StringValue == spc_thief_id ||
                       specialtyIdCD.StringValue == spc_trainer_id ||
                       specialtyIdCD.StringValue == spc_beguiler_id ||
                       specialtyIdCD.StringValue == spc_dragon_id ||
                       specialtyIdCD.StringValue == spc_fortuneTeller_id ||
                       specialtyIdCD.StringValue == spc_hexer_id ||
                       specialtyIdCD.StringValue == spc_magus_id ||
                       specialtyIdCD.StringValue == spc_masquerader_id ||
                       specialtyIdCD.StringValue == spc_pallbearer_id ||
                       specialtyIdCD.StringValue == spc_wyr_id ||
                       specialtyIdCD.StringValue == spc_spectre_id ||
                       specialtyIdCD.StringValue == spc_traveler_id;
            }
            catch
            {
                return false;
            }
        }
        
        // Simple helper function to create a Data model from a json file on server

        public static CharacterDataModel GenerateDataModelFromServer(string inId, PlayerDataModel playerParent, CrewDataModel crewParent)
        {
            // The model is built with default values and returned straight after LoadAsync is
            // called. LoadAsync's return value is not used, and no update loop is started on this
            // path.
            CharacterDataModel characterDataModel = new CharacterDataModel(inId, playerParent, crewParent);
            characterDataModel.LoadAsync();

            return characterDataModel;
        }

        private static CharacterDataModel GenerateDataModelFromJson(CharacterJsonObject characterObject, PlayerDataModel playerParent, CrewDataModel crewParent)
        {
            // The order matters: the constructor sets defaults, BaseModelInitialize copies the
            // base data from the JSON, and UpdateProperties then applies the character fields.
            // Passing the model's own LastModifiedLocal keeps the timestamp that
            // BaseModelInitialize set. forceUpdate true makes every field take its JSON value, and
            // saveParent false leaves the player unsaved.
            CharacterDataModel characterDataModel = new CharacterDataModel(characterObject.id, playerParent, crewParent);
            characterDataModel.BaseModelInitialize(characterObject);
            characterDataModel.UpdateProperties(characterDataModel.LastModifiedLocal, characterObject, true, false);

            return characterDataModel;
        }

        public static CharacterDataModel GenerateDataModelFromFile(string characterDataFilePath, 
            PlayerDataModel playerParent, CrewDataModel crewParent)
        {
            // A missing file is a warning rather than an exception, so callers get null and must
            // check for it.
            if (!File.Exists(characterDataFilePath))
            {
                Debug.LogWarningFormat("Character data file not found:  {0}", characterDataFilePath);
                return null;
            }

            // Open the stream and read it back.
            string characterDataString = null;
            using (StreamReader characterDataReader = new StreamReader(characterDataFilePath))
            {
                characterDataString = characterDataReader.ReadToEnd();
            }

            // The whole file is read into memory before parsing. Its contents must match the field
            // names of CharacterJsonObject.
            CharacterJsonObject jsonObject = JsonUtility.FromJson<CharacterJsonObject>(characterDataString);

            // Take our json object and generate an actual data model out of it so we can return it here.
            CharacterDataModel ownCharacterData = GenerateDataModelFromJson(jsonObject, playerParent, crewParent);
            
            // This function should only be called for data that needs monitoring so kick off the loop here.
            ownCharacterData.StartDataUpdateLoop();
            
            return ownCharacterData;
        }

        // We have to override this for every derived class so we can process our specific data into serialized version,
        // or vice versa.

        protected override void UpdateProperties(DateTime modelLastModifiedLocal, BaseJsonObject jsonObject, bool forceUpdate, bool saveParent)
        {
            // Grab the correct deriv from the base argument.
            CharacterJsonObject characterObject = (CharacterJsonObject)jsonObject;
            
            // LastModifiedLocal needs to be set first
            LastModifiedLocal = modelLastModifiedLocal;
            
            // VALUES
            this.playFabId = characterObject.playFabId;
            
            // Each ClientData decides for itself whether to take the JSON value, unless
            // forceUpdate is set. An update to cartelIdCD or specialtyIdCD can therefore fire
            // ProcessCharacterDetails in the middle of this sequence, before the remaining fields
            // have been applied.
            this.displayNameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.displayName);
            this.playerNameCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.playerName);
            this.cartelIdCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.cartelId);
            this.specialtyIdCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.specialtyId);
            this.quirkIdCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.quirkId);
            this.storyConflictCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.storyConflict);
            this.progressCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.progress);
            this.notesCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.notes);
            this.rewardsCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.rewards);
            this.woundsCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.wounds);
            this.influenceCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.influence);
            this.luckCD.UpdateFromJsonIfNeeded(
                forceUpdate, saveParent, characterObject.luck);
            
            // Every update ends with a local save, so even a plain load from a file writes the
            // character file again.
            SaveLocal();   
        }
        
        // Save our data to json object which can be serialized to a file or uploaded to an external service
        public override void SaveLocal()
        {
            // Serialization always goes through the helper constructor, so what is written is each
            // field's FileJsonValue rather than its live value.
            string characterDataJson = JsonUtility.ToJson(new CharacterJsonObject(this));
            
            // Save to our local stream
            SaveJsonLocal(characterDataJson);
        }
        
        public void ProcessCharacterDetails()
        {
            // If the tooltip doesn't exist or isn't connected, there's no reason to process it.
            if (CharacterDetailsModifiedCallback != null)
            {
                // The label joins both display names with " - ". For example, the circle and thief
                // ids give "The Circle - Thief", and a new character gives "No cartel selected -
                // No specialty selected".
                CharacterDetailsModifiedCallback(string.Format("{0} - {1}", CartelDisplayName, SpecialtyDisplayName));
            }
        }

        /// <summary>
        /// The steps run in order: delete the local data, save the player parent with both flags
        /// false, then remove this id from the crew. Both parents must be set, because each is
        /// dereferenced here.
        /// </summary>
        public void DeleteCharacter()
        {
            // Delete our data, including stuff that resides on the server.
            this.DeleteLocalData();
         
            // Save the parent.
            playerParent.Save(false, false);
                        
            // Remove our data from the crew parent.
            crewParent.DeleteCharacterWithId(id);
        }
    }
}
