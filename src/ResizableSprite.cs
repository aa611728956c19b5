/*
 * Keeps this RectTransform's size equal to the pixel rect of the Image's sprite. The size is set
 * once in Awake and again whenever Update sees a different sprite reference.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ResizableSprite : MonoBehaviour
{
    private Image image;
    private RectTransform rectTransform;
    private Sprite lastSprite;

    void Awake()
    {
        image = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        lastSprite = image.sprite;
        // RequireComponent guarantees the Image exists before it is read here.
        UpdateSize();
    }

    void Update()
    {
        // 检查是否需要重新调整大小
        if (image.sprite != lastSprite)
        {
            lastSprite = image.sprite;
            UpdateSize();
        }
    }

    private void UpdateSize()
    {
        // A null sprite leaves the current size unchanged.
        if (image.sprite != null)
        {
            // 获取精灵尺寸
            float width = image.sprite.rect.width;
            float height = image.sprite.rect.height;

            // 设置RectTransform的大小
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            // Each axis is sized with the current anchors kept; for example, a 256x128 sprite
            // gives a 256 by 128 rect.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
