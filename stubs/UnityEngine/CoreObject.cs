// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed, destroying;
        internal string _name = "";

        public Object() { Player.Track(this); }

        public string name
        {
            get => this is Component c && !ReferenceEquals(c._go, null) ? c._go._name : _name;
            set { if (this is Component c && !ReferenceEquals(c._go, null)) c._go._name = value; else _name = value; }
        }
        public HideFlags hideFlags { get; set; }
        public override string ToString() => $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other == null ? IsNull(this) : other is Object o && this == o;
        public override int GetHashCode() => id;

        internal Object CloneShallow()
        {
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            Player.Track(o);
            return o;
        }

        /// <summary>Deferred: the object goes at the end of the current (or next) frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj) && !Player.pendingDestroy.Contains(obj)) Player.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => Player.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Serial.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Serial.Instantiate(original, parent, false);

        public static T FindObjectOfType<T>() where T : Object => Find<T>(false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Find<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find<T>(false).ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find<T>(includeInactive).ToArray();

        static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (var go in Player.SceneObjects(includeInactive))
            {
                if (go is T g) yield return g;
                else foreach (var c in go.components.ToArray()) if (c is T t && !c.destroyed) yield return t;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._go;
            if (IsNull(go)) return;
            if (go._transform._parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go._scene == null || go._scene.prefab) return;
            Player.MoveRoot(go, Player.dontDestroyScene);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        internal SceneData _scene; // set on roots only
        internal bool _activeSelf = true;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            _name = name;
            _transform = new Transform { _go = this };
            components.Add(_transform);
            Player.AddRoot(this, Player.activeScene);
        }

        public GameObject gameObject => this;
        public Transform transform => _transform;
        /// <summary>
        /// Any int is stored; Unity only accepts layers 0 to 31 and logs an error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag being set is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !_activeSelf) return false;
                var p = _transform._parent;
                return p != null ? p._go.activeInHierarchy : _scene != null && !_scene.prefab && _scene.loaded;
            }
        }
        internal SceneData RootScene => _transform.root._go._scene;
        public Scene scene => new Scene(RootScene);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Player.RefreshTree(this);
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Player.SceneObjects(false).Where(g => g._tag == tag).ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return MakeRect();
            if (type == typeof(Transform)) return _transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = AddRaw(type);
            Serial.ApplyDefaults(c);
            if (c is Behaviour b) Player.Refresh(b);
            return c;
        }
        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            components.Add(c);
            if (c is Behaviour b) Player.behaviours.Add(b);
            return c;
        }
        internal RectTransform MakeRect()
        {
            if (_transform is RectTransform rt) return rt;
            var old = _transform;
            var n = new RectTransform { _go = this };
            n.TakeOver(old);
            components[components.IndexOf(old)] = n;
            _transform = n;
            old.destroyed = true;
            return n;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        /// <summary>
        /// The object itself is always searched, even while inactive; Unity's
        /// GetComponentInChildren with includeInactive false only returns components on active
        /// GameObjects, so an inactive caller gets null there.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Descend(this, includeInactive))
                foreach (var c in g.components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
            => Descend(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        /// <summary>
        /// includeInactive is ignored: every object on the way up is searched whether active or
        /// not, whereas Unity skips inactive GameObjects unless includeInactive is true.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
                foreach (var c in t._go.components) if (c is T r) return r;
            return default;
        }

        /// <summary>This object, then its descendants; an inactive child (activeSelf false) hides its subtree unless includeInactive.</summary>
        internal static IEnumerable<GameObject> Descend(GameObject go, bool includeInactive)
        {
            yield return go;
            foreach (var child in go._transform.children.ToArray())
                if (includeInactive || child._go._activeSelf)
                    foreach (var g in Descend(child._go, includeInactive)) yield return g;
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            int n = 0;
            for (var t = _transform; t != null; t = t._parent) n += Player.SendTo(t._go, methodName, value);
            if (n == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject _go;
        public GameObject gameObject => _go;
        public Transform transform => _go?._transform;
        public T GetComponent<T>() => _go.GetComponent<T>();
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => _go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _go.GetComponentInParent<T>(false);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => _go.SendMessageUpwards(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true, awoken, started, live;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Player.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now; it then resumes in Player.Step.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (_go == null || !_go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Player.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Player.coroutines) if (ReferenceEquals(c.owner, this) && c.routine == routine) c.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in Player.coroutines) if (ReferenceEquals(c.owner, this)) c.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serial.ApplyDefaults(so);
            Player.Send(so, "Awake");
            Player.Send(so, "OnEnable");
            return so;
        }
    }
}
