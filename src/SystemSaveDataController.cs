/*
 * Keeps the player's global settings and unlock lists in one SystemSaveData record, stored as the
 * file system in the SaveData folder apart from the story save slots. Awake installs the
 * MMSaveLoadManager method, which is global and so also governs the slot files, then reads the
 * record, creating it from defaultData if it is missing. Each read raises OnReadSystemSaveData,
 * whose handler pushes every value back through the property setters so audio, language and window
 * settings take effect. Setters only mark changes, and WriteSystemSaveData writes them later,
 * while AddCg and AddVideo write at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LoveStoryProject;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The Range attributes only limit Inspector sliders; values assigned from code are not clamped.
/// </summary>
[Serializable]
public class SystemSaveData
{
    // 语言设定
    public LanguageChoice langCode;

    // 设置全屏
    public bool isFullscreen;

    // 设置是否跳过已读对话
    public bool isSkipUnread;

    // 是否通关
    public bool isClear;

    // 语音中断类型
    public VoiceStopType voiceStopType;

    // 消息显示速度
    [Range(0, 1)]
    public float messageSpeed = 0.5f;

    [Range(0, 1)]
    public float autoPageWaitSpeed = 0.5f;

    public float autoPageWaitTimeMax = 5;
    public float autoPageWaitTimeMin = 1;

    // 总音量
    [Range(0, 1)]
    public float soundMasterVolume = 1.0f;

    // 背景音乐
    [Range(0, 1)]
    public float bgmVolume = 1.0f;

    // 语音
    [Range(0, 1)]
    public float voiceVolume = 1.0f;

    // 音效
    [Range(0, 1)]
    public float sfxVolume = 1.0f;

    // 窗口模式
    public WindowModeType windowModeType = WindowModeType.Window1080p;
    
    //解锁cg图鉴
    public List<String> cgLabels = new List<string>();
    //解锁视频
    public List<String> videoLabels = new List<String>();
}

/// <summary>
/// Persistent singleton; because AddComponent runs Awake immediately, an instance created through
/// Instance has already read or created the settings file when it is returned.
/// </summary>
public class SystemSaveDataController : MonoBehaviour
{
    /// <summary>
    /// the chosen save method (json, encrypted json, binary, encrypted binary)
    /// </summary>
    [Header("Save settings")]
    [Tooltip("the chosen save method (json, encrypted json, binary, encrypted binary)")]
    public MMSaveLoadManagerMethods SaveLoadMethod = MMSaveLoadManagerMethods.Binary;

    /// <summary>
    /// the key to use to encrypt the file (if needed)
    /// </summary>
    [Tooltip("the key to use to encrypt the file (if needed)")]
    public string EncryptionKey = "ThisIsTheKey";

    /// <summary>
    /// Built by InitializeSaveLoadMethod and also installed globally on MMSaveLoadManager.
    /// </summary>
    protected IMMSaveLoadManagerMethod _saveLoadManagerMethod;
    /// <summary>
    /// Together with folderName this names the settings file; SavePath rebuilds the same location
    /// for existence checks.
    /// </summary>
    protected string fileName = "system";
    public static string folderName = "SaveData";

    /// <summary>
    /// Template written when no file exists. InitSystemSaveData changes this object in place, so
    /// its language and carried-over unlocks stay in it afterwards.
    /// </summary>
    [SerializeField] protected SystemSaveData defaultData;
    private static SystemSaveDataController _instance;
    private SystemSaveData saveData;
    public HistorySaveManager historySaveManager;
    public static SystemSaveDataController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SystemSaveDataController").AddComponent<SystemSaveDataController>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Set by every setter and by the unlock methods, and cleared after a write;
    /// WriteSystemSaveData does nothing while it is false.
    /// </summary>
    private bool hasChange = false;
    /// <summary>
    /// False during Awake's read and true afterwards, so other code can tell whether the loaded
    /// values are final.
    /// </summary>
    private bool isInit;

    public SystemSaveData SaveData
    {
        get => saveData;
    }
    
    public string SavePath
    {
        get
        {
            return MMSaveLoadManager.DetermineSavePath(folderName) + fileName;
        }
    }

    public bool IsInit
    {
        get => isInit;
    }

    // 系统设定档载入的时候触发事件让各个地方更新值
    public static event Action<SystemSaveData> OnReadSystemSaveData;

    /// <summary>
    /// Each setter writes into the in-memory record and sets hasChange; the volume, language,
    /// fullscreen and window setters also apply the value immediately.
    /// </summary>
    public float MessageSpeed
    {
        get => saveData.messageSpeed;
        set
        {
            saveData.messageSpeed = value;
            hasChange = true;
        }
    }

    public float AutoPageWaitSpeed
    {
        get => saveData.autoPageWaitSpeed;
        set
        {
            saveData.autoPageWaitSpeed = value;
            hasChange = true;
        }
    }

    public float SoundMasterVolume
    {
        get => saveData.soundMasterVolume;
        set
        {
            saveData.soundMasterVolume = value;
            AudioSetting.Instance.SetMasterVolume(value);
            hasChange = true;
        }
    }

    public float BgmVolume
    {
        get => saveData.bgmVolume;
        set
        {
            saveData.bgmVolume = value;
            AudioSetting.Instance.SetMusicVolume(value);
            hasChange = true;
        }
    }

    public float VoiceVolume
    {
        get => saveData.voiceVolume;
        set
        {
            saveData.voiceVolume = value;
            AudioSetting.Instance.SetVoiceVolume(value);
            hasChange = true;
        }
    }

    public float SfxVolume
    {
        get => saveData.sfxVolume;
        set
        {
            saveData.sfxVolume = value;
            AudioSetting.Instance.SetSFXVolume(value);
            hasChange = true;
        }
    }

    /// <summary>
    /// Any value other than en or ja falls back to zh for display, while the record keeps the value
    /// that was actually assigned.
    /// </summary>
    public LanguageChoice LangCode
    {
        get => saveData.langCode;
        set
        {
            saveData.langCode = value;

            if (value == LanguageChoice.en)
            {
                LanguageLoader.SelectedLanguage = LanguageChoice.en;
                string code = "en";
                LanguageLoader.Instance.ChangeLanguage(code);
            }
            else if (value == LanguageChoice.ja)
            {
                LanguageLoader.SelectedLanguage = LanguageChoice.ja;
                string code = "ja";
                LanguageLoader.Instance.ChangeLanguage(code);
            }
            else
            {
                LanguageLoader.SelectedLanguage = LanguageChoice.zh;
                string code = "zh";
                LanguageLoader.Instance.ChangeLanguage(code);
            }

            hasChange = true;
        }
    }

    /// <summary>
    /// Passes the stored windowModeType along, so the window mode must already hold its final value
    /// when this is set.
    /// </summary>
    public bool IsFullscreen
    {
        get => saveData.isFullscreen;
        set
        {
            saveData.isFullscreen = value;
            GameWindow.ChangeFullscreen(value, saveData.windowModeType);
            hasChange = true;
        }
    }

    public bool IsSkipUnread
    {
        get => saveData.isSkipUnread;
        set
        {
            saveData.isSkipUnread = value;
            hasChange = true;
        }
    }

    public bool IsClear
    {
        get => saveData.isClear;
        set
        {
            saveData.isClear = value;
            hasChange = true;
        }
    }

    public VoiceStopType VoiceStopType
    {
        get => saveData.voiceStopType;
        set
        {
            saveData.voiceStopType = value;
            hasChange = true;
        }
    }

    public WindowModeType WindowModeType
    {
        get => saveData.windowModeType;
        set
        {
            //window预设值
            saveData.windowModeType = value;
            GameWindow.ChangeWindowMode(value);
            hasChange = true;
        }
    }

    /// <summary>
    /// Encrypted variants receive EncryptionKey. The chosen method is installed globally, so this
    /// must run before any Save or Load through MMSaveLoadManager.
    /// </summary>
    protected virtual void InitializeSaveLoadMethod()
    {
        switch (SaveLoadMethod)
        {
            case MMSaveLoadManagerMethods.Binary:
                _saveLoadManagerMethod = new MMSaveLoadManagerMethodBinary();
                break;
            case MMSaveLoadManagerMethods.BinaryEncrypted:
                _saveLoadManagerMethod = new MMSaveLoadManagerMethodBinaryEncrypted();
                (_saveLoadManagerMethod as MMSaveLoadManagerEncrypter).Key = EncryptionKey;
                break;
            case MMSaveLoadManagerMethods.Json:
                _saveLoadManagerMethod = new MMSaveLoadManagerMethodJson();
                break;
            case MMSaveLoadManagerMethods.JsonEncrypted:
                _saveLoadManagerMethod = new MMSaveLoadManagerMethodJsonEncrypted();
                (_saveLoadManagerMethod as MMSaveLoadManagerEncrypter).Key = EncryptionKey;
                break;
        }

        MMSaveLoadManager.SaveLoadMethod = _saveLoadManagerMethod;
    }

    /// <summary>
    /// The newest instance always takes over and destroys an older one's object. The save method is
    /// installed before reading, because the read goes through MMSaveLoadManager.
    /// </summary>
    protected void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Debug.Log("Destroy old instance of " + GetType()
                .Name);
            Destroy(_instance.gameObject); // 销毁原实例整个物体上的所有组件和脚本
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
       
        // Awake调用了一次，其他控制器会获取不正常值
        isInit = false;
        InitializeSaveLoadMethod();
        ReadSystemSaveData();
        isInit = true;
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so the handler is attached once per enabled period
        // and never fires on a disabled instance.
        OnReadSystemSaveData += OnRead;
    }

    private void OnDisable()
    {
        OnReadSystemSaveData -= OnRead;
    }

    #region PublicMethod

    //读档事件
    private void OnRead(SystemSaveData data)
    {
        //读档重置数值
        MessageSpeed = data.messageSpeed;
        // Assigning through the setters applies each value to the audio, language and window
        // systems, even when data is the current record. It also leaves hasChange true, so the
        // next WriteSystemSaveData rewrites the file.
        AutoPageWaitSpeed = data.autoPageWaitSpeed;
        SoundMasterVolume = data.soundMasterVolume;
        BgmVolume = data.bgmVolume;
        VoiceVolume = data.voiceVolume;
        SfxVolume = data.sfxVolume;
        LangCode = data.langCode;
        IsSkipUnread = data.isSkipUnread;
        VoiceStopType = data.voiceStopType;
        // Set before IsFullscreen because the fullscreen setter reads the stored window mode.
        WindowModeType = data.windowModeType;
        IsFullscreen = data.isFullscreen;
    }

    /// <summary>
    /// 读存档
    /// </summary>
    public void ReadSystemSaveData()
    {
        // A missing file is first created from the defaults, so the load below finds it; the
        // loaded object then replaces saveData and is broadcast.
        if (!File.Exists(SavePath))
        {
            InitSystemSaveData();
        }

        saveData = LoadSystemSaveData(SavePath);
        OnReadSystemSaveData?.Invoke(saveData);
    }

    /// <summary>
    /// 写存档
    /// </summary>
    public void WriteSystemSaveData()
    {
        // Writes only when something changed and clears the flag afterwards, so two calls with no
        // change in between write at most once.
        if (hasChange)
        {
            WriteSystemSaveData(SavePath, saveData);
            hasChange = false;
        }
    }

    /// <summary>
    /// 初始化存档文件
    /// </summary>
    public void InitSystemSaveData()
    {
        //初始化存档文本
        defaultData.langCode = GetDefaultLanguageCode();

        // 生成存档文件
        if (this.SaveData != null)
        {
            // With a record already loaded, the clear flag and any non-empty unlock lists carry
            // over, so a reset keeps progress. The lists are assigned, not copied, so defaultData
            // and that record share them.
            defaultData.isClear = this.SaveData.isClear;
            if (this.SaveData.cgLabels != null && this.SaveData.cgLabels.Count>0)
            {
                Debug.Log("迁移已解锁的 cgLabels");
                defaultData.cgLabels = this.SaveData.cgLabels;
            }
            
            if (this.SaveData.videoLabels != null && this.SaveData.videoLabels.Count>0)
            {
                Debug.Log("迁移已解锁的 videoLabels");
                defaultData.videoLabels = this.SaveData.videoLabels;
            }
        }
        
        // Written straight away, so the language taken from the operating system is on disk before
        // the first read.
        MMSaveLoadManager.Save(defaultData, fileName, folderName);

        Debug.Log("InitSystemSaveData ");
    }

    /// <summary>
    /// 获取默认语言值
    /// </summary>
    /// <returns></returns>
    LanguageChoice GetDefaultLanguageCode()
    {
        // Any Chinese system language maps to zh and everything else, Japanese included, to en; ja
        // is reached only when the player chooses it.
        SystemLanguage language = Application.systemLanguage;

        if (language is SystemLanguage.Chinese or SystemLanguage.ChineseSimplified or SystemLanguage.ChineseTraditional)
        {
            Debug.Log($"DefaultLanguageCode: {language} set LanguageChoice to zh.");
            return LanguageChoice.zh;
        }
        else
        {
            Debug.Log($"DefaultLanguageCode: {language} set LanguageChoice to en.");
            return LanguageChoice.en;
        }
    }

    /// <summary>
    ///  重置
    /// </summary>
    public void ResetDefaults()
    {
        // Rewrites the file from the defaults, keeping the unlocks and clear flag, then reads it
        // back, which fires OnReadSystemSaveData so the restored values are applied.
        InitSystemSaveData();
        ReadSystemSaveData();
    }

    #endregion

    #region PrivateMethod

    /// <summary>
    /// 私有静态方法，读取系统设定档
    /// </summary>
    /// <param name="savePath"></param>
    /// <returns></returns>
    SystemSaveData LoadSystemSaveData(string savePath)
    {
        // savePath is only checked for existence, and the load itself uses fileName and
        // folderName. A missing file yields a fresh SystemSaveData with field defaults, not
        // defaultData.
        if (!File.Exists(savePath))
        {
            Debug.LogError("SystemSaveData not exist.");
            return new SystemSaveData();
        }

        return (SystemSaveData)MMSaveLoadManager.Load(typeof(SystemSaveData), fileName, folderName);
    }

    /// <summary>
    /// 保存系统设定
    /// </summary>
    /// <param name="savePath"></param>
    /// <param name="newData"></param>
    void WriteSystemSaveData(string savePath, SystemSaveData newData)
    {
        // savePath is not used; the location comes from fileName and folderName.
        MMSaveLoadManager.Save(newData, fileName, folderName);
    }

    public bool CheckRead(string historyKey)
    {
        // Needs historySaveManager to be assigned.
        return historySaveManager.CheckRead(historyKey);
    }

    public bool CheckCg(string cgKey)
    {
        // A null list is replaced with an empty one first, which also lets AddCg append after this
        // check.
        if (this.SaveData.cgLabels == null)
        {
            this.SaveData.cgLabels = new List<String>();
        }
       return this.SaveData.cgLabels.Contains(cgKey);
    }
    
    public bool CheckVideo(string key)
    {
        if (this.SaveData.videoLabels == null)
        {
            this.SaveData.videoLabels = new List<String>();
        }
        return this.SaveData.videoLabels.Contains(key);
    }
    
    public void AddCg(string cgKey)
    {
        // Empty keys and duplicates are ignored, so each label is stored once; calling AddCg twice
        // with the same key writes the file only the first time.
        if (String.IsNullOrEmpty(cgKey))
        {
            return;
        }
        
        if (CheckCg(cgKey))
        {
            return;
        }
        
        this.SaveData.cgLabels.Add(cgKey);
        Debug.Log("UnlockCg: "+cgKey);
        //保存记录变更
        hasChange = true;
        //直接写入记录
        WriteSystemSaveData();
    }
    
    public void AddVideo(string key)
    {
        // Mirrors AddCg for video labels: empty keys and labels already present return early, and
        // a new label is written to the file at once.
        if (String.IsNullOrEmpty(key))
        {
            return;
        }
        
        if (CheckVideo(key))
        {
            return;
        }
        
        this.SaveData.videoLabels.Add(key);
        Debug.Log("UnlockVideo: "+key);
        //保存记录变更
        hasChange = true;
        //直接写入记录
        WriteSystemSaveData();
    }
    #endregion
}
