/*
 * Carries a save across a scene change: Init records the path and target scene, keeps the object
 * alive and listens for scene loads. When the target scene arrives, it waits for
 * SaveDataController and then one more frame. It then stops all audio, applies the save and
 * removes itself.
 */
using System.Collections;
using NodeCanvas.DialogueTrees;
using RPGTalk.Localization;
using RPGTalk.Saves;
using tool;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadDataPrepare :MonoBehaviour
{
  private string path;
  private string dataName;
  public string SetSceneName;
  public void Init(string loadPath,string SceneName,string dataName1)
  {
    path = loadPath;
    dataName = dataName1;
    DontDestroyOnLoad(gameObject);
    SetSceneName = SceneName;
    SceneManager.sceneLoaded += OnSceneLoaded;
  }

  private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
  {
     if(scene.name==SetSceneName)
     {
        StartCoroutine(DelayedLoad());
    }
  }
    
  private IEnumerator DelayedLoad()
  {
    while (SaveDataController.Instance == null)
    {
        yield return null;
    }
    // 再等一帧确保所有对象初始化完成
    yield return null;
    GameAudioController.Instance.StopAll();
    SaveDataController.Load(path,SaveDataController.Instance.dialogueController,SaveDataController.Instance.blackboard,dataName);
    
    // 清理监听
    SceneManager.sceneLoaded -= OnSceneLoaded;

    // 销毁对象
    Destroy(gameObject);
    
  }
  
  private void OnDestroy()
  {
    // Also unsubscribes here, so destroying the object early leaves no handler behind.
    SceneManager.sceneLoaded -= OnSceneLoaded;

  }
}
