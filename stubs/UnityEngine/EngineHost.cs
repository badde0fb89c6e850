// Not engine API: the host's handle on the engine stand-in (reset, run frames, deliver clicks and keys).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool endOfFramePhase;

        public static bool QuitRequested { get; set; }
        public static bool InternetReachable { get; set; } = true;
        public static string AppVersion { get; set; } = "1.0";
        public static event Action<string> Logged;

        internal static void Log(string line)
        {
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }

        // Objects left from before are dropped without messages, as a new start of the app would.
        public static void Init(string persistentDataPath)
        {
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is Behaviour b)
                    {
                        b.live = false;
                    }
                }
                go.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            PlayerPrefs.Reset();
            Time.Reset();
            Input.Reset();
            QuitRequested = false;
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPathValue = persistentDataPath;
        }

        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (MonoBehaviour mb in LiveBehaviours().Where(b => !b.started).ToArray())
            {
                if (mb.live && !mb.started)
                {
                    mb.started = true;
                    mb.Message("Start");
                }
            }
            // Only Start and Update are sent each frame, unlike Unity, which also sends
            // FixedUpdate and LateUpdate.
            foreach (MonoBehaviour mb in LiveBehaviours().Where(b => b.started).ToArray())
            {
                if (mb.live)
                {
                    mb.Message("Update");
                }
            }
            RunCoroutines(false);
            endOfFramePhase = true;
            RunCoroutines(true);
            endOfFramePhase = false;
            // Objects destroyed this frame go only after the end-of-frame coroutines have run,
            // unlike Unity, which removes them before rendering and so before those coroutines.
            foreach (Object o in pendingDestroy.ToArray())
            {
                DestroyNow(o);
            }
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
        }

        public static void RunFor(float seconds, float step = 0.1f)
        {
            float passed = 0;
            while (passed < seconds - 1e-5f && !QuitRequested)
            {
                float dt = Math.Min(step, seconds - passed);
                Frame(dt);
                passed += dt;
            }
        }

        // Sleeps a little between frames, so answers from other threads can arrive.
        public static bool RunUntil(Func<bool> cond, float maxSeconds, float step = 0.1f)
        {
            float passed = 0;
            while (!cond())
            {
                if (passed >= maxSeconds || QuitRequested)
                {
                    return false;
                }
                Frame(step);
                passed += step;
                Thread.Sleep(5);
            }
            return true;
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static bool Click(Button b)
        {
            if (!b || !b.gameObject.activeInHierarchy || !b.enabled || !b.IsInteractable())
            {
                return false;
            }
            b.onClick.Invoke();
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in LiveBehaviours().ToArray())
            {
                mb.Message("OnApplicationPause", paused);
            }
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (GameObject go in objects.Where(o => o.transform.parentTransform is null).ToArray())
            {
                DestroyNow(go);
            }
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.live);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
            {
                foreach (GameObject go in Tree(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            return objects.Where(o => includeInactive || o.activeInHierarchy)
                .SelectMany(o => o.components)
                .Where(c => type.IsInstanceOfType(c))
                .ToArray();
        }

        // Brings a component's messages in line with its object's state: Awake once when the
        // object is active, OnEnable/OnDisable when it starts or stops being active and enabled.
        internal static void SyncComponent(Component c)
        {
            GameObject go = c.gameObject;
            if (c.destroyed || go is null)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            MonoBehaviour mb = c as MonoBehaviour;
            if (active && mb != null && !mb.awakened)
            {
                mb.awakened = true;
                mb.Message("Awake");
                active = go.activeInHierarchy;
            }
            if (c is Behaviour b)
            {
                bool should = active && b.enabledValue && !b.destroyed;
                if (should != b.live)
                {
                    b.live = should;
                    if (mb != null)
                    {
                        mb.Message(should ? "OnEnable" : "OnDisable");
                    }
                }
            }
            if (!active && mb != null)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (ReferenceEquals(c.gameObject, go))
                {
                    SyncComponent(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SyncTree(child.gameObject);
            }
        }

        // The game destroys whole objects only: OnDisable goes to the whole tree before any OnDestroy.
        internal static void DestroyNow(Object obj)
        {
            // A component passed here fails this cast, unlike Unity's Destroy, which removes just
            // that component.
            GameObject go = (GameObject)obj;
            if (go is null || go.destroyed)
            {
                return;
            }
            GameObject[] tree = Tree(go).ToArray();
            foreach (GameObject g in tree)
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (b.live)
                    {
                        b.live = false;
                        (b as MonoBehaviour)?.Message("OnDisable");
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.awakened)
                        {
                            mb.Message("OnDestroy");
                        }
                    }
                    c.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
            }
            Transform parent = go.transform.parentTransform;
            if (!(parent is null))
            {
                parent.children.Remove(go.transform);
            }
        }
    }
}
