// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        /// <summary>
        /// Once this component is destroyed, gameObject, transform and name here still reach the
        /// owner, while Unity throws MissingReferenceException for a destroyed component.
        /// </summary>
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner?.transform;
        public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }

        internal override bool IsAlive => !destroyed && !ReferenceEquals(owner, null) && !owner.destroyed;

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public void GetComponents(Type type, List<Component> results) => owner.GetComponents(type, results);
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();

        internal override void DestroyNow()
        {
            if (!IsAlive) return;
            if (this is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (this is Behaviour b && owner.activeInHierarchy) b.Deactivated();
            DestroyedWithObject();
            owner.components.Remove(this);
        }

        internal virtual void DestroyedWithObject() => destroyed = true;
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!IsAlive || !gameObject.activeInHierarchy) return;
                EnabledChanged(value);
            }
        }

        public bool isActiveAndEnabled => enabledValue && IsAlive && gameObject.activeInHierarchy;

        internal virtual void Activated() { }
        internal virtual void Deactivated() { }
        internal virtual void EnabledChanged(bool on) { }
    }
}
