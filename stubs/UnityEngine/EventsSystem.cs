// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, pointer event data, raycast results, pointer handler interfaces).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public override string ToString() { return gameObject != null ? gameObject.name : "(none)"; }
    }

    /// <summary>The first enabled EventSystem is current. RaycastAll reports what the pointer is over: the
    /// object last hovered or pointed at through Player, then its ancestors that carry a raycast-target
    /// Graphic, top-most (deepest) first; nothing under a CanvasGroup with blocksRaycasts off.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get { var l = UIState.systems; return l.Count > 0 ? l[0] : null; }
            set { var l = UIState.systems; if (value == null) return; l.Remove(value); l.Insert(0, value); }
        }

        void OnEnable() { if (!UIState.systems.Contains(this)) UIState.systems.Add(this); }
        void OnDisable() { UIState.systems.Remove(this); }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var go = UIState.pointed;
            if (go == null || !go.activeInHierarchy) return;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var o = t.gameObject;
                if (UIState.RaycastBlocked(o)) continue;
                var g = o.GetComponent<Graphic>();
                bool hit = g != null && g.enabled && g.raycastTarget;
                if (hit || (o == go && g == null)) raycastResults.Add(new RaycastResult { gameObject = o });
            }
        }
    }
}
