// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            var t = rect ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            PlayerLoop.gameObjects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is taken as a tag here and CompareTag is plain string equality, whereas Unity
        /// throws when a tag is set that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (!was && activeInHierarchy) Activate(this);
            else if (was && !activeInHierarchy) Deactivate(this);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeSelfValue || !go.IsAlive) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.IsAlive && go.activeInHierarchy) b.Activated();
            foreach (Transform child in go.transform.children.ToArray())
                if (go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go, bool root = true)
        {
            if (!root && !go.activeSelfValue) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.IsAlive) b.Deactivated();
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject, false);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                if (transform is RectTransform r) return r;
                var rt = new RectTransform();
                rt.gameObject = this;
                rt.ReplaceTransform(transform);
                components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            // As Unity's serializer does, a serialized UnityEvent field is never null.
            foreach (FieldInfo f in componentType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            PlayerLoop.Created(c);
            if (c is Behaviour b && activeInHierarchy) b.Activated();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => c.IsAlive && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => c.IsAlive && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(GetComponents(type)); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive) => Collect(type, includeInactive, true).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), includeInactive, false).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        List<Component> Collect(Type type, bool includeInactive, bool firstOnly)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, firstOnly, list);
            return list;
        }

        void Collect(Type type, bool includeInactive, bool firstOnly, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
            {
                if (c.IsAlive && type.IsInstanceOfType(c)) { list.Add(c); if (firstOnly) return; }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(type, includeInactive, firstOnly, list);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in PlayerLoop.gameObjects)
            {
                if (!go.IsAlive || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.IsAlive) received |= mb.CallMessage(methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Deactivate(this);
            DestroyTree();
            transform.Detach();
        }

        void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToArray()) c.DestroyedWithObject();
            destroyed = true;
            PlayerLoop.gameObjects.Remove(this);
        }
    }
}
