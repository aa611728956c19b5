/*
 * Captures and restores a snapshot of a story session: the active scene, the dialogue graph and
 * its blackboard, the playing music, SFX and voice, the last backlog line, a screenshot, and
 * per-object state for every save-layer object under the SaveParent-tagged transform. Save
 * refreshes the singleton's references, fills a SaveData, writes the screenshot beside the save
 * path as a PNG and hands the record to MMSaveLoadManager under the SaveData folder. Load reads
 * the same record by dataName. It restores the blackboard and graph first, then audio and objects
 * matched by name, and only then jumps to the saved node and refreshes the dialogue UI.
 */
using System.Collections.Generic;
using System.IO;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using LoveStoryProject;
using System;
using NodeCanvas.Tasks.Actions;
using UnityEngine.Video;

/// <summary>
/// Holds a Color as four plain floats in a type marked Serializable, so GameObjectState can carry
/// it inside the save record; ToColor rebuilds the same value, e.g. (1, 0.5, 0, 1) comes back as
/// (1, 0.5, 0, 1).
/// </summary>
[System.Serializable]
public struct SerializableColor
{
    public float r, g, b, a;
    public SerializableColor(Color color)
    {
        r = color.r;
        g = color.g;
        b = color.b;
        a = color.a;
    }
    public Color ToColor()
    {
        return new Color(r, g, b, a);
    }
}

/// <summary>
/// One save slot's record. The audio name fields stay null when the matching source was not playing
/// at save time, and Load treats null or empty as nothing to restore; ScreenshotData holds only the
/// PNG file name, never image bytes.
/// </summary>
[Serializable]
public class SaveData
{
    public string SceneName;
    public string dialogueTreeStateJSON;
    public string blackboardJSON;
    public string date;
    public string currentNodeName;
    public bool dialogueIsRunning;
    public string SaveAudioName;
    public string SaveSFXName;
    public string SaveVoiceName;
    public bool SFXLoop;
    /// <summary>
    /// Copied from BackgroundDayTime.dayset only when a tracked object carries BackgroundDayTime;
    /// otherwise it keeps the type's default value.
    /// </summary>
    public DayTimeSet daytime;

    public string ScreenshotData; //截图数据
    public string SaveFadeText;

    public string characterName;
    public string characterText;

    /// <summary>
    /// One entry per non-null tracked object, in trackedObjects order. Load matches entries to
    /// scene objects by exact name, so two objects sharing a name both receive every entry with
    /// that name, and the last matching entry wins.
    /// </summary>
    public List<GameObjectState> sceneObjectStates = new List<GameObjectState>();
}

[Serializable]
public class GameObjectState// 用于在存档数据里保存每一个物体的数据
{
    public string objectName;
    public bool isActive;
    public string animatorStateName;

    public string actorName;         // DialogueActor 的名字
    public SerializableColor actorColor;

    public float AnimData = 0;

    /// <summary>
    /// Used for the log line in Save; AnimData is not included in the text.
    /// </summary>
    public override string ToString()
    {
        return $"GameObjectState:\n" +
               $"  objectName: {objectName}\n" +
               $"  isActive: {isActive}\n" +
               $"  animatorStateName: {animatorStateName}\n" +
               $"  actorName: {actorName}\n" +
               $"  actorColor: RGBA({actorColor.r:F2}, {actorColor.g:F2}, {actorColor.b:F2}, {actorColor.a:F2})";
    }
}


/// <summary>
/// Scene component holding the current dialogue controller, blackboard, tracked objects and latest
/// screenshot. The static Save and Load take the data to work on as arguments, while Save also
/// refreshes the singleton and reads its screenshot.
/// </summary>
public class SaveDataController : MonoBehaviour
{
    /// <summary>
    /// Folder name given to MMSaveLoadManager for both writing and reading slot records; GetPath
    /// builds full paths inside the same folder.
    /// </summary>
    private const string savePath1 = "SaveData";

    public DialogueTreeController dialogueController;   //对话树管理对象
    // 当前对话树数据（包括对话树的状态，比如节点位置，参数设置，组件设置等）
    public Blackboard blackboard;                       //Blackboard数据 （包含变量设置，比如EndChapter，SubFlag，PlayTime）
    /// <summary>
    /// Set by UpdateScreenshot and encoded to PNG by Save, so a screenshot must be supplied before
    /// Save runs.
    /// </summary>
    private Texture2D _screenshot;

    /// <summary>
    /// Rebuilt from scratch by every InitSaveObject call, so it always reflects the last scan
    /// rather than accumulating entries.
    /// </summary>
    public List<GameObject> trackedObjects = new List<GameObject>();        //带有存档物体，被场景根据layer统一管理

    #region 单例保证唯一性
    
    private static SaveDataController _instance;
    /// <summary>
    /// Returns the cached instance, else the first SaveDataController found in the scene, else
    /// creates a persistent object; AddComponent runs Awake at once, so a created instance has
    /// already scanned the scene when it is returned.
    /// </summary>
    public static SaveDataController Instance
    {
        get
        {
            if (_instance == null)
            {
                // 尝试在场景中查找已存在的实例
                _instance = FindObjectOfType<SaveDataController>();

                // 如果场景中没有，则创建新的游戏对象并添加脚本
                if (_instance == null)
                {
                    GameObject newObj = new GameObject("SaveDataController");
                    _instance = newObj.AddComponent<SaveDataController>();
                    DontDestroyOnLoad(newObj);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The most recently awakened controller always takes over: an older instance's whole
    /// GameObject is destroyed, then this one gathers the scene references.
    /// </summary>
    void Awake()
    {
        // 如果实例已存在且不是当前物体，则销毁当前物体
        if (_instance != null && _instance != this)
        {
            if(_instance.gameObject!=null)
                Destroy(_instance.gameObject);
        }
      
        _instance = this;
        InitSaveObject();
    }

    #endregion    
    
    /// <summary>
    /// The same mask is used when collecting objects to save and when collecting candidates to
    /// restore, so both sides work on the same kind of objects.
    /// </summary>
    private static LayerMask saveDataLayer = 6; // 存档数据层
    public static LayerMask SaveDataLayer
    {
        get => saveDataLayer;
    }

    /// <summary>
    /// Takes the DialogueTreeController and Blackboard from the DialogueChapter-tagged object,
    /// where both stay null if the tag or components are absent. It then replaces trackedObjects
    /// with the save-layer objects under the SaveParent-tagged transform, so that tag must exist in
    /// the scene.
    /// </summary>
    void InitSaveObject()
    {
        //获取对话树组件 
        var tree = GameObject.FindWithTag("DialogueChapter"); 
        dialogueController = tree?.GetComponent<DialogueTreeController>();
        //获取 Blackboard 数据
        blackboard=dialogueController?.GetComponent<Blackboard>();
        Debug.Log(string.Format("InitSaveObject: {0}", blackboard));
        //查找场景物体
        GameObject[] objectsWithLayer = tool.Finder.FindWithLayer(GameObject.FindWithTag("SaveParent").transform, saveDataLayer);
        // Clearing first keeps repeated calls from listing the same object twice.
        trackedObjects.Clear();
        foreach (GameObject obj in objectsWithLayer)
        {
            trackedObjects.Add(obj);
        }
    }
    
    //更新截图
    public void UpdateScreenshot(Texture2D screenshot)
    {
        _screenshot=screenshot; 
    }
    
    //获得存档路径
    public static string GetPath(string saveFileName)
    {
        // The file name is appended to the folder path as is, with no separator added.
        var DataFolderName = MMSaveLoadManager.DetermineSavePath(savePath1);
        return DataFolderName + saveFileName;
    }
    
    #region  存档数据逻辑
    /// <summary>
    /// Instance.InitSaveObject runs first and refreshes the singleton's own fields, but the
    /// serialized data comes from the passed arguments. dataName is both the MMSaveLoadManager file
    /// name and the blackboard save key, while SavePath only decides where the screenshot PNG goes
    /// and what is logged.
    /// </summary>
    public static void Save(string SavePath, DialogueTreeController dialogueController, Blackboard blackboard,
        List<GameObject> trackedObjects, string dataName)
    {
        //尝试监测对话树状态是否存储下来! 
        if(Instance!=null)
        Instance.InitSaveObject();
        //初始化存档数据文件
        SaveData saveData = new SaveData();
        saveData.SceneName = SceneManager.GetActiveScene().name;
        saveData.date = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        // Each audio name is stored only while its source is playing, so a paused or finished
        // track is saved as absent and Load will not start it again.
        if (GameAudioController.Instance.TheAudio.isPlaying)
        {
            saveData.SaveAudioName = GameAudioController.Instance.GetMusicName();
        }

        if (GameAudioController.Instance.SFXAudio.isPlaying)
        {
            saveData.SaveSFXName = GameAudioController.Instance.GetSFXame();
            saveData.SFXLoop=GameAudioController.Instance.SFXIsLoop();
        }

        if (GameAudioController.Instance.VoiceAudio.isPlaying)
        {
            saveData.SaveVoiceName = GameAudioController.Instance.GetVoiceName();
        }

        if (dialogueController != null)
        {
            //对话树
            var treeGraph = dialogueController.graph;
            
            // Serialize fills this list with Unity object references, but only the returned JSON
            // text is kept in the record.
            List<UnityEngine.Object> objectReferences = new List<UnityEngine.Object>();
            saveData.dialogueTreeStateJSON = treeGraph.Serialize(objectReferences);
        
            // Stored separately from the graph JSON so Load can jump to this node after the graph
            // is restored.
            saveData.currentNodeName = SaveCurrentNode(dialogueController);
            saveData.dialogueIsRunning = dialogueController.isRunning;
        }

        // With a backlog entry, null or empty name and text become empty strings; with no entry
        // both fields stay null, and Load passes them on either way.
        var lastBacklog = UIManager.Instance.LastBacklog();
        if (lastBacklog != null)
        {
            //名称
            if (string.IsNullOrEmpty(lastBacklog.Name))
            {
                saveData.characterName = "";
            }
            else
            {
                saveData.characterName = lastBacklog.Name;
            }

            //文字内容
            if (string.IsNullOrEmpty(lastBacklog.Text))
            {
                saveData.characterText = "";
            }
            else
            {
                saveData.characterText = lastBacklog.Text;
            }
        }

        if (blackboard != null)
        {
            //变量信息
            saveData.blackboardJSON = SerializeFullBlackboard(blackboard, dataName);
        }

        foreach (GameObject obj2 in trackedObjects)
        {
            // Destroyed or missing entries compare equal to null and are skipped with a log
            // instead of ending the save.
            if (obj2 == null)
            {
                Debug.Log("trackedObjects null");
                continue;
            }
            string actorName=""; //名称
            Color actorColor = Color.white; //颜色
            // Objects without DialogueActor keep an empty name and white, and Load then skips
            // actor restoration for them.
            if(obj2.TryGetComponent<DialogueActor>(out DialogueActor actor))
            {
                actorName = actor.name;
                actorColor= actor.dialogueColor;
            }
            // 保存修改日光数据和淡入淡出的数据
            if(obj2.TryGetComponent<BackgroundDayTime>(out BackgroundDayTime cavansChangeColor))
            {   
                saveData.daytime=BackgroundDayTime.dayset;
                Debug.Log(string.Format("SaveData daytime {0}",saveData.daytime));
            }

            // There is a single SaveFadeText field, so when several tracked objects carry
            // FadeTextAction the last one in list order wins.
            if(obj2.TryGetComponent<FadeTextAction>(out FadeTextAction fadeTextAction))
            {   
                saveData.SaveFadeText=fadeTextAction.MultipleLanguageShow;
            }
            
            GameObjectState state = new GameObjectState
            {
                objectName = obj2.name,
                isActive = obj2.activeSelf,
                animatorStateName = GetAnimatorState(obj2),
                actorName = actorName,
                actorColor=new SerializableColor(actorColor),
                AnimData=GetAnimatorData(obj2),
                
            };
            Debug.Log("已保存物体 state: " + state.ToString());
            saveData.sceneObjectStates.Add(state);
        }

        FileInfo file = new FileInfo(SavePath); //这个是目标路径
        // The PNG goes to SavePath plus .png, while the record keeps only the file name plus .png,
        // e.g. a SavePath ending in slot1 gives slot1.png.
        saveData.ScreenshotData =file.Name+".png"; //保存截图
        byte[] data = Instance._screenshot.EncodeToPNG(); // 将截图保存为PNG格式
        if (data != null)
        {
            File.WriteAllBytes(SavePath+".png", data); // 保存到文件
        }
        
        //真正的游戏信息保存
        MMSaveLoadManager.Save(saveData, dataName,savePath1);
        Debug.Log("Game saved to: " + SavePath);
    }

    public static void DeleteSave(string filePath, string dataName)
    {
        // The record is found by dataName; filePath only appears in the log.
        MMSaveLoadManager.DeleteSave(dataName, savePath1);
        Debug.Log("Delete save data " + filePath);
    }

    public static string SerializeFullBlackboard(Blackboard blackboard, string key)
    {
        // Save passes dataName as the key, and the returned string is stored as blackboardJSON.
        var full = blackboard.Save(key);
        return full;
    }

    public static string SaveCurrentNode(DialogueTreeController tree)
    {
        // The graph is cast to DialogueTree, so the controller must hold a dialogue tree; a null
        // controller gives an empty string, which Load reads as no node to jump to.
        if (tree != null)
        {
            //对话树
            DialogueTree graph = (DialogueTree)tree.graph;

            return graph.LastEnteredNodeName;
        }

        return "";
    }

    #endregion
    
    #region 读取存档数据

    public static bool HasData(string loadPath)
    {
        // Checks the given full path directly, so callers pass a path built with GetPath for the
        // slot they ask about.
        if (File.Exists(loadPath))
        {
            return true;
        }

        return false;
    }
    
    // 这个当做API调用
    public static SaveData GetSaveData(string loadPath, string dataName)
    {
        // loadPath is not used here; the record is read by dataName from the SaveData folder.
        SaveData loadedSaveData =
            (SaveData)MMSaveLoadManager.Load(typeof(SaveData), dataName, savePath1); // 加载一个已经存档的对象
        return loadedSaveData;
    }

    public static void Load(string loadPath, DialogueTreeController dialogueController, Blackboard blackboard,
        string dataName)
    {
        // Order matters below: blackboard and graph JSON are restored before objects and audio,
        // and the node jump comes last so it acts on the restored graph. loadPath is only an
        // existence check, and the record itself is read by dataName.
        if (!File.Exists(loadPath))
        {
            Debug.LogWarning("Save file not found");
            return;
        }

        SaveData loadedSaveData =
            (SaveData)MMSaveLoadManager.Load(typeof(SaveData), dataName, savePath1); // 加载一个已经存档的对象

        // 加载Blackboard变量数据
        if (!string.IsNullOrEmpty(loadedSaveData.blackboardJSON))
        {
            LoadBlackboardVariables(blackboard, loadedSaveData.blackboardJSON);
        }

        //重置当前节点
        // 加载对话树数据不更换节点
        if (dialogueController != null && !string.IsNullOrEmpty(loadedSaveData.dialogueTreeStateJSON))
        {
            var newDialogue = dialogueController.graph;
            // The live graph's own serialized reference list is supplied, so references in the
            // JSON resolve against it.
            List<UnityEngine.Object> objectReferences = newDialogue.GetSerializedReferencesData();
            newDialogue.Deserialize(loadedSaveData.dialogueTreeStateJSON, objectReferences, true);
        }

        // 加载对象状态
        GameObject[] objectsWithLayer =
            tool.Finder.FindWithLayer(GameObject.FindWithTag("SaveParent").transform, saveDataLayer);

        //存放音频信息
        if (!string.IsNullOrEmpty(loadedSaveData.SaveAudioName))
        {
            GameAudioController.Instance.SetMusic(loadedSaveData.SaveAudioName, true);
        }

        //存放SFX信息
        if (!string.IsNullOrEmpty(loadedSaveData.SaveSFXName))
        {
            GameAudioController.Instance.PlayAudioSFX(loadedSaveData.SaveSFXName, false, 0);
            // loop is set after the play call, so the saved flag is what remains on SFXAudio.
            GameAudioController.Instance.SFXAudio.loop = loadedSaveData.SFXLoop;
        }

        // Every saved entry is compared with every candidate by exact name, so the work is entries
        // times candidates; e.g. 20 entries and 30 objects make 600 comparisons.
        foreach (var state in loadedSaveData.sceneObjectStates)
        {
            //遍历剧情场景上所有物体，查找符合存档状态的物体
            for (int i = 0; i < objectsWithLayer.Length; i++)
            {
                GameObject obj = objectsWithLayer[i];

                if (obj != null && obj.name.Equals(state.objectName))
                {
                    //还原显示状态
                    obj.SetActive(state.isActive);
                    // 还原动画状态
                    if (state.isActive)
                    {
                        // Only objects left active get their animator state replayed; inactive
                        // ones keep whatever state they had.
                        SetAnimatorState(obj, state.animatorStateName, state.AnimData);
                    }

                    // An empty saved name means the object had no DialogueActor when saved, so
                    // actor name and color are left alone.
                    if (!string.IsNullOrEmpty(state.actorName)) //若角色名称不为空
                    {
                        if (obj.TryGetComponent(out DialogueActor actor)) //若ActorObject组件不为空
                        {
                            actor.name = state.actorName;
                            //保存立绘的颜色
                            actor.SetDialogueColor(state.actorColor.ToColor());
                        }

                        if (obj.TryGetComponent(out BackgroundDayTime background))
                        {
                            // 恢复日光FadeText类的设置，具体方法参考该处修改
                            BackgroundDayTime.dayset = loadedSaveData.daytime;
                        }
                    }

                    // 恢复日光FadeText类的设置，具体方法参考该处修改
                    if (obj.TryGetComponent(out BackgroundDayTime background1))
                    {
                        BackgroundDayTime.dayset = loadedSaveData.daytime;
                        Debug.LogFormat("LoadData daytime: {0}", loadedSaveData.daytime);
                    }
                    if (obj.TryGetComponent(out FadeTextAction TextAction))
                    {
                        TextAction.MultipleLanguageShow =loadedSaveData.SaveFadeText;
                        // Show runs only when the object is active after restoration; an inactive
                        // object still gets the text assigned.
                        if(obj.activeSelf)
                            TextAction.Show(); 
                    }
                }
            }
        }

        //加载更改当前节点
        if (dialogueController != null && !string.IsNullOrEmpty(loadedSaveData.currentNodeName))
        {
            // With a saved node name, JumpToNode restores both the position and the running flag;
            // otherwise a stopped controller is started from the beginning. The backlog line is
            // then handed to the dialogue UI, even when both values are null.
            dialogueController.JumpToNode(loadedSaveData.currentNodeName, loadedSaveData.dialogueIsRunning);
        }
        else if (dialogueController != null && !dialogueController.isRunning)
        {
            // This is in case the Tree or any of it's nodes ended
            dialogueController.StartDialogue();
            dialogueController.graph.UpdateGraph(); //避免没有UI显示
        }

        // 加载最后保存的对话UI
        UIManager.Instance.dialogueUGUI.OnLoadSaveData(loadedSaveData.characterName, loadedSaveData.characterText);
        Debug.Log("Game loaded from: " + loadPath);
    }

    /// <summary>
    /// 读取场景名称
    /// </summary>
    /// <param name="loadPath"></param>
    /// <param name="dataName"></param>
    /// <returns></returns>
    public static string LoadSceneName(string loadPath, string dataName)
    {
        // A missing file yields the fallback scene name GameScene instead of null, so callers
        // always get a scene name to load.
        if (!File.Exists(loadPath))
        {
            Debug.LogWarning("Save file not found");
            return "GameScene";
        }

        SaveData loadedSaveData =
            (SaveData)MMSaveLoadManager.Load(typeof(SaveData), dataName, savePath1); // 加载一个已经存档的对象

        return loadedSaveData.SceneName;
    }

    //读取Blackboard 变量数据
    public static void LoadBlackboardVariables(Blackboard blackboard, string blackboardJSON)
    {
        blackboard.Deserialize(blackboardJSON, null, true);
    }

    #endregion

    #region  下面是SaveData的其他静态方法
    
    /// 查找场景中（包括非激活的对象）
    static GameObject FindInactiveObjectByName(string name)
    {
        // FindObjectsOfTypeAll also returns assets and hidden objects, so the hideFlags and scene
        // validity checks keep only visible objects in a loaded scene; the first match wins, and
        // null comes back when none match.
        Transform[] allTransforms = Resources.FindObjectsOfTypeAll<Transform>();
        foreach (Transform t in allTransforms)
        {
            if (t.name == name && t.hideFlags == HideFlags.None)
            {
                if (t.gameObject.scene.IsValid())
                {
                    return t.gameObject;
                }
            }
        }

        return null;
    }

    // 递归查找子物体
    static GameObject FindInChildren(Transform parent, string name)
    {
        // Depth-first search checking the parent before its children, returning the first match in
        // that order, or null when no transform in the subtree has the name.
        if (parent.name == name)
            return parent.gameObject;

        foreach (Transform child in parent)
        {
            GameObject result = FindInChildren(child, name);
            if (result != null)
                return result;
        }

        return null;
    }

    // 获取Animator状态（示例：当前动画状态名）
    static string GetAnimatorState(GameObject obj)
    {
        // Only layer 0 is read, and its short name hash is stored as text, e.g. 12345 becomes
        // "12345", which SetAnimatorState parses back.
        Animator animator = obj.GetComponent<Animator>();
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            // 跳过任何为空名称的状态
            if (!state.IsName(""))
            {
                return state.shortNameHash.ToString(); // 用Hash更稳定
            }
            else
            {
                // 避免进入异常空状态
                return "";
            }
        }

        return "";
    }

    static float GetAnimatorData(GameObject obj)
    {
        Animator animator = obj.GetComponent<Animator>();
        if (animator != null && animator.runtimeAnimatorController != null)
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime counts completed loops in its integer part, e.g. 2.25 is a quarter
            // into the third loop, and it is passed unchanged to Play on load.
            return state.normalizedTime;
        }

        return 0;
    }

    // 设置Animator状态（示例：播放某个状态,0层）
    static void SetAnimatorState(GameObject obj, string stateHashStr, float normalizeTime)
    {
        // Play jumps layer 0 to the saved hash at the saved normalized time, and Update(0) applies
        // it at once so the pose shows before the next frame. An empty or unparsable string leaves
        // the Animator untouched.
        Animator anim = obj.GetComponent<Animator>();
        if (anim != null)
        {
            int hash = 0;
            if (int.TryParse(stateHashStr, out hash))
            {
                anim.Play(hash, 0, normalizeTime);
                anim.Update(0f); // 推一次更新，立即刷新
            }
        }
    }

   // 检查历史记录中是否有数据
   public bool CheckRead(String historyKey)
   {
       // Uses SystemSaveDataController.Instance, which creates that singleton if none exists.
       return SystemSaveDataController.Instance.CheckRead(historyKey);
   }
   
   #endregion
}
