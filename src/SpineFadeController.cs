/*
 * Holds a fixed 0.1 s fade duration, a method that deactivates this GameObject, and a
 * SkeletonRenderTexture. The property that returns it reuses one already on the object or adds one
 * at first access, and caches it.
 */
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using Spine.Unity.Examples;

[RequireComponent(typeof(SkeletonRenderer))]
public class SpineFadeController : MonoBehaviour
{
    float fadeDuration => 0.1f; // 淡入淡出时间（秒）
    private void DisableSelf()
    {
        gameObject.SetActive(false);
    }
    
    private SkeletonRenderTexture _renderTexture;
    protected SkeletonRenderTexture RenderTexture {
        get {
            if (_renderTexture == null) {
                _renderTexture = GetComponent<SkeletonRenderTexture>();
                if (_renderTexture == null) {
                    _renderTexture = gameObject.AddComponent<SkeletonRenderTexture>();
                }
            }
            return _renderTexture;
        }
        private set { _renderTexture = value; }
    }
}
