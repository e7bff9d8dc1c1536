/*
 * Tests the rules under the app's data models, view stack and server results. Each test builds
 * state through AppTest helpers such as NewCharacter, NewCrew, AddNpc, CreateAccount and Restart.
 * It then drives client-data fields, clicks or server calls and checks values, saved files, logs
 * and the views on screen. Server tests use Host.RunFrames to let async calls finish, and switch
 * PlayFabStandIn.ServiceUnavailable on to drive the error path.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;
using ZALDELIA;
using ZALDELIA.DuskCityCompanion;

namespace DuskCityCompanion.Tests
{
    // The rules, branches and error paths that the jobs rest on.
    public class RuleTests : AppTest
    {
        [Fact]
        public void ClientData_ParsesItsValueWithZeroAndFalseForWhatIsNotANumber()
        {
            NewCharacter();
            var cd = App.CharacterData.luckCD;

            // One field is parsed three ways at once. "12" gives int 12 and float 12 but false.
            // "1.5" gives int 0 because it is not a whole number, yet float 1.5. "True" gives 0
            // and 0 but bool true.
            cd.UpdateStringValue("12", false);
            Assert.Equal((12, 12f, false), (cd.IntValue, cd.FloatValue, cd.BoolValue));
            cd.UpdateStringValue("1.5", false);
            Assert.Equal((0, 1.5f), (cd.IntValue, cd.FloatValue));
            cd.UpdateStringValue("True", false);
            Assert.Equal((0, 0f, true), (cd.IntValue, cd.FloatValue, cd.BoolValue));
        }

        [Fact]
        public void ClientData_ADirtyChangeSavesItsModel_ACleanOneOrTheSameValueDoesNot()
        {
            NewCharacter();
            var character = App.CharacterData;
            int calls = 0;
            character.notesCD.stringCallback += value => calls++;

            // An update with dirty false changes the value in memory only, so the data file does
            // not receive "quiet".
            character.notesCD.UpdateStringValue("quiet", false);
            Assert.False(character.notesCD.IsDirty);
            Assert.DoesNotContain("quiet", File.ReadAllText(DataFile(character.id)));
            // The trailing ◆ separator is stripped, leaving "loud". The saved file stores the
            // value after a ◆ and before the closing quote, so a dirty update writes the model's
            // file straight away.
            character.notesCD.UpdateStringValue("loud◆", true);
            Assert.True(character.notesCD.IsDirty);
            Assert.Equal("loud", character.notesCD.StringValue);
            Assert.Contains("◆loud\"", File.ReadAllText(DataFile(character.id)));
            // Repeating the same value adds no callback. The count of 2 comes from "quiet" and
            // "loud", so the callback fires on clean updates too.
            character.notesCD.UpdateStringValue("loud", true);
            Assert.Equal(2, calls);
            // Clearing dirty on the character also clears it on its fields.
            character.SetDirty(false);
            Assert.False(character.notesCD.IsDirty);
        }

        [Fact]
        public void ClientData_TakesAnotherDevicesValueOrAForcedOne_NotItsOwnOrAMalformedOne()
        {
            NewCharacter();
            var cd = App.CharacterData.notesCD;
            // A raw server value has the form device◆time◆value, and the device id is the one
            // stored in PlayerPrefs.
            string device = PlayerPrefs.GetString(BasePlayfabServerManager.DeviceIDPrefName);
            string time = new DateTime(2026, 1, 2, 3, 4, 5).ToString();

            // A value from this device is ignored unless forced, so the field keeps its empty
            // start value.
            cd.UpdateFromJsonIfNeeded(false, false, $"{device}◆{time}◆mine");
            Assert.Equal("", cd.StringValue);
            cd.UpdateFromJsonIfNeeded(false, false, $"other◆{time}◆theirs");
            Assert.Equal("theirs", cd.StringValue);
            // The accepted value keeps the server's timestamp in its file form.
            Assert.Contains($"◆{time}◆", cd.FileJsonValue);
            cd.UpdateFromJsonIfNeeded(true, false, $"{device}◆{time}◆forced");
            Assert.Equal("forced", cd.StringValue);
            // Even when forced, a value with no separators is refused and a "Malformed
            // rawServerValue" line is logged.
            cd.UpdateFromJsonIfNeeded(true, false, "no separators");
            Assert.Equal("forced", cd.StringValue);
            Assert.Contains(Host.Logs, line => line.Contains("Malformed rawServerValue"));
        }

        [Fact]
        public void Files_KeepPlayerCrewCharacterAndNpcAcrossARestart()
        {
            AddNpc();
            var crew = App.CrewData;
            var npc = crew.npcInstances[0];
            npc.charNameCD.UpdateStringValue("Old Tom");
            npc.notesCD.UpdateStringValue("Knows the tides");
            crew.heatCD.UpdateStringValue("12");
            crew.judgeNotesCD.UpdateStringValue("Rain tonight");
            crew.faction3XPCD.UpdateStringValue("4");
            var character = crew.AddCharacterWithId("c1");
            character.cartelIdCD.UpdateStringValue(CharacterDataModel.crt_hanged_id);
            character.progressCD.UpdateStringValue("6");
            // Restart reloads everything from files, so every check below reads loaded objects,
            // not the ones set above.
            Restart();

            var player = App.PlayerData;
            Assert.Equal(new[] { crew.id }, player.crewIdsCD.ListStringValue);
            var loadedCrew = Assert.Single(player.crews);
            Assert.Equal(new[] { "12", "Rain tonight", "4" }, new[] { loadedCrew.heatCD, loadedCrew.judgeNotesCD, loadedCrew.faction3XPCD }.Select(cd => cd.StringValue));
            var loadedCharacter = Assert.Single(loadedCrew.characters);
            Assert.Equal(("c1", "The Hanged", 6), (loadedCharacter.id, loadedCharacter.CartelDisplayName, loadedCharacter.progressCD.IntValue));
            var loadedNpc = Assert.Single(loadedCrew.npcInstances);
            // This test never sets luck 8 or npc_bookkeeper. They come from AddNpc's setup and
            // also survive the restart.
            Assert.Equal(new[] { "Old Tom", "Knows the tides", "8", "npc_bookkeeper" }, new[] { loadedNpc.charNameCD, loadedNpc.notesCD, loadedNpc.luckCD, loadedNpc.npcIdCD }.Select(cd => cd.StringValue));
            Assert.Equal("Bookkeeper", loadedNpc.NPCData().displayName);
        }

        [Fact]
        public void CrewDataModel_PopulatesWhileACharacterOrAnNpcInstanceDoes()
        {
            AddNpc();
            var crew = App.CrewData;
            var character = crew.AddCharacterWithId("c1");
            // A crew counts as populating while any of its characters or NPC instances is
            // populating itself.
            Assert.False(crew.IsPopulating());
            character.IsPopulatingSelf = true;
            Assert.True(crew.IsPopulating());
            character.IsPopulatingSelf = false;
            crew.npcInstances[0].IsPopulatingSelf = true;
            Assert.True(crew.IsPopulating());
        }

        [Fact]
        public void CharacterDataModel_NamesEachCartelAndSpecialty_AnUnknownIdIsInvalid()
        {
            NewCharacter();
            var character = App.CharacterData;
            // Reflection gathers every public static id whose name has the prefix, so a new crt_
            // or spc_ constant is checked without changing this test.
            string[] Ids(string prefix) => typeof(CharacterDataModel).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.StartsWith(prefix)).Select(f => (string)f.GetValue(null)).ToArray();

            var cartels = Ids("crt_").Select(id => { character.cartelIdCD.UpdateStringValue(id, false); return (character.IsCartelValid(), character.CartelDisplayName); }).ToList();
            var specialties = Ids("spc_").Select(id => { character.specialtyIdCD.UpdateStringValue(id, false); return (character.IsSpecialtyValid(), character.SpecialtyDisplayName); }).ToList();

            // The placeholder name is excluded, so there must be exactly 11 distinct valid cartel
            // names and 26 specialty names.
            Assert.Equal(11, cartels.Where(c => c.Item1).Select(c => c.Item2).Distinct().Count(name => name != "No cartel selected"));
            Assert.Equal(26, specialties.Where(s => s.Item1).Select(s => s.Item2).Distinct().Count(name => name != "No specialty selected"));
            Assert.Contains((true, "Red Lotus Society"), cartels);
            Assert.Contains((true, "Fortune Teller"), specialties);
            // An unknown id and an empty id are both invalid and fall back to the placeholder
            // names.
            character.cartelIdCD.UpdateStringValue("CRT_NOPE", false);
            character.specialtyIdCD.UpdateStringValue("", false);
            Assert.Equal((false, "No cartel selected", false, "No specialty selected"),
                (character.IsCartelValid(), character.CartelDisplayName, character.IsSpecialtyValid(), character.SpecialtyDisplayName));
        }

        [Fact]
        public void ViewStack_ShowsOverOrReplacesAndGoesBackToTheRootAndNoFurther()
        {
            var stack = ViewStackManager.I.ViewStack;
            // The stack starts with only the game type choice view.
            Assert.Equal(AppManager.ViewTypeGameTypeChoice, stack.Single().typeId);

            NewCrew();
            // NewCrew leaves three views on the stack, but the crew view replaces the crew list on
            // screen rather than showing over it.
            Assert.Equal(3, stack.Count);
            Assert.False(Shown("Crew List View"));
            // The confirm view shows over the crew view. Its Ok action calls NavigateBack, which
            // closes just the confirm.
            GeneralPresenter.I.PresentConfirmOk("Note", "Over the crew", () => ViewStackManager.I.NavigateBack());
            Assert.True(Shown("Crew View") && Shown("Confirm View"));
            Click(Ok);
            Assert.True(Shown("Crew View") && !Shown("Confirm View"));

            Click(Back);
            Assert.True(Shown("Crew List View") && !Shown("Crew View"));
            Click(Back);
            // The extra NavigateBack at the root changes nothing, so the root view is never
            // popped.
            ViewStackManager.I.NavigateBack();
            Assert.Equal(AppManager.ViewTypeGameTypeChoice, stack.Single().typeId);
            Assert.True(Shown("Game Type Choice View") && !Shown("Crew List View"));
        }

        [Fact]
        public void PlayFabServerResult_ReadsNullErrorAndSuccessWithItsModifiedDate()
        {
            // A null answer maps to NullResultKey instead of throwing.
            Assert.Equal(PlayFabServerResult.NullResultKey, PlayFabServerResult.ProcessServerResult(null).result);
            var error = PlayFabServerResult.ProcessServerResult("{\"result\":\"ERROR\",\"errorMessage\":\"no group\"}");
            Assert.Equal(("ERROR", "no group"), (error.result, error.errorMessage));
            var success = PlayFabServerResult.ProcessServerResult("{\"result\":\"SUCCESS\",\"modified\":\"2026-01-02T03:04:05\"}");
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), success.LastUpdated);
            // A modified date that cannot be parsed leaves LastUpdated at its default.
            Assert.Equal(default, PlayFabServerResult.ProcessServerResult("{\"result\":\"SUCCESS\",\"modified\":\"soon\"}").LastUpdated);
        }

        [Fact]
        public void ServerManager_MarksAFailedSaveWithNoLoginOrNoConnection()
        {
            NewCrew();
            var offline = App.PlayerData;
            // With no login the save fails as FailedConnection, and the failed flag is written to
            // the player file.
            Assert.True(offline.FailedSave);
            Assert.Equal(BaseDataModel.SaveResult.FailedConnection, offline.LastSaveResult);
            Assert.Contains("\"failedSave\":true", File.ReadAllText(DataFile("pd")));

            Click(Back);
            Click(Back);
            CreateAccount("ada");
            // With the service unavailable, adding a crew id triggers a save that ends as
            // FailedError after two frames and leaves the manager disconnected.
            PlayFabStandIn.ServiceUnavailable = true;
            App.PlayerData.crewIdsCD.AddListEntry("c2");
            Host.RunFrames(2);

            Assert.True(App.PlayerData.FailedSave);
            Assert.Equal(BaseDataModel.SaveResult.FailedError, App.PlayerData.LastSaveResult);
            Assert.Equal(ConnectionState.DISCONNECTED, BasePlayfabServerManager.I.connectionState);
        }

        [Fact]
        public void ServerManager_SetsHasErrorOrFailedSaveOnAnErrorOrANullAnswer()
        {
            CreateAccount("ada");
            NewCrew();
            var crew = App.CrewData;

            // After two frames, a modified-check on a logged-in crew ends with HasError set and
            // WaitingOnAsync cleared.
            crew.CheckIfModified();
            Host.RunFrames(2);
            Assert.True(crew.HasError);
            Assert.False(crew.WaitingOnAsync);

            // A direct save of the same crew ends as FailedError with IsAsyncSaving cleared, so no
            // save stays pending.
            BasePlayfabServerManager.I.SaveData(crew);
            Host.RunFrames(2);
            Assert.True(crew.FailedSave);
            Assert.Equal(BaseDataModel.SaveResult.FailedError, crew.LastSaveResult);
            Assert.False(crew.IsAsyncSaving);
        }
    }
}
