using System.Collections;
using DG.Tweening;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Fires a trigger, optionally picks a language-specific trigger name, and can hold the graph until
/// the new state plays out.
/// </summary>
[Category("Animation")]
[Description("Trigger a specific parameter on an Animator. Can optionally wait until the triggered animation finishes. If the target has a Spine skeleton colored gray, it will fade back to white.")]
public class SetAnimatorTrigger : ActionTask
{
    [RequiredField]
    public BBParameter<Animator> targetAnimator;
    [RequiredField]
    public BBParameter<string> triggerName;
    public bool NeedWaitingFor;
    public int layer;
    public bool IsMultipleLanguage;

    private Tweener colorTweener;

    protected override void OnExecute()
    {
        string trigger = triggerName.value;
        // English appends "_ying" and Japanese "_ri"; any other language keeps the base name,
        // which must then exist on the Animator too.
        if (IsMultipleLanguage)
        {
            switch (LanguageLoader.SelectedLanguage)
            {
                case LanguageChoice.en:
                    trigger += "_ying";
                    break;
                case LanguageChoice.ja:
                    trigger += "_ri";
                    break;
            }
        }

        if (targetAnimator.value == null)
        {
            Debug.LogWarning("SetAnimatorTrigger: targetAnimator is null.");
            EndAction(false);
            return;
        }
        if (string.IsNullOrEmpty(trigger))
        {
            Debug.LogWarning("SetAnimatorTrigger: triggerName is null or empty.");
            EndAction(false);
            return;
        }

        GameObject targetObject = targetAnimator.value.gameObject;
        // Activating the object first keeps the Animator running so the trigger and the state
        // query below take effect.
        if (!targetObject.activeInHierarchy)
        {
            targetObject.SetActive(true);
        }

        SkeletonMecanim skeletonMecanim = targetObject.GetComponent<SkeletonMecanim>();
        if (skeletonMecanim != null)
        {
            Color currentColor = skeletonMecanim.Skeleton.GetColor();
            // Exact colour equality, so only a skeleton tinted precisely Color.gray fades back;
            // other tints are left alone.
            if (currentColor == Color.gray)
            {
                FadeSpineToWhite(skeletonMecanim, currentColor, Color.white, 0.2f);
            }
        }

        Animator animator = targetAnimator.value;
        // The state is captured before the trigger so the wait can tell when the transition has
        // actually left it.
        AnimatorStateInfo previousState = animator.GetCurrentAnimatorStateInfo(layer);
        animator.SetTrigger(trigger);
        // Animator speed follows the skip speed and stays at that value after the action ends.
        animator.speed = UIManager.Instance.SkippedSpeed;

        if (NeedWaitingFor)
        {
            StartCoroutine(WaitForAnimationToEnd(animator, previousState));
            return;
        }
        EndAction(true);
    }

    private IEnumerator WaitForAnimationToEnd(Animator animator, AnimatorStateInfo previousState)
    {
        // The Animator takes the trigger at its next update. Then wait while a transition leaves the
        // previous state; once none runs (the state changed or restarted, or nothing took the
        // trigger), wait until the current state reaches normalizedTime 1; a looping state stops
        // this at the end of its first pass.
        yield return null;
        while (animator.GetCurrentAnimatorStateInfo(layer).fullPathHash == previousState.fullPathHash &&
               animator.IsInTransition(layer))
        {
            yield return null;
        }
        while (animator.GetCurrentAnimatorStateInfo(layer).normalizedTime < 1f)
        {
            yield return null;
        }
        EndAction(true);
    }

    /// <summary>
    /// Any earlier fade is killed so two tweens never fight over the colour; alpha is kept from the
    /// skeleton, only RGB moves.
    /// </summary>
    private void FadeSpineToWhite(SkeletonMecanim skeleton, Color fromColor, Color toColor, float duration)
    {
        colorTweener?.Kill();
        colorTweener = DOTween.To(
                () => skeleton.Skeleton.GetColor(),
                c => skeleton.Skeleton.SetColor(c),
                new Color(toColor.r, toColor.g, toColor.b, skeleton.Skeleton.A),
                duration)
            .SetEase(Ease.Linear);
    }

    /// <summary>
    /// Stopping the graph kills the fade so it doesn't keep writing to a skeleton after the task is
    /// gone; an action that ends on its own lets the fade finish.
    /// </summary>
    protected override void OnStop(bool interrupted)
    {
        if (interrupted) colorTweener?.Kill();
    }
}
