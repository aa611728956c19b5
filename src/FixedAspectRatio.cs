using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// fix the aspect ratio, when use Windowed mode
/// </summary>
public class FixedAspectRatio : MonoBehaviour
{
    /// <summary>
    /// -1 means no size has been recorded yet. Start overwrites these only in windowed mode.
    /// </summary>
    private int lastScreenWidth = -1;
    private int lastScreenHeight = -1;
    public float duration = 1f;    // 震动持续时间
    public float strength = 0.01f; // 震动强度
    public int shakeCount = 5;     // 震动次数
    private Vector3 originalPos;   // 相机原始位置
    private Sequence shakeSeq;


    private float targetAspect = 16f / 9f;
    private float changeDelay = 0.5f; // 保持时间
    private float timerSinceLastChange = 0f;
    private bool isChanging = false;
    /// <summary>
    /// Each of shakeCount steps moves out by strength in a random direction and then back. For
    /// example, duration 1 with 5 shakes gives 0.1 s out and 0.1 s back. A shakeCount of 0 adds no
    /// steps. A shake still running is completed first, so the camera is back at rest.
    /// </summary>
    public void DoShakeCamera()
    {
        shakeSeq?.Kill(true);
        originalPos = transform.position;
        float stepDuration = duration / shakeCount;

        shakeSeq = DOTween.Sequence();

        for (int i = 0; i < shakeCount; i++)
        {
            // 随机震动方向
            Vector2 shakeOffset = Random.insideUnitCircle.normalized;
            Vector3 shakeTarget = new Vector3(shakeOffset.x, shakeOffset.y, 0f) * strength;

            shakeSeq.Append(transform.DOMove(originalPos + shakeTarget, stepDuration * 0.5f).SetEase(Ease.OutQuad));
            shakeSeq.Append(transform.DOMove(originalPos, stepDuration * 0.5f).SetEase(Ease.InQuad));
        }

        shakeSeq.OnComplete(() => transform.position = originalPos);
    }

    private void Start()
    {
        // Fullscreen modes are left alone; only windowed mode is corrected.
        if(!Screen.fullScreenMode.Equals(FullScreenMode.Windowed)) return;
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;

        ApplyAspectRatio();
    }

    void Update()
    {
        if(!Screen.fullScreenMode.Equals(FullScreenMode.Windowed)) return;
        // Every resize restarts the 0.5 s quiet period, so dragging a window edge applies nothing
        // until the window has been still that long.
        if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
        {
            // 有变化
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            timerSinceLastChange = 0f;
            isChanging = true;
        }

        if (isChanging)
        {
            // Unscaled time keeps the delay running while timeScale is 0.
            timerSinceLastChange += Time.unscaledDeltaTime;

            if (timerSinceLastChange >= changeDelay) // 0.5秒内没变了
            {
                isChanging = false;
                ApplyAspectRatio();
            }
        }
    }

    void ApplyAspectRatio()
    {
        // Grows the shorter side: 1600×800 becomes 1600×900, and 1200×900 becomes 1600×900. An
        // exact 16:9 window falls into the else branch and keeps its size.
        float currentAspect = (float)lastScreenWidth / lastScreenHeight;
        int targetWidth = lastScreenWidth;
        int targetHeight = lastScreenHeight;

        if (currentAspect > targetAspect)
        {
            // 屏幕太宽 → 按宽度算高
            targetHeight = Mathf.RoundToInt(lastScreenWidth / targetAspect);
        }
        else
        {
            // 屏幕太窄 → 按高度算宽
            targetWidth = Mathf.RoundToInt(lastScreenHeight * targetAspect);
        }

        // 设置修正分辨率（保持当前模式）
        Screen.SetResolution(targetWidth, targetHeight, Screen.fullScreenMode);
    }
}
