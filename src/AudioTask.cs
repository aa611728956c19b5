/*
 * Three NodeCanvas action tasks let a graph drive GameAudioController: one plays a named clip, one
 * stops audio and one sets volume. Each task first checks that the controller's singleton exists,
 * and ends the action with failure if it does not. Otherwise it passes its fields to a single
 * controller call and ends with success at once, so the graph never waits for playback or fades.
 * The play and stop tasks pass their fade times through UIManager.ToSkippedTime before use.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("Audio")]
[Description("Play an audio clip by name through GameAudioController with optional fade-in and fade-out (for music only).")]
public class PlayAudioTask : ActionTask
{
    [RequiredField]
    [Tooltip("Name of the audio clip in Resources/Audio/")]
    public BBParameter<string> audioName;
    [Tooltip("If true, play as background music. If false, play as sound effect.")]
    public bool playAsMusic;
    [Tooltip("If true, play as voice.")]
    public bool playAsVoice;
    [Tooltip("Fade-in time in seconds (0 for instant).")]
    public BBParameter<float> fadeInTime = 0f;
    [Tooltip("Fade-out time in seconds (only for music).")]
    public BBParameter<float> fadeOutTime = 2f;
    [Tooltip("Whether the audio should loop.")]
    public bool loop;
    [Tooltip("Use new AudioSource for SFX and destroy after playing (only when not music).")]
    public bool useNewSFX;

    protected override void OnExecute()
    {
        string nameValue = audioName.value;
        // Both fade values go through UIManager's skip scaling, but only the music branch below
        // uses fadeOutValue.
        var fadeInValue = ToSkippedTime(fadeInTime.value);
        var fadeOutValue = ToSkippedTime(fadeOutTime.value);
        if (string.IsNullOrEmpty(nameValue))
        {
            Debug.LogWarning("PlayAudioTask: audioName is null or empty.");
            EndAction(false);
            return;
        }
        if (GameAudioController.Instance == null)
        {
            Debug.LogWarning("PlayAudioTask: GameAudioController.Instance is null.");
            EndAction(false);
            return;
        }
        // The flags are checked in order: playAsMusic wins over playAsVoice, which wins over
        // useNewSFX, and with all three false the clip plays as a plain sound effect. loop reaches
        // only the music and plain SFX calls, and the PlayAudioNew branch takes no fade-in.
        if (playAsMusic)
            GameAudioController.Instance.SetMusic(nameValue, loop, fadeInValue, fadeOutValue);
        else if (playAsVoice)
            GameAudioController.Instance.PlayVoice(nameValue, fadeInValue);
        else if(useNewSFX)
            GameAudioController.Instance.PlayAudioNew(nameValue);
        else
            GameAudioController.Instance.PlayAudioSFX(nameValue, loop, fadeInValue);

        // Ends with success right after playback starts, so the graph moves on without waiting for
        // the clip or its fades.
        EndAction();
    }

    /// <summary>
    /// Converts a time through UIManager's skip scaling, so UIManager.Instance must be set when a
    /// play task runs.
    /// </summary>
    float ToSkippedTime(float time)
    {
        return UIManager.Instance.ToSkippedTime(time);
    }
}

[Category("Audio")]
[Description("Stop music or sound effect with fade out using GameAudioController.")]
public class StopAudioTask : ActionTask
{
    [Tooltip("True to stop background music, false to stop sound effect.")]
    public bool isMusic = true;
    [Tooltip("Time in seconds to fade out audio before stopping.")]
    public float fadeOutTime = 1f;
    public string StopName;

    protected override void OnExecute()
    {
        if (GameAudioController.Instance == null)
        {
            Debug.LogWarning("StopAudioTask: GameAudioController.Instance is null.");
            EndAction(false); 
            return;
        }
        // The serialized fadeOutTime stays as set; each run scales it afresh.
        float skippedFadeOutTime = UIManager.Instance.ToSkippedTime(fadeOutTime);
        // An empty StopName stops by kind, with isMusic choosing music or sound effect; any other
        // name stops that named audio and ignores isMusic.
        if(string.IsNullOrEmpty(StopName))
            GameAudioController.Instance.StopAudioOrMusic(isMusic,skippedFadeOutTime);
        else
            GameAudioController.Instance.StopAudioWithName(StopName,skippedFadeOutTime);
        EndAction();
    }
}

[Category("Audio")]
[Description("SetVolume using GameAudioController.")]
public class SetVolumeTask : ActionTask
{
    [Tooltip("True to stop background music, false to stop sound effect.")]
    public bool isMusic = true;
    [Tooltip("Time in seconds to fade out audio before stopping.")]
    public float volume = 1f;

    protected override void OnExecute()
    {
        if (GameAudioController.Instance == null)
        {
            Debug.LogWarning("StopAudioTask: GameAudioController.Instance is null.");
            EndAction(false); 
            return;
        }
        // Forwards the flag and the volume unchanged; no range check is made here.
        GameAudioController.Instance.SetVolume(isMusic, volume);
        EndAction();
    }
}
