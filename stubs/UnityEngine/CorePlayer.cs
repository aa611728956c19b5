// Stand-in for the Unity player itself: the frame loop, messages, scenes and assets, input feed, and the host's handle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Player
    {
        internal static readonly List<Object> live = new List<Object>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> pendingSceneOps = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static bool focusSent;
        static MainThreadContext context = new MainThreadContext();

        internal static SceneData activeScene = new SceneData("");
        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static SceneData prefabScene = new SceneData("") { prefab = true };
        /// <summary>While above zero (scene builder, prefab builder, Instantiate) no messages are sent.</summary>
        internal static int building;
        internal static bool inStep;
        /// <summary>0 = before coroutines, 1 = coroutines/LateUpdate, 2 = end of frame.</summary>
        internal static int phase;

        public static int ErrorCount { get; internal set; }
        public static List<string> Log { get; } = new List<string>();
        public static bool HasQuit { get; internal set; }
        /// <summary>Raised at the end of Reset so stand-ins with static state can clear it.</summary>
        public static event Action Resetting;

        public static void Reset(string persistentDataPath)
        {
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            building = 0;
            pendingScene = null;
            for (int pass = 0; pass < 5 && AllRoots().Any(); pass++)
                foreach (var root in AllRoots().ToArray()) DestroyNow(root);
            foreach (var root in AllRoots().ToArray())
                foreach (var g in GameObject.Descend(root, true))
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            live.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); pendingOps.Clear();
            assets.Clear(); sceneBuilders.Clear(); pendingSceneOps.Clear();
            activeScene = new SceneData("");
            dontDestroyScene = new SceneData("DontDestroyOnLoad");
            prefabScene = new SceneData("") { prefab = true };
            Time.Reset(); Input.Reset(); UnityEngine.Screen.Reset(); Random.Reset();
            Application.Reset(persistentDataPath);
            PlayerPrefs.Reset();
            SceneManager.ClearHandlers();
            Log.Clear();
            ErrorCount = 0;
            HasQuit = false;
            focusSent = false;
            Resetting?.Invoke();
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        public static void RegisterAsset(string resourcesPath, Object asset)
        {
            var path = Resources.Norm(resourcesPath);
            if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
            assets[path] = asset;
        }

        /// <summary>A prefab asset: in no scene, never found by Find*, never sent messages; Instantiate it to use it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            building++;
            try
            {
                var go = new GameObject(name);
                MoveRoot(go, prefabScene);
                build?.Invoke(go);
                return go;
            }
            finally { EndBuild(); }
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            inStep = true;
            phase = 0;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                if (pendingScene != null) SwitchScene();
                foreach (var op in pendingOps.ToArray()) { pendingOps.Remove(op); op.Complete(); }
                RunStarts();
                if (!focusSent) { focusSent = true; Focus(true); }
                context.Drain();
                foreach (var b in behaviours.ToArray()) if (b.live && b.started && !b.destroyed) Send(b, "Update");
                phase = 1;
                RunCoroutines(false);
                foreach (var b in behaviours.ToArray()) if (b.live && b.started && !b.destroyed) Send(b, "LateUpdate");
                phase = 2;
                RunCoroutines(true);
                while (pendingDestroy.Count > 0)
                {
                    var list = pendingDestroy.ToArray();
                    pendingDestroy.Clear();
                    foreach (var o in list) DestroyNow(o);
                }
                behaviours.RemoveAll(b => b.destroyed);
                live.RemoveAll(o => o.destroyed);
                coroutines.RemoveAll(c => c.done);
                Input.EndFrame();
            }
            finally { inStep = false; phase = 0; }
        }

        public static void Run(float seconds) => Frames((int)Math.Ceiling(seconds * 60 - 1e-3));
        public static void Frames(int n) { for (int i = 0; i < n; i++) Step(); }

        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);
        public static void PressMouse(int button) => Input.pendingButtons.Add(button);
        public static void Scroll(float dy) => Input.pendingScroll += dy;
        public static void MovePointer(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        /// <summary>Sends OnApplicationFocus(hasFocus) to every running component (also done with true on the first Step).</summary>
        public static void Focus(bool hasFocus)
        {
            foreach (var b in behaviours.ToArray()) if (b.live && !b.destroyed) Send(b, "OnApplicationFocus", hasFocus);
        }

        /// <summary>Hierarchy path from a root of a loaded scene (DontDestroyOnLoad too), inactive included.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split(new[] { '/' }, 2);
            foreach (var root in AllRoots())
            {
                if (root.name != parts[0]) continue;
                if (parts.Length == 1) return root;
                var t = root.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>Roots of the active scene, then of the DontDestroyOnLoad scene.</summary>
        internal static IEnumerable<GameObject> AllRoots() => activeScene.roots.Concat(dontDestroyScene.roots).ToArray();

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            // Descend already hides the subtrees of inactive children, so only the root needs the full check.
            foreach (var root in AllRoots())
                if (includeInactive || root.activeInHierarchy)
                    foreach (var g in GameObject.Descend(root, includeInactive)) yield return g;
        }

        internal static void Track(Object o) => live.Add(o);

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go._scene = scene;
            scene.roots.Add(go);
        }
        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            go._scene?.roots.Remove(go);
            AddRoot(go, scene);
        }

        internal static bool RequestScene(string name, AsyncOperation op)
        {
            if (!sceneBuilders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            pendingScene = name;
            if (op != null) pendingSceneOps.Add(op);
            return true;
        }

        static void SwitchScene()
        {
            var name = pendingScene;
            pendingScene = null;
            var ops = pendingSceneOps.ToArray();
            pendingSceneOps.Clear();
            var old = activeScene;
            foreach (var root in old.roots.ToArray()) DestroyNow(root);
            old.loaded = false;
            activeScene = new SceneData(name);
            building++;
            try { sceneBuilders[name](); }
            finally { EndBuild(); }
            SceneManager.RaiseLoaded(new Scene(activeScene));
            foreach (var op in ops) op.Complete();
        }

        internal static void EndBuild()
        {
            if (--building == 0) foreach (var b in behaviours.ToArray()) Refresh(b);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.</summary>
        internal static void Refresh(Behaviour b)
        {
            if (building > 0 || b.destroyed || b._go == null) return;
            bool active = b._go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
                active = b._go.activeInHierarchy;
            }
            bool want = active && b._enabled && b.awoken;
            if (want && !b.live) { b.live = true; Send(b, "OnEnable"); }
            else if (!want && b.live) { b.live = false; Send(b, "OnDisable"); }
            if (!active && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject go)
        {
            if (building > 0) return;
            foreach (var c in go.components.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var child in go._transform.children.ToArray()) RefreshTree(child._go);
        }

        static void RunStarts()
        {
            for (int pass = 0, any = 1; any > 0 && pass < 10; pass++)
            {
                any = 0;
                foreach (var b in behaviours.ToArray())
                    if (b.live && !b.started && !b.destroyed) { b.started = true; any++; Send(b, "Start"); }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner._go.activeInHierarchy) { c.done = true; continue; }
                bool ready;
                try { ready = c.Ready(endOfFrame); }
                catch (Exception e) { c.done = true; Debug.LogException(e); continue; }
                if (ready) c.Advance();
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o) || o.destroying) return;
            if (o is GameObject go) { DestroyGameObject(go); return; }
            if (o is Transform)
            {
                Debug.LogError($"Can't destroy Transform component of '{o.name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            o.destroying = true;
            if (o is Behaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                (b as MonoBehaviour)?.StopAllCoroutines();
            }
            else if (o is ScriptableObject) { Send(o, "OnDisable"); Send(o, "OnDestroy"); }
            if (o is Component c) c._go?.components.Remove(c);
            o.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = GameObject.Descend(go, true).ToList();
            foreach (var g in all) g.destroying = true;
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b && b.live && !b.destroyed) { b.live = false; Send(b, "OnDisable"); }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                    (c as MonoBehaviour)?.StopAllCoroutines();
                    c.destroyed = true;
                }
            foreach (var g in all) g.destroyed = true;
            var parent = go._transform._parent;
            if (parent != null) parent.children.Remove(go._transform);
            else go._scene?.roots.Remove(go);
        }

        /// <summary>Calls a parameterless (or matching-arity) method by name, any access level; exceptions are logged.</summary>
        internal static bool Send(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            Invoke(target, m, args);
            return true;
        }

        static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(target, args) is System.Collections.IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            return methods[(type, name, argc)] = found;
        }

        /// <summary>SendMessage: every component of an active object with a method of that name; returns how many received it.</summary>
        internal static int SendTo(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return 0;
            int n = 0;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour) || c.destroyed) continue;
                var t = c.GetType();
                MethodInfo m1 = FindMethod(t, name, 1), m0 = FindMethod(t, name, 0);
                var m = value != null ? m1 ?? m0 : m0 ?? m1;
                if (m == null) continue;
                Invoke(c, m, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
                n++;
            }
            return n;
        }

        /// <summary>Runs await continuations on the main thread, inside Step.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            /// <summary>
            /// The callback runs at once on the calling thread; Unity's synchronization context
            /// runs it at once only on the main thread and, from any other thread, queues it and
            /// blocks until the main thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            internal void Drain()
            {
                int n;
                lock (queue) n = queue.Count;
                for (int i = 0; i < n; i++)
                {
                    (SendOrPostCallback d, object s) item;
                    lock (queue) item = queue.Dequeue();
                    try { item.d(item.s); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
