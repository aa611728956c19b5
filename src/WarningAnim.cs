using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the Start trigger and then reveals targetObject. A space or left click first skips
/// straight to the reveal, and a later press fires Play once.
/// </summary>
public class WarningAnim : MonoBehaviour
{
    public GameObject targetObject;
    public GameObject endGameObject;
    
    private Animator animator;
    private bool hasShownObject = false;
    private bool hasPlayedStart = false;
    private bool hasPlayedPlay = false;

    void Start()
    {
        StartPlay();
    }

    public void StartPlay()
    {
        animator = GetComponent<Animator>();
        
        // Trigger Start animation
        animator.SetTrigger("Start");
        
        // Wait for animation to finish
        StartCoroutine(WaitForAnimationThenShow());
        hasPlayedStart = true;
    }
    
    private void Update()
    {
        // Check for space or click input
        if ((Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)))
        {
            // The first press only reveals. Play can fire only after the reveal, and only once.
            if (!hasShownObject)
            {
                // If object hasn't been shown yet, show it
                ShowTargetImmediately();
            }
            else if (hasShownObject && !hasPlayedPlay)
            {
                // If object is visible, trigger Play animation
                animator.SetTrigger("Play");
                hasPlayedPlay = true;
            }
        }
    }
    
    private IEnumerator WaitForAnimationThenShow()
    {
        // The Animator takes the Start trigger at its next update, so the state is read after it.
        yield return null;
        // This is the time left in the current state's first pass. For example, a 2 s clip at
        // normalizedTime 0.25 waits 1.5 s.
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        
        // If animation hasn't completed its first loop
        float waitTime = stateInfo.length * (1 - stateInfo.normalizedTime);
        
        // Once normalizedTime is past 1 the wait is negative, so the reveal happens at once.
        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
        
        ShowTarget();
    }
    
    private void ShowTarget()
    {
        hasShownObject = true;
        if (targetObject != null)
        {
            targetObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Jumping to normalized time 1 ends StartWarningAnim. The waiting coroutine keeps running and
    /// later calls ShowTarget again, which only re-activates the same object.
    /// </summary>
    private void ShowTargetImmediately()
    {
        // Skip to end of current animation
        animator.Play("StartWarningAnim", 0, 1f);
        
        // Show the object
        ShowTarget();
    }


    public void SetEnd()
    {
        if (endGameObject != null)
        {
            endGameObject.SetActive(true);
        }
    }

    public void EndPlay()
    {
        gameObject.SetActive(false);
    }
}
