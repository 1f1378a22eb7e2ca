// Stand-in for the Unity engine API (UnityEngine): Object with Unity-style null, Destroy, DontDestroyOnLoad and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
    // Marks a non-public field that Instantiate copies, as in Unity.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        static int lastId;
        [NonSerialized] int id = ++lastId;
        [NonSerialized] string objectName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public override string ToString()
        {
            // The type name here has no namespace, unlike Unity, whose text for an object includes
            // the type's full name with its namespace.
            return name + " (" + GetType().Name + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Destroyed at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if (obj)
                EngineHost.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored, so assets are destroyed too, unlike Unity, which
            // refuses to destroy an asset unless this is true.
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            // Destroying a Transform destroys its whole object tree here, unlike Unity, which does
            // not allow a Transform to be destroyed and logs an error instead.
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Transform t)
                t.gameObject.DestroyTree();
            else if (obj is Component c)
                c.gameObject.RemoveComponent(c);
            else
                obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go == null && obj is Component c)
                go = c.gameObject;
            if (go != null)
                go.keepOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, t => { t.position = position; t.rotation = rotation; });
        }

        internal static Object CloneAsset(Object original)
        {
            return Clone(original, null, true);
        }

        // Deep copy of the object tree; references inside the tree point at the copies.
        static Object Clone(Object original, Action<Transform> place, bool asset = false)
        {
            GameObject source = original as GameObject;
            if (source == null && original is Component comp)
                source = comp.gameObject;
            if (source == null)
            {
                // An object outside the scene tree is copied shallowly and keeps its name, unlike
                // Unity, which copies its serialized data and adds "(Clone)" to the name.
                Object copy = (Object)original.MemberwiseClone();
                copy.id = ++lastId;
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CopyTree(source, null, map);
            clone.name = source.name + "(Clone)";
            clone.isAsset = asset;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            place?.Invoke(clone.transform);
            if (clone.activeInHierarchy)
                GameObject.Propagate(clone, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform, to = go.transform;
            to.localPos = from.localPos;
            to.localRot = from.localRot;
            to.localScl = from.localScl;
            if (parent != null)
            {
                to.parentT = parent;
                parent.children.Add(to);
            }
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = go.AddSilently(c.GetType());
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, to, map);
            return go;
        }

        // Engine types copy all their state. Other types copy what Unity serializes: public or [SerializeField]
        // fields of serializable types, not [NonSerialized] or readonly; the rest start as a new component's do.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!engine && (!shown || f.IsInitOnly || !Serializable(f.FieldType)))
                        continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b)
                ((Behaviour)to).enabledValue = b.enabledValue;
        }

        // Unity's serializable field types: primitives, enums, strings, engine objects and structs, [Serializable]
        // types of the game's own, and one-dimensional arrays and Lists of these.
        static bool Serializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Assembly == typeof(Object).Assembly)
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
