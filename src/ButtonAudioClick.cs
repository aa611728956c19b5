/*
 * Keeps one persistent AudioSource for UI sounds and plays a named clip from its list as a
 * one-shot, so rapid clicks overlap rather than cut each other off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonAudioClick : MonoBehaviour
{
    public List<ButtonAudio> audioList;

    private AudioSource audioSource;
    
    public static ButtonAudioClick Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject); // 确保音频管理器在场景切换时不被销毁
        }
        else
        {
            // Duplicates remove their whole GameObject and return before touching any AudioSource,
            // keeping the first instance.
            Destroy(gameObject);
            
            return;
        }
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
    }
    
    public void Play(string name)
    {
        var playAudio = audioList.Find((audio) => audio.Name == name);
        if (playAudio.clip != null)
        {
            audioSource.PlayOneShot(playAudio.clip);
        }
        else
        {
            Debug.LogWarning("未找到名称为：" + name + "的音频！");
        }
    }
}
