/*
 * Shows and hides CG objects one at a time, tracking the shown one in CgCurrent. The transition
 * paths spawn a BlackCanvas prefab whose BlackJump raises onFadeMiddle; at that point the current
 * CG is hidden and the new one activated. The NoFade paths swap immediately. The fade paths tween
 * the alpha of the CG's first Image with DOTween, over a duration converted by
 * UIManager.ToSkippedTime. "CG1" and "CG2" select the Cg1 and Cg2 fields, while integer indexes
 * select from CgGroup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CgController : MonoBehaviour
{
    /// <summary>
    /// Holds the last CG shown by a load method. Hiding that CG does not clear this field, so a
    /// later CheckCgCurrent deactivates the same object again.
    /// </summary>
    private GameObject CgCurrent;
    public GameObject Cg1; //课代表Cg
    public GameObject Cg2; //游戏直播Cg

    /// <summary>
    /// Every int-based load and fade method indexes this array directly, so an out-of-range index
    /// throws.
    /// </summary>
    public GameObject[] CgGroup;

    public void LoadCg1()
    {
        LoadCgProgress("CG1");
    }

    /// <summary>
    /// Load CG from CgGroup by index.
    /// </summary>
    public void LoadCgWithIndex(int index)
    {
        LoadCgProgress(index);
    }

    /// <summary>
    /// Load CG from CgGroup by index without fade.
    /// </summary>
    public void LoadCgWithIndexNoFade(int index)
    {
        loadCg(index);
    }

    /// <summary>
    /// Load CG with fade-in animation and custom duration.
    /// </summary>
    public void LoadCgWithIndexFadeIn(int index, float duration)
    {
        loadCgWithFade(index, duration);
    }

    public void LoadCg2()
    {
        LoadCgProgress("CG2");
    }

    public void LoadCg2NoFade()
    {
        // Unlike LoadCg2, this reads CgGroup[1] rather than the Cg2 field.
        loadCg(1);
    }

    public void CGEnd()
    {
        GameObject obj = Instantiate(ResourcesController.LoadPrefab("BlackCanvas"));
        BlackJump blackJump = obj.GetComponentInChildren<BlackJump>();
        // Only hides the current CG, and does so at the middle of the BlackJump transition.
        blackJump.onFadeMiddle += CheckCgCurrent;
        blackJump.BlackJumpTo();
    }

    public void CGEndNoFade()
    {
        CheckCgCurrent();
    }

    /// <summary>
    /// End CG with fade-out animation and custom duration.
    /// </summary>
    public void CGEndFadeOut(float duration)
    {
        FadeOutCurrentCg(duration);
    }

    /// <summary>
    /// End CG by index with fade-out animation.
    /// </summary>
    public void CGEndWithIndexFadeOut(int index, float duration)
    {
        FadeOutCg(index, duration);
    }

    private void LoadCgProgress(string CgName)
    {
        GameObject obj = Instantiate(ResourcesController.LoadPrefab("BlackCanvas"));
        BlackJump blackJump = obj.GetComponentInChildren<BlackJump>();
        // Handlers run in the order they were added, so the old CG is hidden before the new one is
        // shown. A name other than CG1 or CG2 only hides.
        blackJump.onFadeMiddle += CheckCgCurrent;

        blackJump.onFadeMiddle += delegate { loadCg(CgName); return; };
        blackJump.BlackJumpTo();

    }

    private void LoadCgProgress(int index)
    {
        GameObject obj = Instantiate(ResourcesController.LoadPrefab("BlackCanvas"));
        BlackJump blackJump = obj.GetComponentInChildren<BlackJump>();
        // Same sequence as the string version, but the CG comes from CgGroup by index.
        blackJump.onFadeMiddle += CheckCgCurrent;

        blackJump.onFadeMiddle += delegate { loadCg(index); return; };
        blackJump.BlackJumpTo();
    }

    private void loadCg(int index)
    {
        // Hiding runs before showing, so reloading the index already shown still leaves it active.
        CheckCgCurrent();
        CgGroup[index].SetActive(true);
        CgCurrent = CgGroup[index];
    }

    private void loadCgWithFade(int index, float duration = 0.3f)
    {
        // 检查第一个子物体是否有Image组件
        Image cgImage = CgGroup[index].GetComponentInChildren<Image>();
        if (cgImage == null)
        {
            Debug.LogError("Can not find Image in Cg.");
            return;
        }

        // The duration defaults to 0.3 s before conversion.
        float skippedDuration = UIManager.Instance.ToSkippedTime(duration);

        // 先将透明度设置为0
        cgImage.color = new Color(cgImage.color.r, cgImage.color.g, cgImage.color.b, 0);

        // Alpha was zeroed before activation, so the CG's first visible frame starts transparent
        // and the tween raises it to 1.
        CheckCgCurrent();
        // 激活CG
        CgGroup[index].SetActive(true);

        // 使用DOTween淡入，设置动画曲线
        cgImage.DOFade(1f, skippedDuration).SetEase(Ease.Linear);

        // CgCurrent is updated immediately, while the fade is still running.
        CgCurrent = CgGroup[index];
    }

    private void loadCg(string CgName)
    {
        // Names are matched exactly, and any other name leaves CgCurrent unchanged.
        if (CgName == "CG1")
        {
            Cg1.gameObject.SetActive(true);
            CgCurrent = Cg1;
            return;
        }

        if (CgName == "CG2")
        {
            Cg2.gameObject.SetActive(true);
            CgCurrent = Cg2;
            return;
        }
    }

    private void CheckCgCurrent()
    {
        // Only deactivates the object; CgCurrent still points to it afterwards.
        if (CgCurrent != null)
        {
            CgCurrent.gameObject.SetActive(false);
        }
    }

    private void FadeOutCurrentCg(float duration = 0.3f)
    {
        GameObject cg = CgCurrent;
        // With no current CG, nothing is faded.
        if (CgCurrent != null)
        {
            // 获取CG的Image组件
            Image cgImage = CgCurrent.GetComponentInChildren<Image>();
            float skippedDuration = UIManager.Instance.ToSkippedTime(duration);

            // The CG faded here is hidden, even if another was loaded meanwhile, and made opaque
            // again for loadCg, which does not touch alpha.
            cgImage.DOFade(0f, skippedDuration)
                .SetEase(Ease.Linear) // 线性曲线
                .OnComplete(() =>
                {
                    // 动画完成后禁用CG对象
                    cg.SetActive(false);
                    cgImage.color = new Color(cgImage.color.r, cgImage.color.g, cgImage.color.b, 1);
                });
        }
    }

    private void FadeOutCg(int index, float duration = 0.3f)
    {
        // The null check covers an unassigned slot; an index outside the array throws at this
        // read.
        GameObject cgObj = CgGroup[index];
        if (cgObj != null)
        {
            // 获取CG的Image组件
            Image cgImage = cgObj.GetComponentInChildren<Image>();
            float skippedDuration = UIManager.Instance.ToSkippedTime(duration);

            cgImage.DOFade(0f, skippedDuration)
                .SetEase(Ease.Linear) // 线性曲线
                .OnComplete(() =>
                {
                    // 动画完成后禁用CG对象
                    CgGroup[index].SetActive(false);
                    // Restoring alpha to 1 lets a later loadCg, which never sets alpha, show this
                    // CG opaque.
                    cgImage.color = new Color(cgImage.color.r, cgImage.color.g, cgImage.color.b, 1);
                });
        }
        else
        {
            Debug.LogError($"FadeOutCg: Can not find Cg with index {index}.");
        }
    }
}
