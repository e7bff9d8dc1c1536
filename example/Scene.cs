/*
 * Builds the app's scene in code on the Host and runs it until the first screen is up. Host.Reset
 * first drops any earlier scene. The App Manager is then made inactive, so its database,
 * background and canvas fields are set before its Awake runs. The other managers, help views, crew
 * view, one selection instance per cartel and specialty id, the cartel page templates and the
 * General Presenter follow in that order. Load then steps one frame at a time until the view stack
 * holds an entry, for at most 600 frames (10 s on the host's 1/60 s clock). If nothing is pushed
 * in that time, Load returns anyway with an empty stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using ZALDELIA;
using ZALDELIA.DuskCityCompanion;

namespace DuskCityCompanion.Example
{
    // What the Unity player and the scene file did: the root objects, what the scene's inspector set, the first frames.
    public static class Scene
    {
        public static void Load(string dataPath)
        {
            // Resources are read from a Resources folder beside the running program, not from the
            // data folder.
            Host.Reset(dataPath, Path.Combine(AppContext.BaseDirectory, "Resources"));

            // AppManager wakes first: the views' Awake read AppManager.I.
            var appGO = new GameObject("App Manager");
            // AddComponent on an inactive object defers Awake, so the four fields below are in
            // place when SetActive(true) wakes the manager.
            appGO.SetActive(false);
            var app = appGO.AddComponent<AppManager>();
            app.quirkDatabase = Resources.Load<QuirkDatabase>("Databases/Quirk Database");
            app.npcDatabase = Resources.Load<NPCDatabase>("Databases/NPC Database");
            app.backgroundSprites = new List<Sprite> { Resources.Load<Sprite>("Backgrounds/Background") };
            app.canvasRootPath = "/Main Canvas";
            appGO.SetActive(true);

            new GameObject("PlayFab Server Manager").AddComponent<BasePlayfabServerManager>();
            new GameObject("View Stack Manager").AddComponent<ViewStackManager>();
            new GameObject("Pool Manager").AddComponent<PoolManager>();

            Help("Game Type Choice View/Help View", "HELP_GAME_TYPE_CHOICE");
            Help("Crew List View/Help View", "HELP_CREW_LIST");
            Help("Judge View/Help View", "HELP_JUDGE");
            Help("Character View/Help View", "HELP_CHARACTER");
            // Only the crew view keeps references to its help views; the four help views above are
            // made and left to find their own way.
            var crewView = Host.Scene("Main Canvas/Crew View").AddComponent<CrewView>();
            crewView.playerHelpView = Help("Crew View/Player Help View", "HELP_CREW_PLAYER");
            crewView.judgeHelpView = Help("Crew View/Judge Help View", "HELP_CREW_JUDGE");

            // One scene object per cartel id, named by the id's value; the private _cartelId is
            // written through JsonUtility the way a serialized scene value would be.
            foreach (string cartelId in Ids("crt_"))
                Serialized(Host.Scene("Main Canvas/Cartel List View/Frame Image/Scroll Rect/Cartels Null/" + cartelId).AddComponent<CartelSelectionInstance>(), "_cartelId", cartelId);
            foreach (string specialtyId in Ids("spc_"))
                Serialized(Host.Scene("Main Canvas/Specialty List View/Frame Image/Scroll Rect/Specialties Null/" + specialtyId).AddComponent<SpecialtySelectionInstance>(), "_specialtyId", specialtyId);

            // Blank placeholder prefabs for the cartel pages; their art is scene content.
            var cartelView = Host.Scene("Main Canvas/Cartel View").AddComponent<CartelView>();
            // The Prefabs root is deactivated before its children are made, so the templates stay
            // inactive and the CartelPageInstance added to each does not wake.
            Host.Scene("Prefabs").SetActive(false);
            // Each private instance field of CartelView whose name ends in Prefab gets its own
            // template, Prefabs/<field name>, with Page 1 Null and Page 2 Null children, and the
            // field is set to that template by reflection.
            foreach (var field in typeof(CartelView).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.EndsWith("Prefab")))
            {
                Host.Scene("Prefabs/" + field.Name + "/Page 1 Null");
                Host.Scene("Prefabs/" + field.Name + "/Page 2 Null");
                var prefab = Host.Scene("Prefabs/" + field.Name);
                prefab.AddComponent<CartelPageInstance>();
                field.SetValue(cartelView, prefab);
            }

            new GameObject("General Presenter").AddComponent<GeneralPresenter>();

            // The first screen is up once it stands on the view stack.
            for (int i = 0; i < 600 && ViewStackManager.I.ViewStack.Count == 0; i++)
                Host.RunFrames(1);
        }

        /// <summary>
        /// Makes the help view at Main Canvas/&lt;path&gt; with a CanvasGroup on its Frame 0 child,
        /// sets its help text key and returns the view.
        /// </summary>
        static HelpView Help(string path, string helpKey)
        {
            Host.Scene("Main Canvas/" + path + "/Frame 0").AddComponent<CanvasGroup>();
            var help = Host.Scene("Main Canvas/" + path).AddComponent<HelpView>();
            help.helpKey = helpKey;
            return help;
        }

        /// <summary>
        /// IsLiteral keeps only const fields, so static readonly strings with the same prefix are
        /// not listed; each value is read with a null target because the fields are static.
        /// </summary>
        static IEnumerable<string> Ids(string prefix) =>
            typeof(CharacterDataModel).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral && f.Name.StartsWith(prefix)).Select(f => (string)f.GetValue(null));

        // A serialized field set as the scene does.
        static void Serialized(Component component, string field, string value) =>
            JsonUtility.FromJsonOverwrite($"{{\"{field}\":\"{value}\"}}", component);
    }
}
