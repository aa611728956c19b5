// The game's own ButtonAnim (its source is missing; written from its callers).
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 按钮的点击动画和禁用显示。
/// 有 Animator 时触发 clickTrigger，否则用一次短暂的缩放表示点击。
/// </summary>
public class ButtonAnim : MonoBehaviour
{
    /// <summary>可选，为空时使用本物体上的 Animator</summary>
    public Animator animator;
    public string clickTrigger = "Click";
    /// <summary>禁用时 CanvasGroup 的透明度</summary>
    public float disabledAlpha = 0.5f;
    public float clickScale = 0.9f;
    public float clickDuration = 0.08f;

    private bool _disabled;
    private float _baseScale = -1f;

    /// <summary>
    /// True when the button is not interactable: the button fades through its CanvasGroup (if
    /// any) and ignores PlayClickAnim.
    /// </summary>
    public bool DisableCheck
    {
        get => _disabled;
        set
        {
            _disabled = value;
            var canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null)
            {
                canvasGroup.alpha = value ? disabledAlpha : 1f;
            }
        }
    }

    public void PlayClickAnim()
    {
        if (_disabled)
            return;

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (animator != null && animator.runtimeAnimatorController != null)
        {
            animator.SetTrigger(clickTrigger);
            return;
        }

        // 记录原始大小，连续点击时不会越缩越小
        if (_baseScale < 0)
        {
            _baseScale = transform.localScale.x;
        }

        transform.DOKill();
        transform.DOScale(_baseScale * clickScale, clickDuration)
            .SetEase(Ease.Linear)
            .OnComplete(() => transform.DOScale(_baseScale, clickDuration));
    }
}
