// The game's own ButtonAnim (its source is missing; written from its callers).
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 按钮的点击动画和禁用显示。
/// 点击时短暂缩小再恢复。
/// </summary>
public class ButtonAnim : MonoBehaviour
{
    private float _baseScale = -1f;

    /// <summary>
    /// True when the button is not interactable: the button fades through its CanvasGroup (if
    /// any).
    /// </summary>
    public bool DisableCheck
    {
        set
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = value ? 0.5f : 1f;
            }
        }
    }

    public void PlayClickAnim()
    {
        // 记录原始大小，连续点击时不会越缩越小
        if (_baseScale < 0)
        {
            _baseScale = transform.localScale.x;
        }

        transform.DOKill();
        transform.DOScale(_baseScale * 0.9f, 0.08f)
            .SetEase(Ease.Linear)
            .OnComplete(() => transform.DOScale(_baseScale, 0.08f));
    }
}
