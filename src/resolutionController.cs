/*
 * Keeps two toggles, fullscreen and windowed, in step with the display mode. Start sets them from
 * the system save before any listener is attached, so no mode change or save happens then.
 * Afterwards, turning either toggle on applies its mode, writes it to the system save and turns
 * the other toggle off.
 */
using UnityEngine;
using UnityEngine.UI;

public class resolutionController : MonoBehaviour
{
    [Header("Toggles")]
    public Toggle fullScreenToggle;

    public Toggle windowedToggle;

    private void Start()
    {
        // The system save's mode, which the window follows at boot.
        if (!SystemSaveDataController.Instance.IsFullscreen)
        {
            fullScreenToggle.isOn = false;
            windowedToggle.isOn = true;
        }
        else
        {
            fullScreenToggle.isOn = true;
            windowedToggle.isOn = false;
        }
        
        fullScreenToggle.onValueChanged.AddListener(OnFullScreenToggle);
        windowedToggle.onValueChanged.AddListener(OnWindowedToggle);
    }

    private void OnFullScreenToggle(bool isOn)
    {
        // Only the toggle being switched on acts. Turning the other one off from code raises its
        // event with false, which returns at once, so the two handlers don't call each other in a
        // loop.
        if (!isOn) return;
        SetFullScreenMode();
        SaveScreenMode("FullScreen");
        windowedToggle.isOn = false;
        fullScreenToggle.GetComponent<ButtonAnim>().PlayClickAnim();
    }

    private void OnWindowedToggle(bool isOn)
    {
        if (!isOn) return;
        SetWindowedMode();
        SaveScreenMode("Windowed"); 
        fullScreenToggle.isOn = false;
        windowedToggle.GetComponent<ButtonAnim>().PlayClickAnim();
    }
    
    private void SetFullScreenMode()
    {
        int width = Screen.currentResolution.width;
        int height = Screen.currentResolution.height;
        Screen.SetResolution(width, height, true);
        // Fullscreen uses the monitor's current resolution in borderless FullScreenWindow mode.
        Screen.fullScreenMode = FullScreenMode.FullScreenWindow; 
    }

    private void SetWindowedMode()
    {
        // Windowed mode is always 1280 by 720.
        int targetWidth = 1280;
        int targetHeight = 720;
        bool fullScreen = false;  
        Screen.SetResolution(targetWidth, targetHeight, fullScreen);
        Screen.fullScreenMode = FullScreenMode.Windowed; 
    }
    
    private void SaveScreenMode(string mode)
    {
        // Only the exact string FullScreen stores true; any other string stores windowed.
        SystemSaveDataController.Instance.IsFullscreen = mode == "FullScreen";
        SystemSaveDataController.Instance.WriteSystemSaveData();
    }
}
