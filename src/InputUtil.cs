/*
 * Static helpers over Unity's legacy Input class. GetKeyDownReturn treats Space, Return, keypad
 * Enter or a downward scroll as one advance input for the frame.
 */
using UnityEngine;

public static class InputUtil
{
    public static float scrollThreshold = 0.01f;

    /// <summary>
    /// Check keydown state
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }

    /// <summary>
    /// Check mouse button down state
    /// </summary>
    /// <param name="button"></param>
    /// <returns></returns>
    public static bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public static bool GetKeyDownReturn()
    {
        return GetKeyDown(KeyCode.Space) ||
               GetKeyDown(KeyCode.Return) ||
               GetKeyDown(KeyCode.KeypadEnter)||
            HasMouseScrollDown();
    }

    public static bool HasMouseScrollDown()
    {
        float scrollY = Input.mouseScrollDelta.y;

        // Only a downward scroll counts, which is a negative y. The threshold filters out small
        // deltas: with the default 0.01, a delta of -0.005 is ignored. Upward scrolls never count.
        if (scrollY < -scrollThreshold)
        {
            return true;
        }
        
        return false;
    }
}
