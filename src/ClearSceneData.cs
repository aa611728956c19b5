/*
 * Routes scene changes through an intermediate scene named ClearScene. LoadLevel stores the target
 * scene and animation trigger in static fields, turns off SettingController.CanUse, and loads
 * ClearScene. When this component starts there, it plays the trigger, waits for that animation to
 * end, then fades through a BlackCanvas prefab and loads the stored scene asynchronously. Start
 * also clears the resource cache, forces garbage collection and turns CanUse back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearSceneData : MonoBehaviour
{
    private AsyncOperation async;
    /// <summary>
    /// Static so the values written by LoadLevel survive the switch into ClearScene and are read in
    /// Start.
    /// </summary>
    private static String nextSceneName;
    private static string triggerName;
    private Animator animator;

    private void OnDestroy()
    {
        async=null;
    }

    private void Start()
    {
        // 获取 Animator 组件，播放一段特定动画，然后加载下一个场景
        animator = GetComponent<Animator>();
        // Without an Animator or a trigger name, no coroutine starts, so nothing here loads the
        // next scene.
        if (animator != null && !string.IsNullOrEmpty(triggerName))
        {
            animator.SetTrigger(triggerName); // 触发动画
            var uiManager = FindObjectOfType<UIManager>();
            if (uiManager != null)
            {
                animator.speed = uiManager.SkippedSpeed; //跳过状态下的速度
            }

            StartCoroutine(PlayAnimationThenLoadScene()); // 播放动画后加载场景
        }

        //切换场景前进行其他操作清除缓存，降内存，防止闪退
        ResourcesController.ClearCache();
        GC.Collect();
        // Finalizers run between the two collections, so objects they release are reclaimed by the
        // second pass.
        GC.WaitForPendingFinalizers();
        GC.Collect(); 
        //切换场景之后再次开启可以互动
        SettingController.CanUse=true;
    }

    /// <summary>
    /// 跳转场景前使用
    /// </summary>
    /// <param name="_nextSceneName"></param>
    /// <param name="_triggerName"></param>
    public static void LoadLevel(string _nextSceneName, string _triggerName)
    {
        SettingController.CanUse=false;
        nextSceneName = _nextSceneName;
        triggerName = _triggerName;
        SceneManager.LoadScene("ClearScene");
    }
    
    /// <summary>
    /// 播放动画，播放完成跳转场景
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayAnimationThenLoadScene()
    {
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // Waits until the state reaches the end of one play-through and no transition is running.
        while (stateInfo.normalizedTime < 1.0f || animator.IsInTransition(0))
        {
            yield return null;
            stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        }
        Debug.Log("跳转场景");
        
        //过渡动画
        var blackCanvas = ResourcesController.LoadPrefab("BlackCanvas");
        var blackCanvasScript = Instantiate(blackCanvas).GetComponentInChildren<BlackJump>();
        // The next scene starts loading only at the fade's midpoint.
        blackCanvasScript.onFadeMiddle =(()=>AsyncLoadSceneTo());
        blackCanvasScript.BlackJumpTo();
    }

    /// <summary>
    /// 异步加载场景
    /// </summary>
    /// <param name="sceneName">目标场景名称</param>
    /// <returns></returns>
    private IEnumerator AsyncLoadScene(string sceneName)
    {
        // 开始异步加载场景
        async = SceneManager.LoadSceneAsync(sceneName);
        yield return async; // 等待加载完成
    }

    private void AsyncLoadSceneTo()
    {
        StartCoroutine(AsyncLoadScene(nextSceneName));
    }
}
