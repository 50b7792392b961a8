// Stand-in for Unity's engine (UnityEngine): not Unity, only what the game calls.
// PlayerLoop is the stand-in's own frame driver (the host steps it); Unity runs its loop natively.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();

        internal static void Created(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Animator a) animators.Add(a);
        }

        internal static void QueueDestroy(Object obj, float time) => destroyQueue.Add((obj, time));

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // deltaTime is the whole host step times timeScale, with no upper limit. Unity clamps
            // deltaTime to Time.maximumDeltaTime after a long frame.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            // realtimeSinceStartup advances only by the steps the host passes in, not by the wall
            // clock as it does in Unity.
            Time.realtimeSinceStartup += deltaTime;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    mb.Message("Start");
                }
            }
            // Runs as many fixed steps as the elapsed time needs, however many that is. Unity
            // stops catching up once Time.maximumDeltaTime is reached.
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Run("FixedUpdate");
                Time.inFixedStep = false;
            }
            Run("Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready(false)) c.Step();
            foreach (Animator a in animators.ToArray())
                if (a.isActiveAndEnabled) a.Advance(Time.deltaTime);
            Run("LateUpdate");
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready(true)) c.Step();

            foreach (var item in destroyQueue.Where(d => d.time <= Time.time).ToArray())
            {
                destroyQueue.Remove(item);
                if (item.obj) item.obj.DestroyNow();
            }
            SceneManagement.SceneManager.FinishLoad();
            coroutines.RemoveAll(c => c.done || !c.owner.IsAlive);
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
            Input.EndFrame();
        }

        static void Run(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled) mb.Message(message);
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            animators.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            Animator.ResetClips();
            RemoteSettings.ResetValues();
            SceneManagement.SceneManager.Reset();
            EventSystems.EventSystem.current = null;
            UI.Selectable.allSelectables.Clear();
        }
    }

    public static class Time
    {
        static float fixedStep = 0.02f;
        static float scaledTime, scaledDelta;
        internal static bool inFixedStep;

        public static float time { get => inFixedStep ? fixedTime : scaledTime; internal set => scaledTime = value; }
        public static float deltaTime { get => inFixedStep ? fixedStep : scaledDelta; internal set => scaledDelta = value; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get => fixedStep; set => fixedStep = value; }
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Reset()
        {
            scaledTime = scaledDelta = 0f;
            unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            fixedStep = 0.02f;
            timeScale = 1f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
