using UnityEngine;

/// <summary>
/// Parallax: shifts the object up to ±maxOffset from its start position, following the mouse
/// relative to the screen centre.
/// </summary>
public class MoveBackGround : MonoBehaviour
{
    // Maximum movement offset in global coordinates
    public float maxOffsetX = 1f;
    public float maxOffsetY = 0.5f;

    private Vector3 originalPosition;

    void Start()
    {
        // Save initial position
        originalPosition = transform.position;
    }

    /// <summary>
    /// Position freezes while the backlog is open and snaps to the pointer when it closes.
    /// </summary>
    void Update()
    {
        // Skip while the backlog is open
        if (UIManager.Instance.Status == UIManager.UiStatus.Backlog)
        {
            return;
        }

        // Get mouse position relative to screen
        Vector2 mousePos = Input.mousePosition;

        // Calculate normalized mouse position (0 to 1 range)
        float normalizedX = mousePos.x / Screen.width;
        float normalizedY = mousePos.y / Screen.height;

        // Calculate offset from screen center
        float offsetX = (normalizedX - 0.5f) * 2f * maxOffsetX;
        // Not clamped. For example, with the mouse at 3/4 of the width and maxOffsetX 1, offsetX
        // is (0.75−0.5)×2×1 = 0.5.
        float offsetY = (normalizedY - 0.5f) * 2f * maxOffsetY;

        // Update global position directly
        transform.position = originalPosition + new Vector3(offsetX, offsetY, 0f);
    }
}
