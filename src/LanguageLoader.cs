/*
 * Keeps one persistent instance that picks the game locale from the saved "language" preference
 * or, failing that, from the system language. It then copies the StringLanguage table into the
 * static LocalizedTexts for GetText and refreshes all OnLangaugeHanddle components after every
 * table load. After each scene load it rebuilds onChangeLanguageHanddle from the DialogueActor
 * objects under SaveParent and fires it outside GameScene, ClearScene and StartScene. loaded
 * reports true only after Init finishes, and scene-load refreshes wait for that.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NodeCanvas.DialogueTrees;
using RPGTalk.Saves;
using tool;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

public class LanguageLoader : MonoBehaviour
{
    [SerializeField]
    private string tableName = "StringLanguage";

    [SerializeField]
    private string assetTableName = "StringLanguage2";
    // 存储所有加载的语言文本
    public static Dictionary<string, string> LocalizedTexts = new Dictionary<string, string>();
    public static LanguageChoice SelectedLanguage;
    // 单例实例
    public static LanguageLoader Instance { get; private set; }
    
    public static System.Action onChangeLanguageHanddle;

    private static  bool _loaded = false;

    private void Awake()
    {
        // A second loader, such as one placed in a scene loaded later, destroys its own object and
        // never subscribes.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // 监听场景加载事件
             SceneManager.sceneLoaded += OnSceneLoaded;
        }
        
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Cleared first so that actors from the previous scene are dropped before this scene's
        // actors are added.
        onChangeLanguageHanddle = null;
         string Name= SceneManager.GetActiveScene().name;
        // Until the first Init completes, scene loads neither register actors nor fire the
        // callback.
        if (_loaded)
        {
            RegisterAllDialogueActors();
            // 如果有当前语言，重新应用以刷新本地化内容
            if (!Name.Equals("GameScene") && !Name.Equals("ClearScene") && !Name.Equals("StartScene"))
            {
                if (null != onChangeLanguageHanddle)
                {
                    onChangeLanguageHanddle.Invoke();
                }
            }
          
        }
       
    }
    private void OnDestroy()
    {
        // 取消监听
        if (Instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }
    /// <summary>
    /// 启动游戏时自动加载语言（用于 PlayerPrefs 设置过）
    /// </summary>
    private async void Start()
    {
        // Because Start is async void, the first frames can run with loaded still false and
        // GetText returning missing markers.
        await Init();
    }
    
    public static bool loaded
    {
        get
        {
            return _loaded;
        }
    }
    /// <summary>
    /// The locale is applied before the table is fetched, so the table comes back in the chosen
    /// language.
    /// </summary>
    public async Task Init()
    {
        await SetLocaleByPlayerPreference();
        await LoadLocalizationTable();
        _loaded = true ;
    }

    /// <summary>
    /// 从 PlayerPrefs 设置语言环境（Locale）
    /// </summary>
    private async Task SetLocaleByPlayerPreference()
    {
        // 获取系统语言
        SystemLanguage sysLang = Application.systemLanguage;

        // 根据系统语言设置默认语言
        string defaultLangCode;
        switch (sysLang)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                defaultLangCode = "zh";
                break;
            case SystemLanguage.Japanese:
                defaultLangCode = "ja";
                break;
            default:
                defaultLangCode = "en";
                break;
        }

        // 从 PlayerPrefs 获取语言，若没有则使用系统默认语言
        string langCode = PlayerPrefs.GetString("language", defaultLangCode);
        Debug.Log(langCode);

        // 应用语言本地化
        await ApplyLocale(langCode);
    }

    /// <summary>
    /// 改变语言并刷新 Localization 表
    /// </summary>
    /// <param name="languageCode">语言代码，如 "zh", "en", "ja"</param>
    public async void ChangeLanguage(string languageCode)
    {
        // Saved first, so the next start-up picks this language.
        PlayerPrefs.SetString("language", languageCode);
        PlayerPrefs.Save();

        await ApplyLocale(languageCode);
        await LoadLocalizationTable();


        // The callback runs after the new table is cached, so handlers already read the new texts.
        if (null != onChangeLanguageHanddle)
        {
            onChangeLanguageHanddle?.Invoke();
        }

        Debug.Log("语言已切换为：" + languageCode);
    }

    /// <summary>
    /// 应用语言环境配置
    /// </summary>
    /// <param name="languageCode">语言代码</param>
    private async Task ApplyLocale(string languageCode)
    {
        var locales = LocalizationSettings.AvailableLocales.Locales;

        foreach (var locale in locales)
        {
            // A code with no matching locale leaves both SelectedLocale and SelectedLanguage
            // unchanged; a matched code other than "zh" or "ja" maps to en.
            if (locale.Identifier.Code == languageCode)
            {
                LocalizationSettings.SelectedLocale = locale;
                switch (languageCode)
                {
                    case "zh":
                        SelectedLanguage=LanguageChoice.zh;
                        break;
                    case "ja":
                        SelectedLanguage=LanguageChoice.ja;
                        break;
                    default:
                        SelectedLanguage=LanguageChoice.en;
                        break;
                }

                break;
            }
        }

        // Waits for the localization system to finish initialising after the change.
        await LocalizationSettings.InitializationOperation.Task;
    }

    /// <summary>
    /// 加载当前语言下的 StringTable 并缓存到字典
    /// </summary>
    private async Task LoadLocalizationTable()
    {
        // 加载 StringTable 表

        var tableLoadingOperation = LocalizationSettings.StringDatabase.GetTableAsync(tableName);

        await tableLoadingOperation.Task;

        StringTable stringTable = tableLoadingOperation.Result;

        // On failure the previous texts stay cached and no component is refreshed.
        if (stringTable == null)
        {
            Debug.LogError("无法加载语言表: " + tableName);
            return;
        }

        LocalizedTexts.Clear();
        // The dictionary is cleared and refilled; for a key listed twice, the first value is kept.
        foreach (var entry in stringTable.Values)
        {
            // key: 本地化条目名, Value: 当前语言下的字符串
            if (!LocalizedTexts.ContainsKey(entry.Key))
                LocalizedTexts.Add(entry.Key, entry.LocalizedValue);
        }

        Debug.Log($"语言表加载完成：{LocalizationSettings.SelectedLocale.Identifier.Code}，共 {LocalizedTexts.Count} 条");


        // Passing true includes inactive objects, so hidden UI is already correct when it is
        // shown.
        foreach (OnLangaugeHanddle item in FindObjectsOfType<OnLangaugeHanddle>(true))
        {
            item.OnChangeLangaugeHanddle();
        }
    }

    /// <summary>
    /// 获取本地化文字
    /// </summary>
    public static string GetText(string key)
    {
        if (LocalizedTexts.TryGetValue(key, out var value))
            return value;
        // An unknown key, or any key before the first load, gives a visible marker such as
        // "[Missing:Title]".
        return $"[Missing:{key}]";
    }
    
    
    // 查找场景中带有SaveParent标签的对象
    private void RegisterAllDialogueActors()
    {
        GameObject saveParent = GameObject.FindWithTag("SaveParent");
        if (saveParent == null)
        {
            Debug.LogWarning("未找到标签为 SaveParent 的对象");
            return;
        }

        // Only objects on the save-data layer under SaveParent are searched.
        GameObject[] gameObjecs = Finder.FindWithLayer(saveParent.transform, SaveDataController.SaveDataLayer);
        
        List<DialogueActor> findDialogueActors = new List<DialogueActor>();
        for (int i = 0; i < gameObjecs.Length; i++)
        {
            if (gameObjecs[i].TryGetComponent(out DialogueActor dialogueActor))
            {
                Debug.Log(dialogueActor.name);
                findDialogueActors.Add(dialogueActor);
            }
        }
        
        foreach (var actor in findDialogueActors)
        {
            // Each actor's OnChangeLanguageTo joins the multicast delegate, which OnSceneLoaded
            // then invokes.
            onChangeLanguageHanddle += actor.OnChangeLanguageTo;
        }

        Debug.Log($"注册了 {findDialogueActors.Count} 个 DialogueActor 语言切换回调");
    }
}
