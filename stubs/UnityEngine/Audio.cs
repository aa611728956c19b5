// Stand-in for Unity's audio: UnityEngine.AudioClip, AudioSource (plays clips in unscaled stand-in time) and UnityEngine.Audio.AudioMixer/AudioMixerGroup.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed float parameters set on it.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { floats[name] = value; return true; }

        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        /// <summary>Seconds: samples / frequency.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    /// <summary>Plays its clip for the clip's length in unscaled stand-in time (advanced in Update), looping
    /// if loop is set. Pause then Play resumes; PlayOneShot plays alongside without touching clip/isPlaying.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public AudioMixerGroup outputAudioMixerGroup;

        bool playing, paused;
        float position;
        readonly List<KeyValuePair<AudioClip, float>> oneShots = new List<KeyValuePair<AudioClip, float>>();

        public bool isPlaying => playing;

        /// <summary>Stand-in only: the clips started with PlayOneShot that are still sounding.</summary>
        public List<AudioClip> playingOneShots
        {
            get { var l = new List<AudioClip>(); foreach (var p in oneShots) l.Add(p.Key); return l; }
        }

        public void Play()
        {
            if (clip == null) { playing = paused = false; return; }
            if (!paused) position = 0f;
            paused = false;
            playing = true;
        }

        public void Stop() { playing = paused = false; position = 0f; oneShots.Clear(); }

        public void Pause()
        {
            if (!playing) return;
            playing = false;
            paused = true;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShots.Add(new KeyValuePair<AudioClip, float>(clip, clip.length));
        }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                float left = oneShots[i].Value - dt;
                if (left <= 0f) oneShots.RemoveAt(i);
                else oneShots[i] = new KeyValuePair<AudioClip, float>(oneShots[i].Key, left);
            }
            if (!playing) return;
            if (clip == null) { playing = false; position = 0f; return; }
            position += dt;
            float len = clip.length;
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else { playing = false; position = 0f; }
        }
    }
}
