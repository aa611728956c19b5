/*
 * Opens and closes an animated menu panel. Opening first captures a 694 by 390 screenshot and
 * hands it to any SaveDataController in the scene; only then does it activate the menu and fire
 * the FadeIn trigger. Closing fires FadeOut straight away. isAnimationPlaying blocks ToggleMenu
 * until OnAnimationEnd or PlayEnd is called.
 */
using DefaultNamespace;
using MoreMountains.Tools;
using UnityEngine;

public class SettingController : MonoBehaviour
{
    public Animator anim;
    public GameObject Menu;
    public bool IsOpen;
    
    private bool isAnimationPlaying = false;
    
    private readonly string fadeInTrigger = "FadeIn";
    private readonly string fadeOutTrigger = "FadeOut";

    public static bool CanUse= true;
    
    public void ToggleMenu()
    {
        if (!CanUse)
            return;
        
        if (isAnimationPlaying)
            return;

        // The open state is read from whether this object is active, not from IsOpen.
        if (gameObject.activeInHierarchy)
            Close();
        else
            Open();
    }
    
    public void Open()
    {
        IsOpen = true;
        isAnimationPlaying = true;
        MMSingleton<ScreenshotTool>.Instance.CaptureScreenshot(694, 390,OnScreenshotCaptured);
    }
    
    private void OnScreenshotCaptured(Texture2D tex)
    {
        var saveDataController = FindObjectOfType<SaveDataController>();
        // With no SaveDataController in the scene, the screenshot is dropped and the menu still
        // opens.
        saveDataController?.UpdateScreenshot(tex);
        OnScreenshotCompleted();  
    }

    public void Close()
    {
        IsOpen = false;
        isAnimationPlaying = true;
        OnScreenshotCompleted();  
    }
    
    public void OnAnimationEnd()
    {
        isAnimationPlaying = false;
    }
    
    private void OnScreenshotCompleted()
    {
        var trigger = fadeInTrigger;

        if (IsOpen)
        {
            Menu.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            trigger = fadeOutTrigger;
        }

        anim.SetTrigger(trigger);
    }

    /// <summary>
    /// Deactivates the panel and clears the busy flag, but leaves Menu active.
    /// </summary>
    public void PlayEnd()
    {
        gameObject.SetActive(false);
        IsOpen = false;
        OnAnimationEnd();
    }

    private void CloseMenuImmediately()
    {
        Menu.SetActive(false);
        gameObject.SetActive(false);
        IsOpen = false;
    }

    public void OpenSettings()
    {
        // Starts the close animation, then opens UIManager's settings screen.
        Close();
        UIManager.Instance.OpenSetting();
    }

}
