// Stand-in for Unity (UnityEngine): Object, GameObject, Component and Behaviour - the object tree with
// its components, activation, Find, Instantiate and Destroy (a destroyed object equals null); see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other == null ? IsNull(this) : ReferenceEquals(this, other) && !destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object at the end of the frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                UnityHost.QueueDestroy(obj, t);
            }
        }

        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored here, so an asset is destroyed like any object;
            // Unity refuses to destroy an asset unless that flag is true.
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        /// <summary>A root object so marked survives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The flag is set on any GameObject, root or child; Unity only honours
            // DontDestroyOnLoad on root objects and logs a warning for others.
            if (go != null)
            {
                go.keepOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, position, rotation);
        }

        /// <summary>A GameObject (or a component's GameObject) is copied with its tree into the scene, at
        /// position if given, then woken; any other object is copied field by field.</summary>
        static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            // A null original falls through to MemberwiseClone and throws a NullReferenceException
            // here; Unity throws an ArgumentException saying the object to instantiate is null.
            if (go == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = go.CloneTree(map);
            clone.name = go.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.localPosition = position.Value;
                clone.transform.localRotation = rotation;
            }
            clone.Place();
            return map[original];
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        // An asset (prefab, placeholder, clone under construction) is outside every scene: never active.
        internal bool isAsset;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>A new root object of the active scene; typeof(RectTransform) among the components
        /// gives it a RectTransform instead of a Transform.</summary>
        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            Place();
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            isAsset = asset;
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy)
            {
                Activated(!was);
            }
        }

        /// <summary>Runs Awake/OnEnable (or OnDisable) down the part of the tree whose activity changed.</summary>
        internal void Activated(bool active)
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.destroyed)
                {
                    c.Activated(active);
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue)
                {
                    child.gameObject.Activated(active);
                }
            }
        }

        /// <summary>Makes this unattached object a scene root and wakes it if it is active.</summary>
        internal void Place()
        {
            isAsset = false;
            transform.Attach(null, -1);
            if (activeInHierarchy)
            {
                Activated(true);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            UnityHost.Added(c);
            if (activeInHierarchy)
            {
                c.Activated(true);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>The components of this object and its descendants, depth first; objects that are not
        /// active in the hierarchy are skipped unless includeInactive.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent<T>() : default(T);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>The first active object of that name, or with a path "a/b/c", the first active object
        /// named c under b under an object named a ("/a/b/c": a is a root).</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (Transform root in UnityHost.rootTransforms.ToArray())
            {
                GameObject found = root.gameObject.FindBelow(parts[0], parts.Length > 1 ? parts[1] : null, rooted);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        GameObject FindBelow(string first, string rest, bool rooted)
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            if (name == first)
            {
                Transform t = rest == null ? transform : transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            if (!rooted)
            {
                foreach (Transform child in transform.children.ToArray())
                {
                    GameObject found = child.gameObject.FindBelow(first, rest, false);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Activated(false);
            }
            List<GameObject> tree = new List<GameObject>();
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
            {
                tree.Add(t.gameObject);
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    c.Destroyed();
                }
            }
            transform.Detach();
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
        }

        /// <summary>An unattached copy of this tree: names, layers, activity, transforms and the
        /// serialized fields of components (references inside the tree point into the copy).</summary>
        internal GameObject CloneTree(Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObjects(null, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                pair.Key.CopyTo(pair.Value, map);
            }
            return clone;
        }

        GameObject CloneObjects(Transform cloneParent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(name, cloneParent == null, transform is RectTransform);
            if (cloneParent != null)
            {
                clone.transform.Attach(cloneParent, -1);
            }
            clone.layer = layer;
            clone.tag = tag;
            clone.activeSelfValue = activeSelfValue;
            map[this] = clone;
            foreach (Component c in components)
            {
                Component copy = c is Transform ? clone.transform : clone.AddComponent(c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneObjects(clone.transform, map, pairs);
            }
            return clone;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
            internal set { gameObjectValue = value; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public override string name
        {
            get { return gameObjectValue?.name; }
            set { gameObjectValue.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>Called when the object's activity in the hierarchy changes (MonoBehaviour runs its life cycle).</summary>
        internal virtual void Activated(bool active)
        {
        }

        /// <summary>Called once when the component (or its object) is destroyed, before it equals null.</summary>
        internal virtual void Destroyed()
        {
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform silently does nothing here; Unity also leaves it in place but
            // logs an error telling the caller to destroy the GameObject instead.
            if (destroyed || this is Transform)
            {
                return;
            }
            if (gameObjectValue.activeInHierarchy)
            {
                Activated(false);
            }
            Destroyed();
            gameObjectValue.components.Remove(this);
            destroyed = true;
        }

        /// <summary>Copies what Unity serializes: public fields (not readonly, not delegates) of
        /// plain values, Objects and arrays or lists of them, with references remapped into the copy.</summary>
        internal virtual void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                // Only public fields are copied; Unity also serializes non-public fields marked
                // [SerializeField] and skips public fields marked [NonSerialized], and this stub
                // checks neither attribute.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && Serialized(f.FieldType))
                    {
                        f.SetValue(copy, Remap(f.GetValue(this), map));
                    }
                }
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                return Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialized(t.GetGenericArguments()[0]);
            }
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // A [Serializable] class instance is returned as it is, so the clone and the original
            // share one object; Unity gives the clone its own deep copy of such fields.
            return value;
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue != value)
                {
                    enabledValue = value;
                    EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; }
        }

        internal virtual void EnabledChanged()
        {
        }

        internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            base.CopyTo(copy, map);
            ((Behaviour)copy).enabledValue = enabledValue;
        }
    }
}
