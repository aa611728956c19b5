// Stand-in for Unity's UnityEngine.UI components (Graphic, Image, RawImage, Text, Selectable, Button, Toggle, Slider, Scrollbar, ScrollRect, LayoutElement) and UnityEngine.CanvasGroup.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        /// <summary>Sizes the RectTransform to the sprite's rect (pixels).</summary>
        public void SetNativeSize()
        {
            var rt = GetComponent<RectTransform>();
            if (m_Sprite == null || rt == null) return;
            // Sizes use raw rect pixels here; Unity divides by the sprite's pixels per unit over
            // the canvas reference, so the sizes differ when those differ.
            rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable, enabled, and no enabled CanvasGroup above says interactable = false.</summary>
        public virtual bool IsInteractable() => m_Interactable && enabled && !UIState.InteractionBlocked(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so any pointer button clicks here; Unity's Button answers only
            // the left one.
            if (enabled && gameObject.activeInHierarchy && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Likewise any pointer button flips the toggle here, unlike Unity's Toggle, which
            // answers only the left button.
            if (enabled && gameObject.activeInHierarchy && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();


        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>0..1; 0 is the bottom of a vertical bar. A change raises onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set { float v = Math.Clamp(value, 0f, 1f); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] float m_VerticalNormalizedPosition = 1f;

        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set => m_VerticalScrollbar = value; }

        /// <summary>1 = top, 0 = bottom; kept in step with verticalScrollbar.value.</summary>
        public float verticalNormalizedPosition
        {
            // The position is a stored number mirrored to the scrollbar and the content never
            // moves, unlike Unity, which reads and sets it through the content and viewport
            // bounds.
            get => m_VerticalScrollbar != null ? m_VerticalScrollbar.value : m_VerticalNormalizedPosition;
            set
            {
                m_VerticalNormalizedPosition = Math.Clamp(value, 0f, 1f);
                if (m_VerticalScrollbar != null) m_VerticalScrollbar.value = m_VerticalNormalizedPosition;
            }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredHeight = -1f;
    }
}
