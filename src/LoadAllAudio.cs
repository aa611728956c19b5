/*
 * Walks every AudioClip under a Resources folder one per frame, requesting each again through
 * ResourcesController by folder and clip name, and reports progress and completion through events.
 * The clip and success counters are shared fields, so the getters reflect the latest run, and a
 * second run started during one resets them.
 */
using UnityEngine;
using System.Collections;
using static GameAudioController;
using System.Collections.Generic;

public class LoadAllAudio : MonoBehaviour
{
    [Header("加载设置")] 
    [SerializeField] private bool loadOnStart = true;
    [SerializeField] private string audioPath = "Audio";
    private int clipsToLoad;
    private int clipsLoaded;

    // 添加事件
    public event AudioLoadCompleteDelegate OnAudioLoadComplete;
    public event AudioLoadProgressDelegate OnAudioLoadProgress;

    public delegate void AudioLoadCompleteDelegate();
    public delegate void AudioLoadProgressDelegate(float progress, int loaded, int total);

    private void Start()
    {
        if (loadOnStart)
        {
            StartCoroutine(LoadAllAudioClipsAsync());
        }
    }

    public IEnumerator LoadAllAudioClipsAsync()
    {
        // Resources.LoadAll already loads the clips; the array supplies the count and the names.
        AudioClip[] clips = Resources.LoadAll<AudioClip>(audioPath);
        clipsToLoad = clips.Length;
        clipsLoaded = 0;

        if (clipsToLoad == 0)
        {
            Debug.LogWarning($"在路径 Resources/{audioPath} 中未找到音频资源");
            // With no clips, neither event fires.
            yield break;
        }

        Debug.Log($"开始异步加载 {clipsToLoad} 个音频资源");

        foreach (AudioClip clip in clips)
        {
            string resourcePath = clip.name;
            AudioClip loadedClip = ResourcesController.LoadClip($"{audioPath}/{resourcePath}");

            if (loadedClip != null)
            {
                clipsLoaded++;
                // Only successful loads count: with 4 clips, the second success reports 0.5. A
                // failed load skips the event, so progress may end below 1 while the completion
                // event still fires.
                float progress = (float)clipsLoaded / clipsToLoad;
                
                // 触发进度事件
                OnAudioLoadProgress?.Invoke(progress, clipsLoaded, clipsToLoad);
                
                Debug.Log($"已加载音频: {loadedClip.name} ({clipsLoaded}/{clipsToLoad})");
            }

            yield return null;
        }

        Debug.Log($"所有音频资源加载完成，共 {clipsLoaded} 个");
        
        // 触发完成事件
        OnAudioLoadComplete?.Invoke();
    }

    // 添加手动开始加载的方法
    public void StartLoading()
    {
        StartCoroutine(LoadAllAudioClipsAsync());
    }

    // 获取当前进度（0-1）
    public float GetLoadProgress()
    {
        // Returns 0 before any run and for an empty folder, which also avoids dividing by zero.
        if (clipsToLoad == 0) return 0f;
        return (float)clipsLoaded / clipsToLoad;
    }

    // 获取已加载数量
    public int GetLoadedCount()
    {
        return clipsLoaded;
    }

    // 获取总数
    public int GetTotalCount()
    {
        return clipsToLoad;
    }
}
