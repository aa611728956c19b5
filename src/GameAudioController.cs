/*
 * Singleton that drives three AudioSources for music, SFX and voice, loading clips by name from
 * Resources through ResourcesController and fading volume with DOTween. Every play or stop call
 * kills pending tweens on its source first, so an older fade's OnComplete cannot later swap clips
 * or stop new playback. One-off sounds get temporary AudioSource components on this object, which
 * a coroutine removes after playback, and music is stopped on every scene load.
 */
using System;
using UnityEngine;
using DG.Tweening; // 如果需要使用 DOTween 实现音量淡入淡出，请确保已导入 DOTween 库
using System.Collections;
using UnityEngine.SceneManagement;

public class GameAudioController : MonoBehaviour
{
    [SerializeField] private AudioSource theAudio;   // 背景音乐播放源
    [SerializeField] private AudioSource sfxAudio;   // 音效播放源
    [SerializeField] private AudioSource voiceAudio; // 语音播放源
    
    public static GameAudioController Instance { get; private set; }

    // 获取背景音乐音频源，如果未在 Inspector 赋值，则从自身获取
    public AudioSource TheAudio
    {
        get
        {
            if (theAudio == null)
                theAudio = GetComponent<AudioSource>();
            return theAudio;
        }
    }

    // 获取音效音频源，如果未赋值，则从子对象中获取（第 0 个子对象）
    public AudioSource SFXAudio
    {
        get
        {
            if (sfxAudio == null)
                sfxAudio = transform.GetChild(0).GetComponent<AudioSource>();
            return sfxAudio;
        }
    }

    // 获取语音音频源，如果未赋值，则从子对象中获取（第 1 个子对象）
    public AudioSource VoiceAudio
    {
        get
        {
            if (voiceAudio == null)
                voiceAudio = transform.GetChild(1).GetComponent<AudioSource>();
            return voiceAudio;
        }
    }

    private void Awake()
    {
        // The first instance stays and persists across scene loads; a later copy destroys its own
        // GameObject and returns before claiming Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 获取当前背景音乐的名称（如果存在音频剪辑）
    /// </summary>
    public string GetMusicName()
    {
        return TheAudio.clip != null ? TheAudio.clip.name : null;
    }

    /// <summary>
    /// 判断当前音效是否为循环播放
    /// </summary>
    public bool SFXIsLoop()
    {
        return SFXAudio.clip != null && SFXAudio.loop;
    }

    /// <summary>
    /// 获取当前音效音频剪辑的名称
    /// </summary>
    public string GetSFXame()
    {
        return SFXAudio.clip != null ? SFXAudio.clip.name : null;
    }

    /// <summary>
    /// 获取当前语音音频剪辑的名称
    /// </summary>
    public string GetVoiceName()
    {
        return VoiceAudio.clip != null ? VoiceAudio.clip.name : null;
    }

    /// <summary>
    /// 停止背景音乐播放
    /// </summary>
    public void StopMusic()
    {
        // A source paused by PauseMusic reports isPlaying as false, so this call leaves it and its
        // clip as they are.
        if (TheAudio.isPlaying)
        {
            // Killing tweens first stops a pending SetMusic fade-out from starting a new clip
            // after this stop; clearing the clip makes GetMusicName return null.
            TheAudio.DOKill();
            TheAudio.Stop();
            TheAudio.clip = null;
        }
    }

    /// <summary>
    /// 停止音效播放
    /// </summary>
    public void StopSfx()
    {
        if (SFXAudio.isPlaying)
        {
            SFXAudio.DOKill();
            SFXAudio.Stop();
            SFXAudio.clip = null;
        }
    }

    /// <summary>
    /// 停止语音播放
    /// </summary>
    public void StopVoice()
    {
        if (VoiceAudio.isPlaying)
        {
            VoiceAudio.DOKill();
            VoiceAudio.Stop();
            VoiceAudio.clip = null;
        }
    }

    /// <summary>
    /// 停止所有音频播放，包括背景音乐、音效和语音
    /// </summary>
    public void StopAll()
    {
        StopMusic();
        StopSfx();
        StopVoice();
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Because StopMusic clears the clip, each scene must call SetMusic again to get music.
        StopMusic();
    }
    
    /// <summary>
    /// 设置背景音乐，支持循环和淡入淡出效果
    /// </summary>
    /// <param name="name">资源路径下的音频文件名</param>
    /// <param name="loop">是否循环播放背景音乐</param>
    /// <param name="fadeInTime">新音乐音量淡入的时间</param>
    /// <param name="fadeOutTime">当前音乐音量淡出的时间</param>
    public void SetMusic(string name, bool loop = true, float fadeInTime = 1f, float fadeOutTime = 1f)
    {
        // 尝试从资源路径加载音频剪辑
        AudioClip newClip = ResourcesController.LoadClip("Audio/" + name);
        if (newClip == null)
        {
            Debug.LogWarning("Audio clip not found: " + name);
            return;
        }
        
        // A second call during a fade-out kills the first call's tween before its OnComplete runs,
        // so only the latest clip ends up playing.
        TheAudio.DOKill(); // 杀死之前的所有动画
        if (!TheAudio.isPlaying)
        {
            // With nothing playing, the fade-out takes no time and the new clip starts at once.
            // With the defaults over playing music, the volume goes down to 0 over 1 s, the clip
            // switches, then the volume rises to 1 over 1 s, about 2 s in all.
            fadeOutTime = 0;
        }
        TheAudio.DOFade(0, fadeOutTime).OnComplete(() =>
        {
            TheAudio.clip = newClip;
            TheAudio.loop = loop;
            TheAudio.volume = 0; // 从 0 开始淡入
            TheAudio.Play();
            // The fade always targets 1, not whatever volume the source had before.
            TheAudio.DOFade(1, fadeInTime);
        });
    }

    /// <summary>
    /// 直接播放一次性音频（PlayOneShot）
    /// </summary>
    /// <param name="name">资源路径下的音频文件名</param>
    public void PlayAudioNew(string name)
    {
        // 尝试从资源路径加载音频剪辑
        AudioClip clip = ResourcesController.LoadClip("Audio/" + name);
        if (clip == null)
        {
            Debug.LogWarning("Audio clip '" + name + "' not found.");
            return;
        }

        // 创建 AudioSource
        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        // A separate source per call lets several one-off sounds overlap while sharing the SFX
        // source's mixer routing.
        newSource.outputAudioMixerGroup = SFXAudio.outputAudioMixerGroup;
        newSource.clip = clip;
        newSource.loop = false; 
        newSource.Play();

        // 协程检测播放结束后自动销毁
        StartCoroutine(DestroyAfterPlay(newSource));
    }
    
    // 协程检测播放结束后销毁 AudioSource
    private IEnumerator DestroyAfterPlay(AudioSource source)
    {
        // 检查音频是否播放完毕
        while (source != null && source.isPlaying)
        {
            // Polling isPlaying each frame detects the natural end and also a Stop from
            // StopAudioWithName.
            yield return null; // 每帧检查
        }

        // 音频播放完毕后销毁 AudioSource
        if (source != null)
            Destroy(source);
    }

    /// <summary>
    /// 播放音效 (SFX)，支持循环和淡入效果
    /// </summary>
    /// <param name="name">资源路径下的音频文件名</param>
    /// <param name="loop">是否循环播放音效</param>
    /// <param name="fadeInTime">淡入时间（秒）</param>
    public void PlayAudioSFX(string name, bool loop = false, float fadeInTime = 0f)
    {
        // 尝试从资源路径加载音频剪辑
        AudioClip clip = ResourcesController.LoadClip("Audio/" + name);
        if (clip == null)
        {
            Debug.LogWarning("Audio SFX not found: " + name);
            return;
        }

        // 清除正在淡入淡出的动画
        SFXAudio.DOKill();

        SFXAudio.clip = clip;
        SFXAudio.loop = loop;
        // Starting at 0 before Play keeps the clip from sounding at full volume before the fade
        // begins; a new call replaces the clip on this one source and cuts off the previous sound.
        SFXAudio.volume = 0f; // 初始从 0 开始淡入
        SFXAudio.Play();

        // 如果有淡入时间，使用 DOTween 进行淡入
        if (fadeInTime > 0)
        {
            SFXAudio.DOFade(1f, fadeInTime);
        }
        else
        {
            SFXAudio.volume = 1f; // 没有淡入时直接设置音量为 1
        }
    }

    /// <summary>
    /// 播放语音（Voice），支持淡入效果
    /// </summary>
    /// <param name="name">资源路径下的音频文件名</param>
    /// <param name="fadeInTime">淡入时间（秒）</param>
    public void PlayVoice(string name, float fadeInTime = 0f)
    {
        // 尝试从资源路径加载音频剪辑
        AudioClip clip = ResourcesController.LoadClip("Voice/" + name);
        if (clip == null)
        {
            Debug.LogWarning("Voice not found: " + name);
            return;
        }

        // 清除正在淡入淡出的动画
        VoiceAudio.DOKill();

        // Like the SFX path, this replaces whatever voice is playing on the single voice source.
        VoiceAudio.clip = clip;
        VoiceAudio.loop = false; // 语音通常不循环
        VoiceAudio.volume = 0f;
        VoiceAudio.Play();

        // 如果有淡入时间，使用 DOTween 进行淡入
        if (fadeInTime > 0)
        {
            VoiceAudio.DOFade(1f, fadeInTime);
        }
        else
        {
            VoiceAudio.volume = 1f; // 没有淡入时直接设置音量为 1
        }
    }

    /// <summary>
    /// 停止指定名称的音频（包括音效或其他通过 AudioSource 播放的音频）
    /// </summary>
    /// <param name="Name">资源路径下的音频文件名</param>
    /// <param name="fadeOutTime">音量淡出的时间</param>
    public void StopAudioWithName(string Name, float fadeOutTime = 1f)
    {
        // GetComponents only sees sources on this GameObject, such as those PlayAudioNew adds, not
        // the SFX and voice sources found on child objects; the first source whose clip name
        // equals Name exactly is faded out.
        AudioSource[] allsources = GetComponents<AudioSource>();
        AudioSource SearchedSource = null;
        for (int i = 0; i < allsources.Length; i++)
        {
            if (allsources[i].clip != null)
            {
                if (allsources[i].clip.name.Equals(Name))
                {
                    Debug.Log("终止"+Name);
                    SearchedSource = allsources[i];
                    break;
                }
            }
        }
        // 如果找到了对应的音频源，则进行淡出停止
        if (SearchedSource != null)
        {
            // 使用 DOTween 淡出音量
            StopSource(fadeOutTime, SearchedSource);
        }
    }
    
    public void StopAudioOrMusic(bool isMusic, float fadeOutTime = 1f)
    {
        // Voice cannot be reached here; false selects the SFX source.
        AudioSource SearchedSource = isMusic ? TheAudio : SFXAudio;
            
        StopSource(fadeOutTime, SearchedSource);
    }
    
    public void SetVolume(bool isMusic, float volume)
    {
        AudioSource SearchedSource = isMusic ? TheAudio : SFXAudio;
        // The volume is written directly; a fade still running on the source keeps writing volume
        // and replaces this value.
        SearchedSource.volume = volume;
    }

    public void PauseMusic()
    {
        // Over 1 s the volume drops to 0, then playback pauses at its current position for
        // ContinueMusic to resume.
        TheAudio.DOFade(0, 1).OnComplete(() =>
        {
            TheAudio.volume = 0;
            TheAudio.Pause();
        });
    }

    public void ContinueMusic()
    {
        // Play after Pause continues from the paused position; the volume rises from the 0 PauseMusic left.
        TheAudio.Play();
        TheAudio.DOFade(1, 1);
    }

    private static void StopSource(float fadeOutTime, AudioSource source)
    {
        // Only a playing source is faded. After the fade it is stopped, its volume is restored to
        // 1 so the next Play is audible, and its clip is cleared so the name getters return null.
        if (source.isPlaying)
        {
            source.DOKill(); // 清除正在执行的动画（如果有）
            source.DOFade(0f, fadeOutTime).OnComplete(() =>
            {
                source.Stop();
                source.volume = 1;
                source.clip = null;
            });
        }
    }
}
