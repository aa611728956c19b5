// Stand-in for Unity's pointer input through the EventSystem and for the renderer: Player.Click/Hover/Drag and Player.Screen().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>Static state of the UI/media stand-ins, cleared by Player.Reset.</summary>
    internal static class UIState
    {
        static UIState() { Player.Resetting += Clear; }

        internal static readonly List<EventSystem> systems = new List<EventSystem>();
        internal static GameObject hovered, pointed;
        internal static RenderTexture activeRT;
        internal static bool cursorVisible = true;

        static void Clear()
        {
            systems.Clear();
            hovered = pointed = null;
            activeRT = null;
            cursorVisible = true;
        }

        /// <summary>An enabled CanvasGroup on the object or above it has blocksRaycasts off.</summary>
        internal static bool RaycastBlocked(GameObject go) => AnyGroup(go, g => !g.blocksRaycasts);

        /// <summary>An enabled CanvasGroup on the object or above it has interactable off.</summary>
        internal static bool InteractionBlocked(GameObject go) => AnyGroup(go, g => !g.interactable);

        static bool AnyGroup(GameObject go, Func<CanvasGroup, bool> test)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && test(g)) return true;
            return false;
        }
    }

    public static partial class Player
    {
        /// <summary>Pointer down, up and click on the object, as a mouse click through the EventSystem:
        /// Button.onClick, Toggle flip and the IPointer*Handlers of the first object up the hierarchy
        /// that has them. Ignored (with a log line) when the object is inactive, under a CanvasGroup
        /// that blocks raycasts or is not interactable, or its Selectable is not interactable.</summary>
        public static void Click(GameObject go)
        {
            if (!Reachable(go, "click", true)) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            Dispatch<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Dispatch<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Dispatch<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        /// <summary>Sets the Slider (or Scrollbar) on the object or above it to value, then pointer up.</summary>
        public static void Drag(GameObject go, float value)
        {
            if (!Reachable(go, "drag", true)) return;
            var slider = go.GetComponentInParent<Slider>();
            var bar = slider == null ? go.GetComponentInParent<Scrollbar>() : null;
            if (slider != null) slider.value = value;
            else if (bar != null) bar.value = value;
            else { Debug.Log("[UI] drag on " + PathOf(go) + " ignored: no Slider or Scrollbar"); return; }
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            Dispatch<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        }

        /// <summary>Moves the pointer onto the object (null: onto nothing): exit on the objects left, enter
        /// on the objects entered (child first, up to the common ancestor), and RaycastAll reports it.
        /// Ignored when the object is inactive or under a CanvasGroup that blocks raycasts.</summary>
        public static void Hover(GameObject go)
        {
            if (go != null && !Reachable(go, "hover", false)) return;
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            var oldChain = Chain(UIState.hovered);
            var newChain = Chain(go);
            UIState.hovered = go;
            UIState.pointed = go;
            foreach (var o in oldChain)
                if (!newChain.Contains(o)) Send<IPointerExitHandler>(o, h => h.OnPointerExit(data));
            foreach (var o in newChain)
                if (!oldChain.Contains(o)) Send<IPointerEnterHandler>(o, h => h.OnPointerEnter(data));
        }

        /// <summary>What the screen shows: every active object under each loaded scene root, indented two
        /// spaces per depth, with its text, sprite/texture, toggle state, slider value and disabled
        /// selectables. Objects under a CanvasGroup with alpha 0 are left out.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in AllRoots()) Render(root, 0, sb);
            return sb.ToString();
        }

        static void Render(GameObject go, int depth, StringBuilder sb)
        {
            if (go == null || !go.activeSelf) return;
            foreach (var g in go.GetComponents<CanvasGroup>())
                if (g.enabled && g.alpha < 0.001f) return;
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (var c in go.GetComponents<Component>())
            {
                if (c == null || (c is Behaviour b && !b.enabled)) continue;
                sb.Append(Describe(c));
            }
            sb.Append('\n');
            var t = go.transform;
            for (int i = 0; i < t.childCount; i++) Render(t.GetChild(i).gameObject, depth + 1, sb);
        }

        static string Describe(Component c)
        {
            var inv = CultureInfo.InvariantCulture;
            string s = "";
            var p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.PropertyType == typeof(string) && p.CanRead && p.GetIndexParameters().Length == 0)
            {
                var text = p.GetValue(c) as string;
                if (!string.IsNullOrEmpty(text)) s += " \"" + text.Replace("\n", "\\n") + "\"";
            }
            if (c is Image img && img.sprite != null) s += " [sprite " + img.sprite.name + Alpha(img.color) + "]";
            if (c is RawImage raw && raw.texture != null)
                s += " [texture " + (string.IsNullOrEmpty(raw.texture.name) ? "" : raw.texture.name + " ") + raw.texture.width + "x" + raw.texture.height + Alpha(raw.color) + "]";
            if (c is SpriteRenderer sr && sr.sprite != null) s += " [sprite " + sr.sprite.name + Alpha(sr.color) + "]";
            if (c is Toggle tg) s += tg.isOn ? " [on]" : " [off]";
            if (c is Slider sl) s += " [value " + sl.value.ToString("0.###", inv) + "]";
            if (c is Selectable sel && !sel.interactable) s += " [disabled]";
            return s;
        }

        static string Alpha(Color c)
        {
            return c.a < 0.999f ? " alpha " + c.a.ToString("0.##", CultureInfo.InvariantCulture) : "";
        }

        static bool Reachable(GameObject go, string what, bool needInteractable)
        {
            string why = null;
            if (go == null) why = "no such object";
            else if (!go.activeInHierarchy) why = "object is inactive";
            else if (UIState.RaycastBlocked(go)) why = "a CanvasGroup blocks raycasts";
            else if (needInteractable)
            {
                var sel = go.GetComponentInParent<Selectable>();
                if (UIState.InteractionBlocked(go)) why = "a CanvasGroup is not interactable";
                else if (sel != null && (!sel.interactable || !sel.enabled)) why = sel.name + " is not interactable";
            }
            if (why != null) { Debug.Log("[UI] " + what + " on " + PathOf(go) + " ignored: " + why); return false; }
            UIState.pointed = go;
            return true;
        }

        static string PathOf(GameObject go)
        {
            if (go == null) return "(null)";
            string path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            if (go == null) return list;
            for (var t = go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        /// <summary>Sends to the first object, from go upwards, that has an enabled handler of type T.</summary>
        static void Dispatch<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (Send(t.gameObject, call)) return;
        }

        /// <summary>Calls every enabled T on the object; exceptions are logged as errors, as Unity does.</summary>
        static bool Send<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            bool any = false;
            if (go == null) return false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T h) || (c is Behaviour b && !b.enabled)) continue;
                any = true;
                try { call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }
    }
}
