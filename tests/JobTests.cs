/*
 * End-to-end checks of user jobs, driven only through console commands. Each is checked against
 * the screen, the models on AppManager and the JSON files in the data folder. Saved strings are
 * read back with JsonUtility, and each holds two ◆-separated parts before its value. The account,
 * join and reconnect tests switch PlayFabStandIn.ServiceUnavailable and read Host.Logs for results
 * that never reach the screen.
 */
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;
using ZALDELIA;
using ZALDELIA.DuskCityCompanion;

namespace DuskCityCompanion.Tests
{
    // One test a job of shared/jobs.md, as a user does it from the console.
    public class JobTests : AppTest
    {
        [Fact]
        public void Start_ShowsTheGameTypeChoiceForAnOfflinePlayerThenLoadsWhatWasSaved()
        {
            // The overlay is hidden by now but keeps its last message, which shows that startup
            // passed through the loading overlay.
            Assert.Equal("LOADING", GeneralPresenter.I.overlayView.messageText.text);
            Assert.False(Shown("Overlay View"));
            Assert.True(Shown("Game Type Choice View/Player Button"));
            Assert.True(Shown("Menu View/Menu Null/Menu Open Button"));
            // With no account, the player's id is the proxy id that the app saved in PlayerPrefs.
            string proxyId = PlayerPrefs.GetString(BasePlayfabServerManager.ProxyPlayFabID);
            Assert.Equal(proxyId, App.PlayerData.id);

            // Builds a Judge crew with one NPC, goes Back from Judge View to Crew View and adds
            // one character there before restarting.
            AddNpc();
            Click(Back);
            Click("Crew View/Frame Image/Create New Character Button");
            // After the reload the same proxy id and name come back, and the crew, its character
            // and its NPC are read from the files. The Judge List entry is not among
            // crew.characters, so Single holds.
            Restart();

            Assert.Equal(proxyId, App.PlayerData.id);
            Assert.Equal(PlayerPrefs.GetString(BasePlayfabServerManager.ProxyUserName), App.PlayerData.displayNameCD.StringValue);
            var crew = Assert.Single(App.PlayerData.crews);
            Assert.Single(crew.characters);
            Assert.Single(crew.npcInstances);
        }

        [Fact]
        public void ChooseGameType_SetsItAndListsTheSavedCrews()
        {
            NewCharacter();
            // Typing fires onDeselect, which saves the name before the restart.
            Type("Character View/Character Name InputField", "Mira");
            Restart();

            // After the restart the game type choice shows again, and picking Judge sets gameType.
            Click("Game Type Choice View/Judge Button");

            Assert.Equal(GameType.JUDGE, App.gameType);
            // The crew made under Player is still listed, and its Details Text names its
            // character.
            string entry = Entry(Crews, "Select Button/Name Text", "New Crew");
            Assert.Equal("Mira", Text(entry + "/Select Button/Details Text"));
        }

        [Fact]
        public void CreateCrew_ShowsItAndSavesItAndListsIt()
        {
            NewCrew();

            // A new crew opens straight into Crew View with the default name.
            Assert.Equal("New Crew", Field("Crew View/Crew Name InputField"));
            string id = App.CrewData.id;
            // The crew gets its own file named by its id, and the player's file 'pd' lists that
            // id.
            Assert.True(File.Exists(DataFile(id)));
            Assert.Contains(id, File.ReadAllText(DataFile("pd")));
            Click(Back);
            Assert.NotNull(Entry(Crews, "Select Button/Name Text", "New Crew"));
        }

        [Fact]
        public void EditCrew_StoresEachValueInTheModelAndItsFile()
        {
            NewCrew();
            var crew = App.CrewData;
            // Each Type fires onDeselect, which writes the value to the model and the crew file.
            Type("Crew View/Crew Name InputField", "Harbor Rats");
            Type("Crew View/Crew Experience InputField", "7");
            // Eight factions, each named 'Guild n' with XP n*2; for n = 8 that is 'Guild 8' and
            // '16'.
            for (int n = 1; n <= 8; n++)
            {
                Type($"Crew View/Faction Frame Image/Faction {n}/Faction InputField", "Guild " + n);
                Type($"Crew View/Faction Frame Image/Faction {n}/XP InputField", (n * 2).ToString());
            }

            var saved = JsonUtility.FromJson<CrewJsonObject>(File.ReadAllText(DataFile(crew.id)));
            Assert.Equal("Harbor Rats", crew.displayNameCD.StringValue);
            // EndsWith skips the two ◆-separated parts stored before the value.
            Assert.EndsWith("◆Harbor Rats", saved.displayName);
            Assert.EndsWith("◆7", saved.experience);
            for (int n = 1; n <= 8; n++)
            {
                // The faction fields are read by name through reflection, so renaming
                // faction{n}NameCD or faction{n}XPCD fails here at run time, not at compile time.
                Assert.Equal("Guild " + n, ((ClientData)typeof(CrewDataModel).GetField($"faction{n}NameCD").GetValue(crew)).StringValue);
                Assert.Equal((n * 2).ToString(), ((ClientData)typeof(CrewDataModel).GetField($"faction{n}XPCD").GetValue(crew)).StringValue);
            }
            Assert.EndsWith("◆Guild 8", saved.faction8Name);
            Assert.EndsWith("◆16", saved.faction8XP);
            // 'type Crew' has no ' InputField', so the path is empty and Execute answers with the
            // whole argument.
            Assert.Equal("No active input field in: Crew", DuskCityCompanion.Example.Program.Execute("type Crew"));
            Click(Back);
            // Back shows the crew list, where the entry now reads the new name.
            Assert.NotNull(Entry(Crews, "Select Button/Name Text", "Harbor Rats"));
        }

        [Fact]
        public void DeleteCrew_AsksAndOnYesRemovesItEverywhere_LeaveOnlyLogs()
        {
            NewCrew();
            var crew = App.CrewData;
            Click(Back);
            string entry = Entry(Crews, "Select Button/Name Text", "New Crew");
            Click(entry + "/Select Button/Options Button");

            // Leave answered with Yes only logs 'LEAVE YES'. The same entry path still works
            // below, and after No the crew and its file are still there.
            Click(entry + "/Leave Button");
            Click(Yes);
            Assert.Contains("LEAVE YES", Host.Logs);
            Click(entry + "/Delete Button");
            Assert.Equal("Delete Crew?", Text(ConfirmTitle));
            Click(No);
            Assert.Contains(crew, App.PlayerData.crews);
            Assert.True(File.Exists(DataFile(crew.id)));

            Click(entry + "/Delete Button");
            // Yes removes the crew from the loaded list, the player's id list and the 'pd' file,
            // deletes the crew's own file and drops its screen entry.
            Click(Yes);
            Assert.DoesNotContain(crew, App.PlayerData.crews);
            Assert.DoesNotContain(crew.id, App.PlayerData.crewIdsCD.ListStringValue);
            Assert.DoesNotContain(crew.id, File.ReadAllText(DataFile("pd")));
            Assert.False(File.Exists(DataFile(crew.id)));
            Assert.Null(Entry(Crews, "Select Button/Name Text", "New Crew"));
        }

        [Fact]
        public void CreateCharacter_ShowsItAndListsItOnTheCrew()
        {
            NewCharacter();

            // A new character opens straight into Character View with the default name, its own
            // file and its id on the crew.
            Assert.Equal("New Character", Field("Character View/Character Name InputField"));
            var character = App.CharacterData;
            Assert.True(File.Exists(DataFile(character.id)));
            Assert.Contains(character.id, App.CrewData.characterIdsCD.ListStringValue);
            // The first Back shows the crew's characters; the second shows the crew list, where
            // the crew's Details Text carries the character's name.
            Click(Back);
            Assert.NotNull(Entry(Characters, "Select Button/Name Text", "New Character"));
            Click(Back);
            Assert.NotNull(Entry(Crews, "Select Button/Details Text", "New Character"));
        }

        [Fact]
        public void EditCharacter_StoresEachValueInTheModelAndItsFile()
        {
            NewCharacter();
            var character = App.CharacterData;
            // Seven values, all typed as text: luck '42' and influence '3' are kept as strings in
            // the models.
            Type("Character View/Character Name InputField", "Mira");
            Type("Character View/Player Name InputField", "Sam");
            Type("Character View/Story Conflict InputField", "Owes the docks");
            Type("Character View/Notes InputField", "Limps");
            Type("Character View/Rewards InputField", "A key");
            Type("Character View/Luck Null/Luck InputField", "42");
            Type("Character View/Influence Null/Influence InputField", "3");

            var saved = JsonUtility.FromJson<CharacterJsonObject>(File.ReadAllText(DataFile(character.id)));
            Assert.Equal(new[] { "Mira", "Sam", "Owes the docks", "Limps", "A key", "42", "3" },
                new[] { character.displayNameCD, character.playerNameCD, character.storyConflictCD, character.notesCD, character.rewardsCD, character.luckCD, character.influenceCD }.Select(cd => cd.StringValue));
            Assert.Equal(new[] { "Mira", "Sam", "Owes the docks", "Limps", "A key", "42", "3" },
                new[] { saved.displayName, saved.playerName, saved.storyConflict, saved.notes, saved.rewards, saved.luck, saved.influence }.Select(v => v.Split('◆')[2]));
            Click(Back);
            Assert.NotNull(Entry(Characters, "Select Button/Name Text", "Mira"));
        }

        [Fact]
        public void ProgressAndWounds_SetTheStageOrStepOneBackAndShowTheMarks()
        {
            NewCharacter();
            const string progress = "Character View/Story Conflict InputField/Progress Null/Progress Stage ";
            const string wounds = "Character View/Wounds Null/Wound Stage ";

            // Trace from progress 0: stage 3 sets 3 and shows its mark but not stage 4's. Stage 3
            // again, at value 3, steps back to 2 and hides its mark. Stage 1 sets 1, and stage 1
            // again steps back to 0.
            Click(progress + "3 Button");
            Assert.Equal("3", App.CharacterData.progressCD.StringValue);
            Assert.True(Shown(progress + "3 Button/Progress Text"));
            Assert.False(Shown(progress + "4 Button/Progress Text"));
            Click(progress + "3 Button");
            Assert.Equal("2", App.CharacterData.progressCD.StringValue);
            Assert.False(Shown(progress + "3 Button/Progress Text"));
            Click(progress + "1 Button");
            Assert.Equal("1", App.CharacterData.progressCD.StringValue);
            Click(progress + "1 Button");
            Assert.Equal("0", App.CharacterData.progressCD.StringValue);
            Assert.False(Shown(progress + "1 Button/Progress Text"));

            // Wounds follow the same rule: 5 sets 5, 5 again gives 4, 1 sets 1, and 1 again gives
            // 0.
            Click(wounds + "5 Button");
            Assert.Equal("5", App.CharacterData.woundsCD.StringValue);
            Assert.True(Shown(wounds + "5 Button/Wound Text"));
            Click(wounds + "5 Button");
            Assert.Equal("4", App.CharacterData.woundsCD.StringValue);
            Click(wounds + "1 Button");
            Click(wounds + "1 Button");
            Assert.Equal("0", App.CharacterData.woundsCD.StringValue);
        }

        [Fact]
        public void ChooseCartel_FromTheListThenTurnsPagesAndChangesIt()
        {
            NewCharacter();
            Click("Character View/Cartel Button");
            // Cartel list entries are named by cartel id. Picking one stores it on the character
            // and opens Cartel View holding that cartel's prefab clone at page 1.
            Click("Cartel List View/Frame Image/Scroll Rect/Cartels Null/CRT_CIRCLE");

            Assert.Equal("CRT_CIRCLE", App.CharacterData.cartelIdCD.StringValue);
            const string pages = "Cartel View/cartelCirclePrefab(Clone)/Page ";
            Assert.True(Shown(pages + "1 Null"));
            // Next Page hides page 1, shows page 2 and brings up the Prev Page Button.
            Click("Cartel View/Next Page Button");
            Assert.True(Shown(pages + "2 Null") && !Shown(pages + "1 Null") && Shown("Cartel View/Prev Page Button"));
            // A swipe: the touch begins at x 700 on one frame and is at x 400 on the next, 300
            // pixels toward smaller x, which turns back to page 1. The touch is lifted without
            // another frame, so the page turns while it is still held.
            Host.Touch = new Vector2(700, 900);
            Host.RunFrames(1);
            Host.Touch = new Vector2(400, 900);
            Host.RunFrames(1);
            Host.Touch = null;
            Assert.True(Shown(pages + "1 Null") && !Shown(pages + "2 Null"));

            // The character has a cartel now, so the button reads Change. It opens the list, and
            // picking CRT_FAMILY shows The Family's prefab.
            Assert.Equal("Change", Text("Cartel View/Select Button/Text"));
            Click("Cartel View/Select Button");
            Click("Cartel List View/Frame Image/Scroll Rect/Cartels Null/CRT_FAMILY");
            Assert.True(Shown("Cartel View/cartelTheFamilyPrefab(Clone)/Page 1 Null"));
            // Back lands on Character View, whose Cartel Button shows the display name, not the
            // id.
            Click(Back);
            Assert.Equal("The Family", Text("Character View/Cartel Button/Text"));
            Assert.Equal("CRT_FAMILY", App.CharacterData.cartelIdCD.StringValue);
        }

        [Fact]
        public void ChooseSpecialty_FromTheListThenChangesIt()
        {
            NewCharacter();
            Click("Character View/Specialty Button");
            // Picking SPC_THIEF from the list stores it at once, so Specialty View shows Change,
            // as SpecialtyView does for a valid specialty.
            Click("Specialty List View/Frame Image/Scroll Rect/Specialties Null/SPC_THIEF");

            Assert.Equal("Change", Text("Specialty View/Select Button/Text"));
            Click(Back);
            Assert.Equal("Thief", Text("Character View/Specialty Button/Text"));
            Click("Character View/Specialty Button");
            // Change opens the specialty list, and picking SPC_WYR returns to Specialty View with
            // the new id stored.
            Click("Specialty View/Select Button");
            Click("Specialty List View/Frame Image/Scroll Rect/Specialties Null/SPC_WYR");
            Assert.True(Shown("Specialty View/Select Button"));
            Click(Back);
            Assert.Equal("Wyr", Text("Character View/Specialty Button/Text"));
            Assert.Equal("SPC_WYR", App.CharacterData.specialtyIdCD.StringValue);
        }

        [Fact]
        public void ChooseQuirk_FromTheListThenShowsAndChangesIt()
        {
            NewCharacter();
            const string quirks = "Quirk List View/Frame Image/Scroll Rect/Quirks Null";
            Assert.Equal("No quirk selected", Text("Character View/Quirk Button/Text"));

            Click("Character View/Quirk Button");
            // Entries are named Quirk List 1, 2 and 3 in list order. Picking the first stores
            // quirk_night_owl and returns to Character View showing its name.
            Click(quirks + "/Quirk List 1/Background Image");
            Assert.Equal("quirk_night_owl", App.CharacterData.quirkIdCD.StringValue);
            Assert.Equal("Night Owl", Text("Character View/Quirk Button/Text"));

            // With a quirk set, the Quirk Button opens Quirk View. Night Owl's rule begins Extra
            // Skill and shows a skill value of 2. Each pick made after Change returns to Quirk
            // View, and Smooth Talk's rule hides the value.
            Click("Character View/Quirk Button");
            Assert.StartsWith("Night Owl", Text("Quirk View/Top Text"));
            Assert.StartsWith("Extra Skill", Text("Quirk View/Rule Text"));
            Assert.Equal("2", Text("Quirk View/Skill Value Text"));
            Click("Quirk View/Change Button");
            Click(quirks + "/Quirk List 2/Background Image");
            Assert.StartsWith("Smooth Talk", Text("Quirk View/Rule Text"));
            Assert.False(Shown("Quirk View/Skill Value Text"));
            Assert.Equal("quirk_silver_tongue", App.CharacterData.quirkIdCD.StringValue);
            Click("Quirk View/Change Button");
            Click(quirks + "/Quirk List 3/Background Image");
            // The third entry is quirk_iron_stomach, whose rule begins Hardy.
            Assert.StartsWith("Hardy", Text("Quirk View/Rule Text"));
            Assert.Equal("quirk_iron_stomach", App.CharacterData.quirkIdCD.StringValue);
        }

        [Fact]
        public void DeleteCharacter_AsksAndOnYesRemovesItAndItsFile()
        {
            NewCharacter();
            var character = App.CharacterData;
            Click(Back);
            string entry = Entry(Characters, "Select Button/Name Text", "New Character");
            Click(entry + "/Select Button/Options Button");

            Click(entry + "/Delete Button");
            Assert.Equal("Delete Character?", Text(ConfirmTitle));
            // No keeps the character in the crew.
            Click(No);
            Assert.Contains(character, App.CrewData.characters);
            Click(entry + "/Delete Button");
            Click(Yes);

            // Yes removes it from the crew's loaded list and id list, deletes its file and drops
            // its list entry.
            Assert.DoesNotContain(character, App.CrewData.characters);
            Assert.DoesNotContain(character.id, App.CrewData.characterIdsCD.ListStringValue);
            Assert.False(File.Exists(DataFile(character.id)));
            Assert.Null(Entry(Characters, "Select Button/Name Text", "New Character"));
        }

        [Fact]
        public void JudgeView_AdjustsHeatWithinItsBoundsAndStoresNotes()
        {
            JudgeView();
            const string heat = "Judge View/Heat InputField";

            // Heat shows as three digits. Trace: +5 gives 5 ('005'); +10 and -1 give 14 ('014');
            // -10 gives 4, and -5 stops at 0 ('000'). With 995 typed, +10 stops at 999, which the
            // model keeps unpadded as '999'.
            Click("Judge View/Heat +5 Button");
            Assert.Equal("005", Field(heat));
            Click("Judge View/Heat +10 Button");
            Click("Judge View/Heat -1 Button");
            Assert.Equal("014", Field(heat));
            Click("Judge View/Heat -10 Button");
            Click("Judge View/Heat -5 Button");
            Assert.Equal("000", Field(heat));
            Type(heat, "995");
            Click("Judge View/Heat +10 Button");
            Assert.Equal("999", App.CrewData.heatCD.StringValue);
            // Judge notes go to the crew model and the crew's file.
            Type("Judge View/Notes InputField", "Watch the docks");
            Assert.Equal("Watch the docks", App.CrewData.judgeNotesCD.StringValue);
            Assert.Contains("Watch the docks", File.ReadAllText(DataFile(App.CrewData.id)));
        }

        [Fact]
        public void AddNpc_MakesAnInstanceWithItsLuckListedAndSaved()
        {
            AddNpc();

            // The first listed NPC is npc_bookkeeper with luck 8. Its entry is found by its
            // Details Text and shows the luck padded as '008'.
            var npc = Assert.Single(App.CrewData.npcInstances);
            Assert.Equal("npc_bookkeeper", npc.npcIdCD.StringValue);
            Assert.Equal("8", npc.luckCD.StringValue);
            Assert.True(File.Exists(DataFile(npc.id)));
            string entry = Entry(Npcs, "Select Button/Details Text", "Bookkeeper");
            Assert.Equal("008", Field(entry + "/Select Button/Luck InputField"));
        }

        [Fact]
        public void UseNpc_ChangesItsValuesAndSwitchesTheCardSide()
        {
            AddNpc();
            var npc = App.CrewData.npcInstances[0];
            string entry = Entry(Npcs, "Select Button/Details Text", "Bookkeeper");
            // Luck 8, then +5 and -1, gives 12, shown as '012'.
            Click(entry + "/Select Button/Luck +5 Button");
            Click(entry + "/Select Button/Luck -1 Button");
            Assert.Equal("012", Field(entry + "/Select Button/Luck InputField"));

            // The Portrait Button opens NPC View with its Change Button offering the info card,
            // and clicking it switches the label to the portrait card.
            Click(entry + "/Select Button/Portrait Button");
            Assert.Equal("Show Info Card", Text("NPC View/Change Button/Text"));
            Click("NPC View/Change Button");
            Assert.Equal("Show Portrait Card", Text("NPC View/Change Button/Text"));
            Type("NPC View/Info Null/Character Name InputField", "Old Tom");
            Type("NPC View/Info Null/Notes InputField", "Knows the tides");
            // Luck typed as 30, then -10, gives 20, shown as '020' and stored as '20'.
            Type("NPC View/Info Null/Luck InputField", "30");
            Click("NPC View/Info Null/Luck -10 Button");
            Assert.Equal("020", Field("NPC View/Info Null/Luck InputField"));
            Click(Back);

            // After Back, the model, the list entry's name and the NPC's file all hold the edits.
            Assert.Equal(new[] { "Old Tom", "Knows the tides", "20" }, new[] { npc.charNameCD, npc.notesCD, npc.luckCD }.Select(cd => cd.StringValue));
            Assert.Equal("Old Tom", Text(entry + "/Select Button/Name Text"));
            Assert.Contains("Knows the tides", File.ReadAllText(DataFile(npc.id)));
        }

        [Fact]
        public void DeleteNpc_AsksAndOnYesRemovesItAndItsFile()
        {
            AddNpc();
            var npc = App.CrewData.npcInstances[0];
            string entry = Entry(Npcs, "Select Button/Details Text", "Bookkeeper");
            Click(entry + "/Select Button/Options Button");

            Click(entry + "/Delete Button");
            // No keeps the NPC; Yes then empties the crew's NPC list, deletes the file and drops
            // the entry.
            Click(No);
            Assert.Contains(npc, App.CrewData.npcInstances);
            Click(entry + "/Delete Button");
            Click(Yes);

            Assert.Empty(App.CrewData.npcInstances);
            Assert.False(File.Exists(DataFile(npc.id)));
            Assert.Null(Entry(Npcs, "Select Button/Details Text", "Bookkeeper"));
        }

        [Fact]
        public void MenuAndHelp_ShowTheVersionAndTheHelpOnceOnFirstRunAndOnRequest()
        {
            // On a first run the help is up within a second, and clicking through closes it.
            Host.RunSeconds(1f);
            Assert.True(Shown("Help View/Frame 0"));
            Click("Help View/Click through button");
            Assert.False(Shown("Help View"));
            // After a restart and 3 seconds it stays closed, so the first-run state was saved.
            Restart();
            Host.RunSeconds(3f);
            Assert.False(Shown("Help View"));

            // It still opens on request from the menu, whose info text shows the app name and
            // version.
            Menu("See Help");
            Assert.True(Shown("Help View/Frame 0"));
            Assert.Equal("Dusk City Companion   v 1.0.0", Text("Menu View/Menu Null/Frame Image/Logged In Null/App Info Text"));
            Click("Help View/Click through button");
            JudgeView();
            // This Click can only succeed if a help view is up again after the Judge View was
            // first opened.
            Click("Help View/Click through button");
            Menu("See Help");
            Assert.True(Shown("Help View/Frame 0"));
        }

        [Fact]
        public void Back_ReturnsToTheScreenBeforeAsItWas()
        {
            NewCharacter();
            Type("Character View/Character Name InputField", "Mira");
            Click("Character View/Cartel Button");
            Assert.False(Shown("Character View"));

            Click("Overlay View/Background Image");
            Assert.False(Shown("Cartel List View"));
            Assert.Equal("Mira", Field("Character View/Character Name InputField"));
            Click(Back);
            Assert.NotNull(Entry(Characters, "Select Button/Name Text", "Mira"));
        }

        [Fact]
        public void CreateAccount_LogsInOrSaysWhatWentWrong()
        {
            // An empty password brings an Incomplete notice, and after OK the typed username is
            // still there.
            Account("Create Account", "Create Account View", "ada", "", "ada@example.test");
            Assert.Equal("Incomplete", Text(ConfirmTitle));
            Click(Ok);
            Assert.Equal("ada", Field("Create Account View/Frame Image/Username InputField"));
            Click("Create Account View/Frame Image/Cancel Button");

            // A complete account logs in; the overlay keeps its sync message and the game type
            // choice shows.
            CreateAccount("ada");
            Assert.True(PlayFabClientAPI.IsClientLoggedIn());
            Assert.Equal("SYNCING TO SERVER", GeneralPresenter.I.overlayView.messageText.text);
            Assert.True(Shown("Game Type Choice View/Player Button"));
            // Menu opens the menu to reach See Help, so the menu's Username Text can be read; the
            // click-through then closes the help.
            Menu("See Help");
            Assert.Equal("ada", Text("Menu View/Menu Null/Frame Image/Logged In Null/Username Text"));
            Click("Help View/Click through button");

            // The same name again gives Create Account Error, and with the service marked
            // unavailable a new name gives No Connection instead.
            CreateAccount("ada");
            Assert.Equal("Create Account Error", Text(ConfirmTitle));
            Click(Ok);
            PlayFabStandIn.ServiceUnavailable = true;
            CreateAccount("bob");
            Assert.Equal("No Connection", Text(ConfirmTitle));
        }

        [Fact]
        public void LogIn_MakesThePlayerThatAccountsAndSyncs()
        {
            CreateAccount("ada");
            // The user id saved at creation, compared after the final log in.
            string id = PlayerPrefs.GetString(BasePlayfabServerManager.UserIDPrefName);
            // A wrong password gives Login Error; an empty one gives Incomplete and keeps the
            // typed username.
            LogIn("ada", "wrong");
            Assert.Equal("Login Error", Text(ConfirmTitle));
            Click(Ok);
            LogIn("ada", "");
            Assert.Equal("Incomplete", Text(ConfirmTitle));
            Click(Ok);
            Assert.Equal("ada", Field("Login View/Frame Image/Username InputField"));
            Click("Login View/Frame Image/Cancel Button");
            // Deleting the last server time first lets the check below see that logging in writes
            // it again.
            PlayerPrefs.DeleteKey(BasePlayfabServerManager.LastServerTimePrefName);

            LogIn("ada", "secret1");

            Assert.Equal(id, App.PlayerData.id);
            Assert.Equal("ada", App.PlayerData.displayNameCD.StringValue);
            Assert.NotEqual("", PlayerPrefs.GetString(BasePlayfabServerManager.LastServerTimePrefName));
            Assert.DoesNotContain("test", App.PlayerData.crewIdsCD.ListStringValue);
            Assert.True(Shown("Game Type Choice View/Player Button"));
        }

        [Fact]
        public void InviteOthers_ShowsAJoinKeyAndTheCrewsPlayers()
        {
            CreateAccount("ada");
            NewCrew();
            Menu("Invite Others");

            // The join key is six capital letters or digits, and the crew's players text lists
            // only ada.
            Assert.Matches("^[A-Z0-9]{6}$", Text("Invite Others View/Frame Image/Join Key Text"));
            Assert.Equal("ada", Text("Invite Others View/Frame Image/Players Frame Image/Players Text").Trim());
            // The overlay keeps the message it showed while the key was made.
            Assert.Equal("GENERATING JOIN KEY", GeneralPresenter.I.overlayView.messageText.text);
        }

        [Fact]
        public void JoinCrew_WithAKeyAddsThatCrew_AnUnknownKeyLogs()
        {
            CreateAccount("ada");
            NewCrew();
            string crewId = App.CrewData.id;
            Menu("Invite Others");
            string key = Text("Invite Others View/Frame Image/Join Key Text");
            // Three Backs leave Invite Others, Crew View and the crew list, back to the game type
            // choice, where bob then picks Player.
            Click(Back);
            Click(Back);
            Click(Back);
            CreateAccount("bob");
            Click("Game Type Choice View/Player Button");
            Click("Crew List View/Frame Image/Join Crew Button");

            // An unknown key only logs a line starting with NO GROUP FOUND. The real key then adds
            // ada's crew to bob's id list, his loaded crews, the crew file and 'pd'.
            Type("Join Crew View/Frame Image/Join Key InputField", "NOPE42");
            Click("Join Crew View/Frame Image/Join Button");
            Assert.Contains(Host.Logs, line => line.StartsWith("NO GROUP FOUND"));
            Type("Join Crew View/Frame Image/Join Key InputField", key);
            Click("Join Crew View/Frame Image/Join Button");

            Assert.Contains(crewId, App.PlayerData.crewIdsCD.ListStringValue);
            Assert.Contains(App.PlayerData.crews, crew => crew.id == crewId);
            Assert.True(File.Exists(DataFile(crewId)));
            Assert.Contains(crewId, File.ReadAllText(DataFile("pd")));
        }

        [Fact]
        public void Reconnect_RunsTheServerConnectedHandler()
        {
            PlayFabStandIn.ServiceUnavailable = true;
            // With the service unavailable the create fails, the server manager is DISCONNECTED,
            // and Ok dismisses the notice.
            CreateAccount("ada");
            Assert.Equal(ConnectionState.DISCONNECTED, BasePlayfabServerManager.I.connectionState);
            Click(Ok);
            PlayFabStandIn.ServiceUnavailable = false;

            // Once the service is reachable again, the next create connects and runs the reconnect
            // handler. The handler logs SHOULD BE RECONNECTING and has cleared
            // correctConnectionRunning by the check.
            CreateAccount("ada");

            Assert.Equal(ConnectionState.CONNECTED, BasePlayfabServerManager.I.connectionState);
            Assert.Contains("SHOULD BE RECONNECTING", Host.Logs);
            Assert.False(BasePlayfabServerManager.I.correctConnectionRunning);

            // A failed log in disconnects again. This time 3 seconds of frames with the service
            // back, and no user action, bring CONNECTED.
            PlayFabStandIn.ServiceUnavailable = true;
            LogIn("ada", "secret1");
            Assert.Equal(ConnectionState.DISCONNECTED, BasePlayfabServerManager.I.connectionState);
            Click(Ok);
            PlayFabStandIn.ServiceUnavailable = false;
            Host.RunSeconds(3f);
            Assert.Equal(ConnectionState.CONNECTED, BasePlayfabServerManager.I.connectionState);
        }

        [Fact]
        public void Keyboard_TabMovesFocusAndTheChordsSetTheHeight()
        {
            Menu("Log In");
            // One Tab selects the username field, and a second Tab selects the password field.
            DuskCityCompanion.Example.Program.Keys(KeyCode.Tab);
            Assert.Equal(GeneralPresenter.I.loginView.usernameInputField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
            DuskCityCompanion.Example.Program.Keys(KeyCode.Tab);
            Assert.Equal(GeneralPresenter.I.loginView.passwordInputField.gameObject, UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

            // Control, Shift and a number key set the height kept under TEMPRESHEIGHT: 2 gives
            // 740, 3 gives 1020 and 1 gives 660. In this order each chord changes the stored
            // value.
            foreach (var (key, height) in new[] { (KeyCode.Alpha2, 740), (KeyCode.Alpha3, 1020), (KeyCode.Alpha1, 660) })
            {
                DuskCityCompanion.Example.Program.Keys(KeyCode.LeftControl, KeyCode.LeftShift, key);
                Assert.Equal(height, PlayerPrefs.GetInt("TEMPRESHEIGHT"));
            }
        }
    }
}
