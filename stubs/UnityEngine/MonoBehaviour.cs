// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            var key = (type, name, maxParams);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= maxParams && !m.ContainsGenericParameters) { found = m; break; }
                }
            }
            return methods[key] = found;
        }

        internal static bool Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return false;
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    object value = arg;
                    if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible) value = Convert.ChangeType(value, pt);
                    args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal void Message(string name) => Call(this, FindMethod(GetType(), name, 0), null);

        internal bool CallMessage(string name, object value) => Call(this, FindMethod(GetType(), name, 1), value);

        internal override void Activated()
        {
            if (!awoken)
            {
                awoken = true;
                Message("Awake");
            }
            if (enabledValue && isActiveAndEnabled) Message("OnEnable");
        }

        internal override void Deactivated()
        {
            if (awoken && enabledValue) Message("OnDisable");
            StopAllCoroutines();
        }

        internal override void EnabledChanged(bool on) => Message(on ? "OnEnable" : "OnDisable");

        internal override void DestroyedWithObject()
        {
            if (awoken && !destroyed) Message("OnDestroy");
            destroyed = true;
            StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.coroutines)
                if (c.owner == this) c.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal Coroutine waitFor;
        internal float resumeTime;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool atEndOfFrame)
        {
            if (done || !owner.IsAlive || !owner.gameObject.activeInHierarchy) return false;
            if (lastFrame == Time.frameCount && !atEndOfFrame) return false;
            if (endOfFrame != atEndOfFrame) return false;
            if (waitFor != null && !waitFor.done) return false;
            return Time.time >= resumeTime;
        }

        internal void Step()
        {
            lastFrame = Time.frameCount;
            waitFor = null;
            endOfFrame = false;
            resumeTime = 0f;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case Coroutine other: waitFor = other; return;
                    case WaitForSeconds w: resumeTime = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    // Any other yielded value resumes the coroutine on the next frame in this
                    // stub, whereas Unity gives some yield instructions, such as
                    // WaitForFixedUpdate, their own timing.
                    default: return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
