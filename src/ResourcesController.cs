/*
 * Loads prefabs and audio clips from Unity's Resources folder and keeps each successful result in
 * a static dictionary keyed by its path, so later requests for that path skip loading. Synchronous
 * and asynchronous prefab loads share one prefab cache. Async loads also record their running
 * task, so callers that ask for the same path while it loads wait on that one load instead of
 * starting another. A failed load logs a warning, returns null and is not cached, so the next call
 * tries again. ClearCache empties both caches before asking Unity to unload unused assets.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public static class ResourcesController
{
    // 私有静态字典用于缓存已加载的预制体
    private static Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();

    private static Dictionary<string,AudioClip> AudioClipCache = new Dictionary<string, AudioClip>();

    // 缓存 GameObject 加载任务
    private static Dictionary<string, Task<GameObject>> loadingTasks = new Dictionary<string, Task<GameObject>>();

    /// <summary>
    /// 同步加载GameObject预制体，若缓存中存在则直接返回缓存内容。
    /// </summary>
    /// <param name="resourcePath">预制体资源路径，相对于 Resources 目录</param>
    /// <returns>加载成功返回预制体，失败返回 null</returns>
    public static GameObject LoadPrefab(string resourcePath)
    {
        // 检查缓存中是否存在
        if (prefabCache.ContainsKey(resourcePath))
        {
            return prefabCache[resourcePath];
        }
        else
        {
            // 同步加载资源
            GameObject prefab = Resources.Load<GameObject>(resourcePath);
            if (prefab != null)
            {
                // 加入缓存
                prefabCache[resourcePath] = prefab;
                return prefab;
            }
            else
            {
                Debug.LogWarning($"ResourcesController: 无法在路径 \"{resourcePath}\" 中加载 GameObject");
                return null;
            }
        }
    }

    /// <summary>
    /// 异步加载对GameObject预制体
    /// </summary>
    public static async Task<GameObject> LoadPrefabAsync(string resourcePath)
    {
        // On a cache hit the method returns before any await, so the task it returns is already
        // complete.
        if (prefabCache.TryGetValue(resourcePath, out GameObject cached))
        {
            return cached; // 缓存命中
        }

        // 是否已有正在进行的任务
        if (loadingTasks.TryGetValue(resourcePath, out var task))
        {
            // Another caller is already loading this path, so this call waits on the same task and
            // gets the same result, including null on failure.
            return await task;
        }

        // 创建任务
        var loadTask = LoadPrefabTask(resourcePath);
        // The task is registered before it is awaited, so any call that arrives while the load
        // runs finds it above and does not issue a second Resources.LoadAsync.
        loadingTasks[resourcePath] = loadTask;

        // The finally block removes the entry whether the load returned a prefab, returned null or
        // threw, so a failed path never keeps a stale task and a later call starts a fresh load.
        try
        {
            var prefab = await loadTask;
            
            if (prefab != null) prefabCache[resourcePath] = prefab;
            return prefab;
        }
        finally
        {
            // 移除任务引用
            loadingTasks.Remove(resourcePath);
        }
    }

    private static async Task<GameObject> LoadPrefabTask(string resourcePath)
    {
        ResourceRequest request = Resources.LoadAsync<GameObject>(resourcePath);
        // This turns the request's completed callback into an awaitable task; the bool value has
        // no meaning and only marks that loading finished.
        var tcs = new TaskCompletionSource<bool>();

        request.completed += asyncOp => tcs.TrySetResult(true);

        await tcs.Task;

        // A null asset means nothing loadable as a GameObject was found at the path.
        if (request.asset != null)
        {
            return request.asset as GameObject;
        }
        else
        {
            Debug.LogWarning($"ResourcesController: 无法在路径 \"{resourcePath}\" 中加载 GameObject");
            return null;
        }
    }

    /// <summary>
    /// 同步加载 AudioClip，若缓存中存在则直接返回缓存内容。
    /// </summary>
    /// <param name="resourcePath">音频资源路径，相对于 Resources 目录</param>
    /// <returns>加载成功返回 AudioClip，失败返回 null</returns>
    public static AudioClip LoadClip(string resourcePath)
    {
        // 检查缓存中是否存在
        if (AudioClipCache.ContainsKey(resourcePath))
        {
            return AudioClipCache[resourcePath];
        }
        else // 同步加载资源
        {
            AudioClip clip = Resources.Load<AudioClip>(resourcePath);
            if (clip != null)
            {
                AudioClipCache[resourcePath] = clip;
                return clip;
            }
            else
            {
                Debug.LogWarning($"ResourcesController: 无法在路径 \"{resourcePath}\" 中加载 AudioClip");
                return null;
            }
        }
    }

    /// <summary>
    /// 清空缓存中的所有预制体和 AudioClip。
    /// </summary>
    public static void ClearCache()
    {
        prefabCache.Clear();
        AudioClipCache.Clear();
        
        // The caches are cleared first, so these dictionaries no longer reference the assets when
        // Unity looks for unused ones.
        Resources.UnloadUnusedAssets();
    }
}
