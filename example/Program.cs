/*
 * Runs the app with no window as a text console. Main loads the scene from a data folder, runs two
 * seconds of frames and prints the screen. It then reads one command per line, runs it through
 * Execute, runs two more seconds and prints again. Before each command it marks PlayFabStandIn
 * offline if the file named by DCC_OFFLINE_FLAG exists. Commands reach scene objects by their path
 * from the root through Find and act on them as a player would. Error answers go to standard
 * error, and the tests call Execute, Find and Keys directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZALDELIA.DuskCityCompanion;

namespace DuskCityCompanion.Example
{
    // The console: prints the screen and takes `click PATH`, `type PATH TEXT`, `key NAME...` and `quit`.
    public static class Program
    {
        const string OfflineFlagVariable = "DCC_OFFLINE_FLAG";

        public static void Main(string[] args)
        {
            // With no argument the data folder is .dusk-city-companion in the user's home folder.
            string dataPath = args.Length > 0 ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dusk-city-companion");
            string offlineFlag = Environment.GetEnvironmentVariable(OfflineFlagVariable);
            // Offline is a function, not a value, so the flag file is checked again before every
            // command: creating or deleting it while the console runs turns the outage on or off.
            // With the variable unset the app stays online.
            bool Offline() => offlineFlag != null && File.Exists(offlineFlag);

            PlayFabStandIn.ServiceUnavailable = Offline();
            Scene.Load(dataPath);
            Host.RunSeconds(2f);
            System.Console.Write(Screen());

            string line;
            // Input stops at end of stream, where ReadLine gives null, or at a line that reads
            // quit after trimming.
            while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
            {
                PlayFabStandIn.ServiceUnavailable = Offline();
                string error = Execute(line.Trim());
                if (error != null) System.Console.Error.WriteLine(error);
                Host.RunSeconds(2f);
                System.Console.Write(Screen());
            }
        }

        // Runs one command; answers what went wrong, or null.
        public static string Execute(string line)
        {
            // Splitting into at most two parts keeps the rest of the line whole, so paths with
            // spaces survive: 'click Main Canvas/Foreground View/Back Button' gives click and
            // 'Main Canvas/Foreground View/Back Button'. With no space, ElementAtOrDefault(1) is
            // null, and Find answers null for it.
            var words = line.Split(' ', 2);
            switch (words[0])
            {
                case "click":
                    var button = Find<Button>(words.ElementAtOrDefault(1));
                    if (button == null) return "No active button at: " + words.ElementAtOrDefault(1);
                    Dispatch(button.onClick.Invoke);
                    return null;
                case "type":
                    var target = words.ElementAtOrDefault(1) ?? string.Empty;
                    // The path ends at the first ' InputField' and the rest is the text. For
                    // '.../Crew Name InputField Harbor Rats', split points just past the suffix,
                    // so the path is '.../Crew Name InputField' and the text is 'Harbor Rats'.
                    // Without the suffix, split is 0 and the path is empty.
                    int at = target.IndexOf(" InputField", StringComparison.Ordinal);
                    int split = at < 0 ? 0 : at + " InputField".Length;
                    var field = Find<TMP_InputField>(target.Substring(0, split).Trim());
                    if (field == null) return "No active input field in: " + target;
                    // Selecting the field, setting its text, firing onDeselect with that text and
                    // then clearing the selection plays out a player typing and leaving. Listeners
                    // that store the value on deselect run, and the next screen shows no [input*]
                    // mark.
                    EventSystem.current.SetSelectedGameObject(field.gameObject);
                    field.text = target.Substring(split).TrimStart();
                    Dispatch(() => field.onDeselect.Invoke(field.text));
                    EventSystem.current.SetSelectedGameObject(null);
                    return null;
                case "key":
                    var keys = (words.ElementAtOrDefault(1) ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Every name must parse, case-sensitively, as a KeyCode, or nothing is
                    // pressed. An empty list is refused here because Keys calls Last on it.
                    if (keys.Length == 0 || !keys.All(k => Enum.TryParse<KeyCode>(k, out _))) return "Keys: " + string.Join(", ", Enum.GetNames(typeof(KeyCode)));
                    Keys(keys.Select(Enum.Parse<KeyCode>).ToArray());
                    return null;
                // A blank line is no error; Main still runs its two seconds and reprints.
                case "":
                    return null;
                default:
                    return "Commands: click PATH | type PATH TEXT | key NAME... | quit";
            }
        }

        // As the player's event system does, an exception in a listener is logged and the app goes on.
        static void Dispatch(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // The keys go down together; on the next frame the last one comes up while the others are held, then they come up.
        public static void Keys(params KeyCode[] keys)
        {
            foreach (var key in keys) Host.KeyDown(key);
            // Example: Keys(LeftControl, LeftShift, Alpha2) downs all three on frame one, lifts
            // Alpha2 on frame two and lifts the modifiers on frame three. With a single key,
            // Take(0) is empty and the last frame passes with no key.
            Host.RunFrames(1);
            Host.KeyUp(keys.Last());
            Host.RunFrames(1);
            foreach (var key in keys.Take(keys.Length - 1)) Host.KeyUp(key);
            Host.RunFrames(1);
        }

        public static T Find<T>(string path) where T : Component
        {
            // The leading slash anchors the search at the scene root. Only a component on that
            // exact object counts; one on a child is skipped.
            var go = path == null ? null : GameObject.Find("/" + path);
            return go == null ? null : go.GetComponentsInChildren<T>().FirstOrDefault(c => c.gameObject == go);
        }

        // Every active button, input field and text under Main Canvas, with its path and text.
        public static string Screen()
        {
            var text = new StringBuilder("----- screen -----\n");
            var canvas = GameObject.Find("/Main Canvas");
            // With no Main Canvas the loop runs over nothing and only the header is returned.
            // Components other than buttons, input fields and TextMeshProUGUI add no line.
            foreach (var c in canvas == null ? new Component[0] : canvas.GetComponentsInChildren<Component>())
            {
                string path = c.gameObject.GetScenePath();
                if (c is Button) text.Append("[button] ").Append(path).Append('\n');
                else if (c is TMP_InputField field)
                    text.Append(EventSystem.current.currentSelectedGameObject == c.gameObject ? "[input*] " : "[input]  ")
                        .Append(path).Append(" = ").Append(OneLine(field.text)).Append('\n');
                else if (c is TextMeshProUGUI label)
                    text.Append("[text]   ").Append(path).Append(" = ").Append(OneLine(label.text)).Append('\n');
            }
            return text.ToString();
        }

        /// <summary>
        /// CRLF is replaced first, so it becomes one ' | ' rather than two.
        /// </summary>
        static string OneLine(string s) => s.Replace("\r\n", " | ").Replace("\n", " | ");
    }
}
