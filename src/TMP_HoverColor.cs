// The game's own TMP_HoverColor (its source is missing; written from its callers).
using TMPro;
using UnityEngine;

/// <summary>
/// 按钮文字的颜色跟随按钮是否可交互。
/// </summary>
public class TMP_HoverColor : MonoBehaviour
{
    public TextMeshProUGUI text;
    public Color normalColor = Color.white;
    public Color disabledColor = Color.gray;

    public void ChangeStatus(bool interactable)
    {
        text.color = interactable ? normalColor : disabledColor;
    }
}
