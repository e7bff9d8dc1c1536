// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components, transforms and
// the messages Unity sends them. Not Unity: no rendering, layout or physics; Host (Host.cs) plays the player's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;

        // A component's name is its game object's, as in Unity.
        public string name
        {
            get => this is Component c ? c.gameObject.name : _name;
            set
            {
                if (this is Component c) c.gameObject.name = value;
                else _name = value;
            }
        }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            return !Alive(a) && !Alive(b) && (ReferenceEquals(a, null) || ReferenceEquals(b, null));
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction takes effect at once here, whereas Unity destroys at the end of the current
        /// frame. Any Object that is neither a game object nor a component is left as it was.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.SetActive(false);
                go.MarkDestroyed();
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        // Clones the hierarchy and its component types, then wakes the clone under its new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only a game object can be cloned here. Each component is made new from its type, so
            // its field values are not copied as Unity copies them.
            var source = original as GameObject;
            GameObject clone = Clone(source, source.name + "(Clone)", false);
            clone.transform.SetParent(parent, false);
            clone.SetActive(source.activeSelf);
            return clone as T;
        }

        static GameObject Clone(GameObject source, string name, bool active)
        {
            var clone = new GameObject(name, active, source.sceneMade);
            foreach (var c in source.components.Skip(1)) clone.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform)
                Clone(child.gameObject, child.gameObject.name, child.gameObject.activeSelf).transform.SetParent(clone.transform, false);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool sceneMade;
        bool _activeSelf;

        public GameObject(string name) : this(name, true, false) { }

        internal GameObject(string name, bool active, bool sceneMade)
        {
            this.name = name;
            _activeSelf = active;
            this.sceneMade = sceneMade;
            components.Add(new RectTransform { gameObject = this });
            Host.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy) Host.Wake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        // As the scene would hold it: an object the stand-in made for the scene gets the component it is asked for.
        public T GetComponent<T>()
        {
            var found = components.OfType<T>().FirstOrDefault();
            if (found == null && sceneMade && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                found = (T)(object)AddComponent(typeof(T));
            return found;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (found != null && t.gameObject.activeInHierarchy) return found;
            }
            return GetComponent<T>();
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            if (activeInHierarchy) Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            list.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Collect(child.gameObject, list);
        }

        // An active object on the path, such as "/Main Canvas/Crew View".
        public static GameObject Find(string path) => Find(Host.roots, path.TrimStart('/').Split('/'), 0);

        static GameObject Find(IEnumerable<GameObject> candidates, string[] names, int index)
        {
            foreach (var go in candidates.Where(g => g.name == names[index] && g.activeSelf))
            {
                var found = index == names.Length - 1 ? go : Find(go.transform.children.Select(t => t.gameObject), names, index + 1);
                if (found != null) return found;
            }
            return null;
        }

        public void SendMessageUpwards(string methodName)
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components.ToArray())
                    Host.Send(c, methodName);
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            foreach (Transform child in transform) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledSent, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        /// <summary>
        /// Kept apart from localPosition here: setting one leaves the other as it was, while Unity
        /// derives each from the other through the parents.
        /// </summary>
        public Vector3 position { get; set; }

        public int childCount => children.Count;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored here, whereas Unity changes the local position to keep the
        /// world position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            if (parent != null) parent.children.Remove(this);
            else Host.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!gameObject.destroyed) Host.roots.Add(gameObject);
            Host.ActiveChanged(gameObject, was);
        }

        public void SetAsFirstSibling() => MoveTo(0);

        public void SetAsLastSibling() => MoveTo(-1);

        void MoveTo(int index)
        {
            // A root object is not reordered here, unlike Unity, which orders it among the scene's
            // roots.
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(index < 0 ? parent.children.Count : index, this);
        }

        // A path such as "a/b/c". While an Awake runs, a missing object on the path is made, since the scene would hold it.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (next == null)
                {
                    if (Host.awakeDepth == 0) return null;
                    next = new GameObject(part, true, true).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class TextAsset : Object { }

    public class Camera : Behaviour { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, whereas Unity adds the required component when this class is
        /// added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    // The messages Unity sends, found by name on the class or its bases whatever their visibility; the most derived wins.
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[(type, name)] = found;
        }
    }
}
