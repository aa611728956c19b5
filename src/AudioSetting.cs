/*
 * Applies saved master, music, SFX and voice volumes to an AudioMixer. Start asks
 * SystemSaveDataController to read the save data, and the handler subscribed in OnEnable, which
 * runs before Start, turns each value into mixer decibels. The public setters let other code
 * change one channel at a time.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSetting : MonoBehaviour
{
    [Header("音频混音器")] public AudioMixer audioMixer;
    
    private const string MasterVolumeKey = "MasterVolume";
    private const string MusicVolumeKey = "MusicVolume";
    private const string SFXVolumeKey = "SFXVolume";
    private const string VoiceVolumeKey = "VoiceVolume";
    
    public static AudioSetting Instance { get; private set; }

    private void Awake()
    {
        // The newest instance wins: an older one has its whole GameObject destroyed.
        if (Instance != null && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
    }

    private void Start()
    {
        SystemSaveDataController.Instance.ReadSystemSaveData();
    }

    private void OnEnable()
    {
        SystemSaveDataController.OnReadSystemSaveData += OnReadSystemData;
    }

    private void OnDisable()
    {
        SystemSaveDataController.OnReadSystemSaveData -= OnReadSystemData;
    }

    void OnReadSystemData(SystemSaveData saveData)
    {
        SetMasterVolume(saveData.soundMasterVolume);
        SetMusicVolume(saveData.bgmVolume);
        SetSFXVolume(saveData.sfxVolume);
        SetVoiceVolume(saveData.voiceVolume);
    }

    void SetAudioMixerVolume(string key, float volume)
    {
        // Linear 0 to 1 becomes decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0 is clamped to
        // 0.0001, giving -80 dB, since Log10 of 0 would be negative infinity. The key must match a
        // parameter exposed on the mixer.
        audioMixer.SetFloat(key, Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1f)) * 20);
    }
    
    public void SetMasterVolume(float volume)
    {
        SetAudioMixerVolume(MasterVolumeKey, volume);
    }
    

    public void SetVoiceVolume(float volume)
    {
        SetAudioMixerVolume(VoiceVolumeKey, volume);
    }
    
    public void SetMusicVolume(float volume)
    {
        SetAudioMixerVolume(MusicVolumeKey, volume);
    }
    
    public void SetSFXVolume(float volume)
    {
        SetAudioMixerVolume(SFXVolumeKey, volume);
    }
}
