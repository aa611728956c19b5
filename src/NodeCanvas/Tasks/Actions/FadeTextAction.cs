// The game's own FadeTextAction (its source is missing; written from its callers).
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    /// <summary>
    /// 淡入显示一段多语言文字。MultipleLanguageShow 是文字表的 key，随存档保存和恢复。
    /// </summary>
    public class FadeTextAction : MonoBehaviour
    {
        [SerializeField]
        private string multipleLanguageShow;

        /// <summary>为空时使用子物体上的 TextMeshProUGUI</summary>
        public TextMeshProUGUI text;

        /// <summary>为空时使用本物体上的 CanvasGroup；没有时只显示文字不淡入</summary>
        public CanvasGroup canvasGroup;

        public float fadeDuration = 1f;

        public string MultipleLanguageShow
        {
            get => multipleLanguageShow;
            set => multipleLanguageShow = value;
        }

        /// <summary>
        /// Shows the key's text in the current language and fades it in from alpha 0.
        /// </summary>
        public void Show()
        {
            if (text == null)
            {
                text = GetComponentInChildren<TextMeshProUGUI>();
            }

            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            if (text != null)
            {
                text.text = string.IsNullOrEmpty(multipleLanguageShow) ? "" : LanguageLoader.GetText(multipleLanguageShow);
            }

            if (canvasGroup != null)
            {
                // 跳过模式下淡入时间同样缩短
                float duration = UIManager.Instance != null ? UIManager.Instance.ToSkippedTime(fadeDuration) : fadeDuration;
                canvasGroup.DOKill();
                canvasGroup.alpha = 0;
                canvasGroup.DOFade(1, duration).SetEase(Ease.Linear);
            }
        }
    }
}
