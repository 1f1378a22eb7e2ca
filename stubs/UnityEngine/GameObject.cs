// Stand-in for the Unity engine API (UnityEngine): GameObject with components, activation and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal bool dying;
        readonly Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.go = this;
            components.Add(transformValue);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is kept as the tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public bool activeSelf { get { return activeSelfValue; } }

        // Active along the parent chain, ignoring whether the object is a registered asset.
        internal bool ActiveChain
        {
            get { return activeSelfValue && (transformValue.parentT == null || transformValue.parentT.gameObject.ActiveChain); }
        }

        public bool activeInHierarchy { get { return !destroyed && !dying && !transformValue.Root.gameObject.isAsset && ActiveChain; } }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
                return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            ActiveChanged(was);
        }

        internal void ActiveChanged(bool wasActive)
        {
            bool now = activeInHierarchy;
            if (now != wasActive)
                Propagate(this, now);
        }

        // Awake/OnEnable or OnDisable down the subtree, stopping if a callback flips the state back.
        internal static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active)
                    return;
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (active)
                        mb.Activate();
                    else
                        mb.Deactivate();
                }
            }
            foreach (Transform child in go.transformValue.children.ToArray())
                if (child.gameObject.activeSelfValue)
                    Propagate(child.gameObject, active);
        }

        /// <summary>
        /// Only the object's own name is compared in this stub, so a name containing '/' matches
        /// only an object with exactly that name, unlike Unity, which treats it as a path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        internal Component AddSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                EngineHost.behaviours.Add(mb);
            return c;
        }

        public Component AddComponent(Type type)
        {
            Component c = AddSilently(type);
            if (c is MonoBehaviour mb && activeInHierarchy)
                mb.Activate();
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className);
                if (type != null && typeof(Component).IsAssignableFrom(type))
                    return AddComponent(type);
            }
            Debug.LogError("AddComponent: no type named " + className);
            return null;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (activeInHierarchy)
                    mb.Deactivate();
                if (mb.awoken)
                    Messages.Call(mb, "OnDestroy");
                EngineHost.behaviours.Remove(mb);
                Coroutines.StopAll(mb);
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyTree()
        {
            if (destroyed)
                return;
            var tree = new List<GameObject>();
            Collect(this, tree);
            bool wasActive = activeInHierarchy;
            foreach (GameObject g in tree)
                g.dying = true;
            if (wasActive)
                Propagate(this, false);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                        Messages.Call(mb, "OnDestroy");
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        EngineHost.behaviours.Remove(mb);
                        Coroutines.StopAll(mb);
                    }
                }
                g.destroyed = true;
                EngineHost.objects.Remove(g);
            }
            transformValue.parentT?.children.Remove(transformValue);
            transformValue.parentT = null;
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transformValue.children)
                Collect(child.gameObject, list);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed)
                    return found;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if ((c.GetType().Name == type || c.GetType().FullName == type) && !c.destroyed)
                    return c;
            return null;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectComponents(this, type, includeInactive, list);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        static void CollectComponents(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.ActiveChain)
                return;
            foreach (Component c in go.components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    list.Add(c);
            foreach (Transform child in go.transformValue.children)
                CollectComponents(child.gameObject, type, includeInactive, list);
        }
    }
}
