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

        public TextMeshProUGUI text;

        public CanvasGroup canvasGroup;

        public string MultipleLanguageShow
        {
            get => multipleLanguageShow;
            set => multipleLanguageShow = value;
        }

        /// <summary>
        /// Shows the key's text in the current language and fades it in from alpha 0 over one second.
        /// </summary>
        public void Show()
        {
            text.text = LanguageLoader.GetText(multipleLanguageShow);

            // 跳过模式下淡入时间同样缩短
            canvasGroup.DOKill();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, UIManager.Instance.ToSkippedTime(1f)).SetEase(Ease.Linear);
        }
    }
}
