/*
 * Replaces the system cursor with a sprite Image created under the parent Canvas. Each frame the
 * component hides the system cursor, moves the image to the mouse and raycasts through the current
 * EventSystem. It then scales the image toward enlargedScale while any hit carries a Selectable,
 * and otherwise toward normalScale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 设置光标
/// </summary>
public class SetCursor : MonoBehaviour
{
    public Sprite cursorSprite;        // 鼠标图片（比如猫手指）
    public float normalScale = 1f;     // 正常大小
    public float enlargedScale = 1.5f; // 悬浮大小
    public float scaleSpeed = 10f;     // 动画速度

    private RectTransform cursorRect;  // 动态光标Rect
    private bool isHoveringUI;         // 当前是否悬停在按钮上
    private Vector3 targetScale;       // 光标目标大小
    private List<RaycastResult> raycastResults = new List<RaycastResult>(); // Raycast结果缓存

    private Vector3 lastMousePosition;  // 上一次鼠标位置
    private EventSystem eventSystem;    // EventSystem缓存

    void Start()
    {
        // 创建动态光标Image
        Canvas parentCanvas = GetComponentInParent<Canvas>();

        GameObject cursorObj = new GameObject("DynamicCursor");
        // A Canvas must exist on this object or a parent, or parentCanvas is null here.
        cursorObj.transform.SetParent(parentCanvas.transform, false);

        cursorRect = cursorObj.AddComponent<RectTransform>();

        // 先设置目标大小
        cursorRect.sizeDelta = new Vector2(64, 64);
        cursorRect.pivot = new Vector2(0.5f, 0.5f);

        // 添加Image组件
        Image img = cursorObj.AddComponent<Image>();
        img.sprite = cursorSprite;
        // With raycastTarget off, the cursor image stays out of the raycast in Update, so it never
        // counts as a hover or blocks the UI beneath.
        img.raycastTarget = false;

        // 设置初始大小
        targetScale = Vector3.one * normalScale;
        cursorRect.localScale = targetScale;

        // 隐藏真实鼠标
        Cursor.visible = false;

        // Assigning mouse pixel coordinates to position puts the image under the pointer on a
        // Screen Space - Overlay canvas.
        cursorRect.position = Input.mousePosition;
        lastMousePosition = Input.mousePosition;
    }

    void Update()
    {
        // Re-read every frame. With no EventSystem, position and scale are not updated that frame.
        eventSystem = EventSystem.current;
        if (eventSystem == null)
            return;

        // Reasserted every frame, so any other change that shows the system cursor lasts at most a
        // frame while an EventSystem exists.
        Cursor.visible = false;

        // 只有鼠标动了才更新位置（减少误判）
        if (Input.mousePosition != lastMousePosition)
        {
            cursorRect.position = Input.mousePosition;
            lastMousePosition = Input.mousePosition;
        }

        // 每帧重新检测是否hover UI（只要鼠标没动也要检测）
        raycastResults.Clear();
        PointerEventData pointerData = new PointerEventData(eventSystem)
        {
            position = Input.mousePosition
        };
        eventSystem.RaycastAll(pointerData, raycastResults);

        bool newHoveringState = false;
        foreach (var result in raycastResults)
        {
            // 判断是否命中Button / Toggle / ClickableObject
            if (result.gameObject.GetComponent<Selectable>() != null)
            {
                newHoveringState = true;
                break;
            }
        }

        isHoveringUI = newHoveringState;

        // 平滑过渡大小
        float currentScale = cursorRect.localScale.x;
        float targetScaleValue = isHoveringUI ? enlargedScale : normalScale;
        // Scale changes by at most scaleSpeed times deltaTime per frame; at speed 10 and 60 fps
        // that is about 0.167, so growing from 1 to 1.5 takes 3 frames.
        float newScale = Mathf.MoveTowards(currentScale, targetScaleValue, scaleSpeed * Time.deltaTime);
        cursorRect.localScale = Vector3.one * newScale;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Shows the system cursor when the window loses focus and hides it again when focus
        // returns.
        Cursor.visible = !hasFocus;
    }
}
