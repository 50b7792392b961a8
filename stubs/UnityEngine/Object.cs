// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId = ++nextId;
        string objectName;
        internal bool destroyed;
        internal bool dontDestroyOnLoad;

        public virtual string name { get => objectName; set => objectName = value; }

        internal virtual bool IsAlive => !destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.IsAlive;

        // Instantiate

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

        internal virtual Object CloneAsset() => (Object)MemberwiseClone();

        static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = original.CloneAsset();
                copy.instanceId = ++nextId;
                copy.destroyed = false;
                copy.dontDestroyOnLoad = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CloneTree(sourceObject.transform, map, pairs);
            foreach (var (from, to) in pairs)
            {
                if (from is Transform) continue;
                CopyFields(from, to, map, from.GetType(), 0);
            }
            root.name = sourceObject.name + "(Clone)";
            Transform rt = root.transform, st = sourceObject.transform;
            Vector3 worldPos = st.position;
            Quaternion worldRot = st.rotation;
            if (parent != null)
            {
                rt.AttachTo(parent, -1);
                if (worldSpace)
                {
                    rt.position = worldPos;
                    rt.rotation = worldRot;
                }
            }
            else
            {
                rt.localPosition = worldPos;
                rt.localRotation = worldRot;
            }
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;
            if (root.activeInHierarchy) GameObject.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject from = source.gameObject;
            var to = new GameObject(from.name, source is RectTransform);
            to.activeSelfValue = from.activeSelf;
            to.layer = from.layer;
            to.tag = from.tag;
            map[from] = to;
            Transform t = to.transform;
            t.CopyLocal(source);
            foreach (Component c in from.components)
            {
                if (c is Transform) { map[c] = t; pairs.Add((c, t)); continue; }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.name = to.name;
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                copy.gameObject = to;
                to.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                PlayerLoop.Created(copy);
            }
            foreach (Transform child in source.children)
            {
                GameObject childCopy = CloneTree(child, map, pairs);
                childCopy.transform.AttachTo(t, -1);
            }
            return to;
        }

        // Copies what Unity would serialize: public and [SerializeField] fields (every field of the engine's
        // own components), lists, arrays and [Serializable] classes deep; references to objects inside the
        // cloned tree point at the clones.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type, int depth)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(engine || IsSerialized(f))) continue;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object value)) f.SetValue(to, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // A null list, array or [Serializable] class field stays null, and a delegate is
            // copied as the same reference, still bound to the original's targets. Unity gives
            // such fields an empty list, an empty array or a new instance instead of null. It
            // copies no delegate fields, so a clone there keeps only what its own initializers
            // set.
            if (value == null || value is string || type.IsPrimitive || type.IsEnum || value is Delegate) return true;
            if (value is Object o) { if (map.TryGetValue(o, out Object c)) result = c; return true; }
            if (depth > 10) return false;
            // The copy follows the value's runtime type, so a derived instance in a base-typed
            // field keeps its derived type. Unity, without [SerializeReference], serializes by the
            // declared field type and would give the clone a base-type instance.
            Type vt = value.GetType();
            if (vt.IsArray)
            {
                var src = (Array)value;
                var arr = Array.CreateInstance(vt.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    if (CopyValue(src.GetValue(i), vt.GetElementType(), map, depth + 1, out object e)) arr.SetValue(e, i);
                result = arr;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                Type et = vt.GetGenericArguments()[0];
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, et, map, depth + 1, out object e) ? e : null);
                result = list;
                return true;
            }
            // Every custom struct is copied with all its fields, private ones included, whether or
            // not it is [Serializable]. Unity copies only [Serializable] structs and only their
            // serialized fields, so anything else is left at its default in the clone.
            if (vt.IsValueType)
            {
                if (!HasReferences(vt)) return true;
                object copy = Activator.CreateInstance(vt);
                CopyAll(value, copy, vt, map, depth + 1);
                result = copy;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(value, copy, map, vt, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        static void CopyAll(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object v)) f.SetValue(to, v);
        }

        static readonly Dictionary<Type, bool> referenceStructs = new Dictionary<Type, bool>();

        static bool HasReferences(Type t)
        {
            if (referenceStructs.TryGetValue(t, out bool has)) return has;
            referenceStructs[t] = false;
            has = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasReferences(f.FieldType)));
            return referenceStructs[t] = has;
        }

        // Destroy

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored and any object is destroyed at once. Unity refuses to
        /// destroy an asset unless this is true and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        // Find

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in PlayerLoop.gameObjects.ToArray())
            {
                if (!go.IsAlive || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
