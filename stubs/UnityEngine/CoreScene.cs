// Stand-in for Unity's scenes (SceneManager, Scene) and Resources, over builders and assets the host registers with Player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public bool loaded = true, prefab;
        public readonly List<GameObject> roots = new List<GameObject>();
        public SceneData(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>The key form of a Resources path, for both RegisterAsset and Load.</summary>
        internal static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        static T As<T>(Object a) where T : Object
        {
            if (Object.IsNull(a)) return null;
            if (a is T t) return t;
            return a is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : null;
        }

        /// <summary>The asset registered under this path (Player.RegisterAsset), or null.</summary>
        public static Object Load(string path) => Player.assets.TryGetValue(Norm(path), out var a) && !Object.IsNull(a) ? a : null;
        public static T Load<T>(string path) where T : Object => As<T>(Load(path));

        /// <summary>Every asset of type T registered at this folder or below it, ordered by path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Norm(path);
            return Player.assets
                .Where(kv => folder == "" || kv.Key.Equals(folder, StringComparison.OrdinalIgnoreCase)
                             || kv.Key.StartsWith(folder + "/", StringComparison.OrdinalIgnoreCase))
                .OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => As<T>(kv.Value)).Where(a => a != null).ToArray();
        }

        /// <summary>Done (and `completed` raised) on the next Player.Step.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var r = new ResourceRequest { _asset = Load<T>(path) };
            Player.pendingOps.Add(r);
            return r;
        }

        /// <summary>Registered assets stay loadable; nothing to free here.</summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Player.pendingOps.Add(op);
            return op;
        }

        /// <summary>Every live object of type T, prefabs and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
            => Player.live.OfType<T>().Where(o => !o.destroyed).ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name;
        public int handle => d?.handle ?? 0;
        public bool isLoaded => d != null && d.loaded && !d.prefab;
        public bool IsValid() => isLoaded;
        public bool Equals(Scene o) => d == o.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        /// <summary>Raised after the new scene's Awake/OnEnable and before its Start.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Player.activeScene);

        /// <summary>The switch happens at the start of the next Player.Step.</summary>
        public static void LoadScene(string sceneName) => Player.RequestScene(sceneName, null);

        /// <summary>Done after the switch on the next Player.Step; null if the scene is not registered.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            return Player.RequestScene(sceneName, op) ? op : null;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            var h = sceneLoaded;
            if (h == null) return;
            foreach (Action<Scene, LoadSceneMode> a in h.GetInvocationList())
            {
                try { a(scene, LoadSceneMode.Single); } catch (Exception e) { Debug.LogException(e); }
            }
        }
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
