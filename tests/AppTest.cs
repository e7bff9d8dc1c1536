/*
 * Base class for the end-to-end tests. Each instance gets its own folder under the temp path,
 * which is loaded at construction and deleted on dispose. The helpers send console commands with
 * paths rooted at Main Canvas, assert that no error comes back, then run frames. Those frames let
 * what the command started finish before the next step or check.
 */
using System;
using System.IO;
using System.Linq;
using DuskCityCompanion.Example;
using PlayFab;
using TMPro;
using UnityEngine;
using Xunit;
using ZALDELIA.DuskCityCompanion;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DuskCityCompanion.Tests
{
    // Each test starts the app as the example does, on a fresh data folder and fresh stand-in state,
    // and works it through the example's console commands.
    public abstract class AppTest : IDisposable
    {
        protected const string Crews = "Crew List View/Frame Image/Scroll Rect/Crews Null";
        protected const string Characters = "Crew View/Frame Image/Scroll Rect/Characters Null";
        protected const string Npcs = "Judge View/NPCs Frame Image/Scroll Rect/NPCs Null";
        /// <summary>
        /// No and Ok name the same First Button: the confirm view's first button answers No to a
        /// question and dismisses a notice, while Yes is the second.
        /// </summary>
        protected const string Yes = "Confirm View/Frame Image/Buttons Null/Second Button";
        protected const string No = "Confirm View/Frame Image/Buttons Null/First Button";
        protected const string Ok = "Confirm View/Frame Image/Buttons Null/First Button";
        protected const string ConfirmTitle = "Confirm View/Frame Image/Title Text";
        protected const string Back = "Foreground View/Back Button";

        /// <summary>
        /// A new Guid per test instance, written as 32 hex digits, so no test reads another's saved
        /// files.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "dcc-tests", Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            // The reset comes before Load so the app starts against PlayFabStandIn as reset, not
            // as the last test left it.
            PlayFabStandIn.Reset();
            Scene.Load(DataPath);
        }

        /// <summary>
        /// xUnit calls Dispose after each test, and the recursive delete removes everything the app
        /// wrote there.
        /// </summary>
        public void Dispose() => Directory.Delete(DataPath, true);

        protected static AppManager App => AppManager.I;

        /// <summary>
        /// Loading the same folder again plays out a new launch that must read back what the
        /// previous one saved.
        /// </summary>
        protected void Restart() => Scene.Load(DataPath);

        /// <summary>
        /// Model files sit under data and are named by id; the tests read the player's file as
        /// 'pd'.
        /// </summary>
        protected string DataFile(string id) => Path.Combine(DataPath, "data", id);

        protected static void Click(string path)
        {
            Assert.Null(Program.Execute("click Main Canvas/" + path));
            // Execute must answer null, so a missing or inactive button fails the test here. The
            // 0.6 seconds of frames let what the click started run before the next step.
            Host.RunSeconds(0.6f);
        }

        protected static void Type(string path, string text)
        {
            Assert.Null(Program.Execute($"type Main Canvas/{path} {text}"));
            // A typed value is followed by 0.1 seconds of frames.
            Host.RunSeconds(0.1f);
        }

        protected static string Text(string path) => Program.Find<TextMeshProUGUI>("Main Canvas/" + path)?.text;

        protected static string Field(string path) => Program.Find<TMP_InputField>("Main Canvas/" + path)?.text;

        /// <summary>
        /// True when GameObject.Find resolves the path from the root.
        /// </summary>
        protected static bool Shown(string path) => GameObject.Find("/Main Canvas/" + path) != null;

        // The path of the shown list entry whose text at textPath reads text, or null.
        protected static string Entry(string list, string textPath, string text)
        {
            // The list object's direct children are its entries, and a missing list gives no
            // names, so the result is null. Example: Entry(Crews, "Select Button/Name Text", "New
            // Crew") reads Crews + "/<child>/Select Button/Name Text" for each child and returns
            // the first that matches.
            var names = GameObject.Find("/Main Canvas/" + list)?.transform.Cast<Transform>().Select(t => t.name) ?? Enumerable.Empty<string>();
            return names.Select(name => list + "/" + name).FirstOrDefault(entry => Text(entry + "/" + textPath) == text);
        }

        protected static void Menu(string item)
        {
            // The menu is opened first, and its item is found by its Text label, not by position.
            // An unknown label makes Entry null and the path '/Button', which Click rejects.
            Click("Menu View/Menu Null/Menu Open Button");
            Click(Entry("Menu View/Menu Null/Frame Image/Menu Items Null", "Text", item) + "/Button");
        }

        protected static void NewCrew(string gameType = "Player")
        {
            // gameType is the first word of the choice button's name, Player or Judge.
            Click($"Game Type Choice View/{gameType} Button");
            Click("Crew List View/Frame Image/Create Crew Button");
        }

        protected static void NewCharacter()
        {
            NewCrew();
            Click("Crew View/Frame Image/Create New Character Button");
        }

        protected static void JudgeView()
        {
            NewCrew("Judge");
            // In a Judge crew the Crew View lists 'Judge List 1', whose Select Button opens the
            // Judge View.
            Click(Characters + "/Judge List 1/Select Button");
        }

        protected static void AddNpc()
        {
            JudgeView();
            Click("Judge View/NPCs Frame Image/Create New NPC Button");
            // Adds the first NPC the list offers.
            Click("NPC List View/Frame Image/Scroll Rect/NPCs Null/NPC List 1/Background Image");
        }

        protected static void Account(string menuItem, string view, string username, string password, string email = null)
        {
            Menu(menuItem);
            // Only account creation asks for an email.
            if (email != null) Type(view + "/Frame Image/Email InputField", email);
            Type(view + "/Frame Image/Username InputField", username);
            Type(view + "/Frame Image/Password InputField", password);
            Click(view + "/Frame Image/Ok Button");
            // One more second on top of each Click's wait, for the account request to come back.
            Host.RunSeconds(1f);
        }

        protected static void CreateAccount(string username, string password = "secret1") =>
            Account("Create Account", "Create Account View", username, password, username + "@example.test");

        protected static void LogIn(string username, string password) => Account("Log In", "Login View", username, password);
    }
}
