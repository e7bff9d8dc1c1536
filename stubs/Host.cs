// Stand-in for the Unity player: the loop that runs frames (messages, coroutines, tweens) on a fixed 1/60 s clock,
// the data and Resources folders, input, and a fresh start. The host (example/, tests/) drives it; the app never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int awakeDepth;
        internal static int frame;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<Action> later = new List<Action>();

        public static string DataPath { get; private set; }

        public static string ResourcesPath { get; private set; }

        public static readonly List<string> Logs = new List<string>();

        // A new start: the last scene is unloaded (its objects destroyed) and the stand-in's state is dropped.
        public static void Reset(string dataPath, string resourcesPath)
        {
            foreach (var root in roots.ToArray()) Object.Destroy(root);
            roots.Clear();
            coroutines.Clear();
            later.Clear();
            Logs.Clear();
            DG.Tweening.DOTween.Clear();
            frame = 0;
            DataPath = dataPath;
            ResourcesPath = resourcesPath;
            Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
            Input.Clear();
            Screen.SetResolution(1080, 1920, true);
            EventSystems.EventSystem.current = new EventSystems.EventSystem();
        }

        // Makes the objects on a path for the scene, as a scene file would hold them.
        public static GameObject Scene(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            var root = roots.FirstOrDefault(r => r.name == parts[0]) ?? new GameObject(parts[0], true, true);
            if (parts.Length == 1) return root;
            awakeDepth++;
            try { return root.transform.Find(parts[1]).gameObject; }
            finally { awakeDepth--; }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Step();
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Round(seconds * 60));

        // Keys and touches take effect on the next frame.
        public static void KeyDown(KeyCode key) => Input.pendingDown.Add(key);

        public static void KeyUp(KeyCode key) => Input.pendingUp.Add(key);

        public static Vector2? Touch { get => Input.touch; set => Input.touch = value; }

        internal static void Later(Action action) => later.Add(action);

        static void Step()
        {
            frame++;
            Input.NextFrame();
            var due = later;
            later = new List<Action>();
            foreach (var action in due) Guard(action);

            var live = new List<Component>();
            foreach (var root in roots.ToArray()) Collect(root, live);
            foreach (var c in live.Where(c => !c.started && Running(c)))
            {
                c.started = true;
                if (Send(c, "Start") is IEnumerator routine) StartCoroutine(routine);
            }
            // FixedUpdate is sent once per frame here, while Unity runs it on its own fixed
            // timestep (0.02 s by default), which can be zero or several times in one frame.
            foreach (var c in live.Where(Running)) Send(c, "FixedUpdate");
            // LateUpdate is never sent here, while Unity sends it to every running behaviour after
            // all Update calls in a frame.
            foreach (var c in live.Where(Running)) Send(c, "Update");

            foreach (var co in coroutines.ToArray())
                if (!co.done && co.frame < frame && co.Ready()) Advance(co);
            coroutines.RemoveAll(co => co.done);

            DG.Tweening.DOTween.Update();
        }

        static void Collect(GameObject go, List<Component> live)
        {
            if (!go.activeSelf) return;
            live.AddRange(go.components.Where(c => c is MonoBehaviour && (Messages.Find(c.GetType(), "Update") != null || Messages.Find(c.GetType(), "Start") != null || Messages.Find(c.GetType(), "FixedUpdate") != null)));
            foreach (Transform child in go.transform) Collect(child.gameObject, live);
        }

        static bool Running(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.frame = frame;
            try
            {
                if (co.routine.MoveNext()) co.Wait(co.routine.Current);
                else co.done = true;
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
            }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            if (!c.awoken)
            {
                c.awoken = true;
                awakeDepth++;
                try { Send(c, "Awake"); }
                finally { awakeDepth--; }
            }
            if (!c.enabledSent && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enabledSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray().Where(c => c.enabledSent))
            {
                c.enabledSent = false;
                Send(c, "OnDisable");
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        // An exception in a message is logged and the frame goes on.
        internal static object Send(Component c, string message)
        {
            MethodInfo method = Messages.Find(c.GetType(), message);
            if (method == null) return null;
            try { return method.Invoke(c, null); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
