// Stand-in for DOTween's shortcut extensions (DOFade, DOScale, DOMove, DOKill on Unity components).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make(Component target, float duration, Func<Action<float>> setup)
        {
            return DOTween.Add(new Tweener(target, duration, setup));
        }

        /// <summary>Fades color.a only; the RGB in place at each frame is kept.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float s = target.color.a;
                return k =>
                {
                    Color c = target.color;
                    c.a = Mathf.LerpUnclamped(s, endValue, k);
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float s = target.alpha;
                return k => target.alpha = Mathf.LerpUnclamped(s, endValue, k);
            });
        }

        /// <summary>
        /// The end volume is used as given in this stub, unlike DOTween, which clamps endValue to
        /// the range 0 to 1 before fading.
        /// </summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float s = target.volume;
                return k => target.volume = Mathf.LerpUnclamped(s, endValue, k);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 s = target.localScale, e = new Vector3(endValue, endValue, endValue);
                return k => target.localScale = Vector3.LerpUnclamped(s, e, k);
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 s = target.position;
                return k => target.position = Vector3.LerpUnclamped(s, endValue, k);
            });
        }

        /// <summary>Kills the running tweens made on this component, without OnComplete. Returns how many.</summary>
        public static int DOKill(this Component target)
        {
            return DOTween.KillTarget(target);
        }
    }
}
