/*
 * Covers the screen with a black fade. The Image on this object goes from transparent to opaque,
 * and onFadeMiddle runs once the screen is fully black. It then fades back out and destroys this
 * object's parent. Each fade lasts duration seconds, passed through UIManager's skip scaling when
 * a UIManager exists.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BlackJump : MonoBehaviour
{
    /// <summary>
    /// Seconds for each half of the fade; the default 2.33 gives about 4.66 seconds in all when
    /// unscaled.
    /// </summary>
    [SerializeField]
    protected float duration = 2.33f;

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    public System.Action onFadeMiddle;
    private Image image;

    private void Init()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
    }

    public void BlackJumpTo()
    {
        Init();
        SetAlpha(0f);
        var seq = image
            .DOFade(1f, ToSkippedTime(duration))
            .OnComplete(() =>
            {
                if (null != onFadeMiddle)
                {
                    onFadeMiddle?.Invoke();
                }
                StartCoroutine(FadeOutAndDestroy());
            });
    }

    /// <summary>
    /// Looks up a UIManager on every call, so each fade reads the skip setting when it starts; with
    /// no UIManager the time comes back unchanged.
    /// </summary>
    private float ToSkippedTime(float time)
    {
        UIManager dialoguePlayer = FindObjectOfType<UIManager>();
        if (dialoguePlayer != null)
        {
            return dialoguePlayer.ToSkippedTime(time);
        }
        
        return time;

    }

    private IEnumerator FadeOutAndDestroy()
    {
        if (image != null)
        {
            yield return image.DOFade(0f, ToSkippedTime(duration)).WaitForCompletion();
        }

        Destroy(transform.parent.gameObject);

    }

    private void SetAlpha(float alpha)
    {
        if (image != null)
        {
            Color color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
}
