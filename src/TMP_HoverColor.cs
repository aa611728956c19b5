// The game's own TMP_HoverColor (its source is missing; written from its callers).
using TMPro;
using UnityEngine;

/// <summary>
/// 按钮文字的颜色跟随按钮是否可交互。
/// </summary>
public class TMP_HoverColor : MonoBehaviour
{
    /// <summary>为空时使用子物体上的 TextMeshProUGUI</summary>
    public TextMeshProUGUI text;
    public Color normalColor = Color.white;
    public Color disabledColor = Color.gray;

    public void ChangeStatus(bool interactable)
    {
        if (text == null)
        {
            text = GetComponentInChildren<TextMeshProUGUI>();
        }

        if (text != null)
        {
            text.color = interactable ? normalColor : disabledColor;
        }
    }
}
