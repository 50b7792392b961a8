// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// A state or trigger name starts the clip the host registered under that name: its timed events are
// sent to the object and its field curves set the named fields, as the clip asset would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal readonly List<(float time, string functionName, object parameter)> events = new List<(float, string, object)>();
        internal readonly List<(string componentType, string field, AnimationCurve curve)> curves = new List<(string, string, AnimationCurve)>();

        public AnimationClip() { name = ""; }

        /// <summary>
        /// Settable here and grown by AddEvent and AddFieldCurve, unlike Unity, where a clip's
        /// length is read-only.
        /// </summary>
        public float length { get; set; }

        public void AddEvent(float time, string functionName, object parameter = null)
        {
            events.Add((time, functionName, parameter));
            length = Mathf.Max(length, time);
        }

        public void AddFieldCurve(string componentType, string field, AnimationCurve curve)
        {
            curves.Add((componentType, field, curve));
            if (curve.length > 0) length = Mathf.Max(length, curve[curve.length - 1].time);
        }
    }

    public sealed class Animator : Behaviour
    {
        static readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        readonly HashSet<string> triggers = new HashSet<string>();
        AnimationClip playing;
        float clipTime;
        bool fresh;

        public static void RegisterClip(string stateOrTrigger, AnimationClip clip) => clips[stateOrTrigger] = clip;

        internal static void ResetClips() => clips.Clear();

        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // An unknown state name is ignored silently here, whereas Unity logs a warning that
            // the state could not be found.
            if (!clips.TryGetValue(stateName, out AnimationClip clip)) return;
            playing = clip;
            clipTime = normalizedTime > 0f ? normalizedTime * clip.length : 0f;
            fresh = true;
        }

        public void SetTrigger(string name)
        {
            // A registered name starts its clip at once, unlike Unity, where a trigger only sets a
            // parameter that the controller's transitions read.
            if (clips.ContainsKey(name)) Play(name);
            else triggers.Add(name);
        }

        internal void Advance(float deltaTime)
        {
            AnimationClip clip = playing;
            if (clip == null) return;
            float from = clipTime;
            clipTime += deltaTime * speed;
            bool first = fresh;
            fresh = false;
            foreach (var (curveType, field, curve) in clip.curves)
            {
                foreach (Component c in gameObject.GetComponents<Component>())
                    if (c.GetType().Name == curveType || c.GetType().FullName == curveType)
                        SetPath(c, field.Split('.'), 0, curve.Evaluate(Mathf.Min(clipTime, clip.length)));
            }
            foreach (var (time, functionName, parameter) in clip.events.ToArray())
            {
                if ((time > from || (first && time >= from)) && time <= clipTime && playing == clip && IsAlive)
                    gameObject.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
            }
            if (playing == clip && clipTime >= clip.length) playing = null;
        }

        static object SetPath(object target, string[] path, int index, float value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = null;
            PropertyInfo p = null;
            for (Type type = target.GetType(); type != null && f == null && p == null; type = type.BaseType)
            {
                f = type.GetField(path[index], flags | BindingFlags.DeclaredOnly);
                if (f == null) p = type.GetProperty(path[index], flags | BindingFlags.DeclaredOnly);
            }
            Type memberType = f?.FieldType ?? p?.PropertyType;
            if (memberType == null) return target;
            object v;
            if (index == path.Length - 1)
                v = memberType == typeof(bool) ? (object)(value != 0f) : Convert.ChangeType(value, memberType);
            else
                v = SetPath(f != null ? f.GetValue(target) : p.GetValue(target), path, index + 1, value);
            if (f != null) f.SetValue(target, v); else if (p.CanWrite) p.SetValue(target, v);
            return target;
        }
    }
}
