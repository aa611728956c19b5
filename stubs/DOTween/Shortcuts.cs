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

        static Vector3 Lerp(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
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
                    c.a = s + (endValue - s) * k;
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float s = target.alpha;
                return k => target.alpha = s + (endValue - s) * k;
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float s = target.volume;
                return k => target.volume = s + (endValue - s) * k;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 s = target.localScale, e = new Vector3(endValue, endValue, endValue);
                return k => target.localScale = Lerp(s, e, k);
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 s = target.position;
                return k => target.position = Lerp(s, endValue, k);
            });
        }

        /// <summary>Kills the running tweens made on this component, without OnComplete. Returns how many.</summary>
        public static int DOKill(this Component target)
        {
            return DOTween.KillTarget(target);
        }
    }
}
