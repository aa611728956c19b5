/*
 * Backs the in-game dialogue toolbar. Its toggle and button handlers forward to the scene's
 * DialogueUGUI and copy the auto and skip states into UIManager's shared variables. The
 * DialogueUGUI is found by a scene search on first use and then cached; the voice button's
 * RectTransform is cached the same way.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using NodeCanvas.DialogueTrees.UI.Examples;
using UnityEngine;
using UnityEngine.UI;

public class MainGameUI : MonoBehaviour
{
    public Toggle autoModeToggle;
    public Toggle skipModeToggle;
    public Button replayVoiceButton;
    public Button closeButton;
    
    RectTransform _voiceTransform;
    public RectTransform VoiceTransform
    {
        get
        {
            if (_voiceTransform == null)
            {
                _voiceTransform = replayVoiceButton.gameObject.GetComponent<RectTransform>();
            }
            return _voiceTransform;
        }
    }
    
    DialogueUGUI _dialogueUGUI;
    
    protected DialogueUGUI DialogueUGUI
    {
        get
        {
            // The scene-wide search runs only while the cache is empty or its object was
            // destroyed, and it keeps the first instance it finds.
            if (_dialogueUGUI == null)
            {
                _dialogueUGUI = FindObjectOfType<DialogueUGUI>();
            }
            return _dialogueUGUI;
        }
    }
    
    public void UpdateVoicePosition(float position)
    {
        // Moves the voice replay button horizontally and keeps its current y.
        VoiceTransform.anchoredPosition = new Vector2(position,
            VoiceTransform.anchoredPosition.y);
    }
    
    
    public void Open()
    {
        gameObject.SetActive(true);
    }
    
    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnAutoToggleChanged(bool isOn)
    {
        DialogueUGUI.autoMode = isOn;
        UIManager.Instance.sharedVariable.IsAuto = isOn;
    }

    public void OnSkipToggleChanged(bool isOn)
    {
        DialogueUGUI.skipMode = isOn;
        UIManager.Instance.sharedVariable.IsSkip = isOn;
    }

    public void HideMessage()
    {
        // Setting isOn raises each toggle's change event when the value actually changes, so any
        // handler bound to it runs before the window hides.
        autoModeToggle.isOn = false;
        skipModeToggle.isOn = false;
        
        DialogueUGUI.HideMessageWindow();
    }

    public void ReplayVoice()
    {
        DialogueUGUI.ReplayVoice();
    }

    public void HideCloseButton()
    {
        closeButton.gameObject.SetActive(false);
    }
    public void ShowCloseButton()
    {
        closeButton.gameObject.SetActive(true);
    }
}
