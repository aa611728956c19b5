/*
 * Tracks which UI layer is active and routes input to it each frame. Pressing Escape cancels auto
 * and skip playback and toggles the settings menu, but the toggle happens only when no save/load,
 * backlog or yes/no dialogue is open and the scene is not "StartScene". Scrolling up while in the
 * message-window state opens the backlog, unless a panel is open. Each Open method cancels auto
 * and skip first, so playback does not continue behind the panel. The class also scales times by
 * the skip speed while the shared skip flag is set, and records dialogue lines into the backlog.
 */
using System;
using DG.Tweening;
using GameProject;
using LoveStoryProject;
using NodeCanvas.DialogueTrees;
using NodeCanvas.DialogueTrees.UI.Examples;
using spine.Scripts;
using TMPro;
using UnityEngine;


public class UIManager : MonoBehaviour
{
    private static UIManager _instance;
    public Backlog backlog;
    public DataController saveLoad;
    public YesNoDialogue yesNoDialogue;
    public SharedVariable sharedVariable;
    public enum UiStatus
    {
        Default,
        MessageWindow,
        Backlog
    }

    [SerializeField] private SettingController _settingController;
    [SerializeField] protected Config config;

    private UiStatus _status;
    /// <summary>
    /// The vertical scroll delta must exceed this value to count as scrolling up; positive y is
    /// upward.
    /// </summary>
    private float _scrollThreshold = 0.01f;
    
    public static UIManager Instance => _instance;
    /// <summary>
    /// This searches the scene on every access and gives null when no DialogueUGUI exists, which
    /// CancelAutoAndSkip checks before using it.
    /// </summary>
    public DialogueUGUI dialogueUGUI => FindObjectOfType<DialogueUGUI>();

    public float skipSpeed = 20f;
    
    /// <summary>
    /// For example, with skipSpeed 20 a 2-second wait becomes 0.1 seconds while skipping.
    /// </summary>
    public float ToSkippedTime(float time)
    {
        if (sharedVariable.IsSkip)
        {
            return time / skipSpeed;
        }
        else
        {
            return time;
        }
    }
    /// <summary>
    /// This is the multiplier form of ToSkippedTime: 1 normally, skipSpeed while skipping.
    /// </summary>
    public float SkippedSpeed {
        
        get
        {
            if (!sharedVariable.IsSkip)
            {
                return 1;
            }
            return skipSpeed;
            
        }
    
    }
    
    public SettingController SettingController {
        get
        {
            // The serialized reference is used when it is set; otherwise the first
            // SettingController found in the scene is stored and reused.
            if (_settingController == null)
            {
                _settingController = FindObjectOfType<SettingController>();
            }
            return _settingController;
        }
    }

    public Config Config => config;

    public UiStatus Status
    {
        get => _status;
        set => _status = value;
 
    }

    private void Awake()
    {
        // 检查是否已经存在实例  
        if (_instance != null && _instance != this)
        {
            // The newer instance wins: the previous instance's whole GameObject is destroyed and
            // the static reference then points to this one.
            Destroy(_instance.gameObject); // 销毁旧的实例  

        }

        _instance = this; // 设置为唯一实例  
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CancelAutoAndSkip();
            // Auto and skip are cancelled on every Escape press, even when an open panel blocks
            // the menu toggle.
            if (!sharedVariable.SaveLoadOpen && !backlog.IsOpen && !yesNoDialogue.IsOpen )
            {
                
                //判断SceneManager.GetActiveScene().name是不是StartScene
                if (!(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StartScene"))
                {
                    SettingController.ToggleMenu();
                }
                
            }
        }
        switch (this.Status)
        {
            case UiStatus.Default:
                break;
            case UiStatus.MessageWindow:
                // The return exits Update entirely, so scrolling does nothing while any panel is
                // open.
                if(HasUiOpen())return;
                
                if (Input.mouseScrollDelta.y > _scrollThreshold)
                {
                    OpenBacklog();
                    break;
                }
                break;
            case UiStatus.Backlog:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    private void CancelAutoAndSkip()
    {
        if (dialogueUGUI)
        {
            dialogueUGUI.CancelAuto();
            dialogueUGUI.CancelSkip();
        }
    }
    
    //加入Log
    public void AddBacklog(SubtitlesRequestInfo info)
    {
        BacklogData data = new BacklogData();
        data.Name = info.actor.name;
        data.Text = info.statement.text;
        // A line without audio leaves VoiceFileName unset.
        if (info.statement.audio != null)
        {
            data.VoiceFileName = info.statement.audio.name;
        }
        backlog.AddLog(data);
    }

    public BacklogData LastBacklog()
    {
        return backlog.GetLastData();
    }
    
    //Log关闭
    public void OnBacklogClose()
    {
        // Returning to MessageWindow lets a later scroll reopen the backlog.
        Status = UiStatus.MessageWindow;
    }

    public void OpenBacklog()
    {
        CancelAutoAndSkip();
        // This guard keeps repeated scroll input from reopening an already open backlog.
        if (!backlog.IsOpen)
        {
            backlog.Open();
            Status = UiStatus.Backlog;
        }
    }

    public void OpenSetting()
    {
        CancelAutoAndSkip();
        Config.Open();
    }

    public void OpenMenu()
    {
        CancelAutoAndSkip();
        SettingController.Open();
    }

    public void OpenSave()
    {
        CancelAutoAndSkip();
        saveLoad.OpenSave();
    }

    public void OpenLoad()
    {
        CancelAutoAndSkip();
        saveLoad.OpenLoad();
    }
    public bool HasUiOpen()
    {
        if (SettingController.IsOpen || Config.IsOpen || backlog.IsOpen || sharedVariable.SaveLoadOpen || yesNoDialogue.IsOpen)
        {
            return true;
        }
        return false;
    }
}
