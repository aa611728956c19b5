/*
 * Starts the AudioSource on this object at volume 0 and tweens it to 1 over fadeInTime seconds
 * with DOTween.
 */
using UnityEngine;
using DG.Tweening;

public class StartFadeAudio : MonoBehaviour
{
    public float fadeInTime = 3f;
    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = 0f;
        
        // Fade in
        audioSource.DOFade(1f, fadeInTime);
    }
}
