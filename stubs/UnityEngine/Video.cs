// Stand-in for Unity's UnityEngine.Video (VideoPlayer playing a VideoClip for its length in unscaled stand-in time, VideoClip and the enums).
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraNearPlane = 1 }
    public enum VideoAspectRatio { FitHorizontally = 2, FitInside = 3 }
    public enum VideoAudioOutputMode { AudioSource = 1, Direct = 2 }

    public sealed class VideoClip : Object
    {
        /// <summary>Stand-in only: a placeholder clip with a name and a length in seconds.</summary>
        public VideoClip(string name, double length) { this.name = name; this.length = length; }
        public double length { get; }
    }

    /// <summary>Prepare makes isPrepared true on the next frame when a clip (or url) is set, else raises
    /// errorReceived then. Play then plays for the clip's length (a url plays for no time), looping if
    /// isLooping; Stop ends it.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;

        public VideoSource source;
        public Camera targetCamera;
        public VideoRenderMode renderMode;
        public string url = "";
        public bool isLooping;
        public VideoClip clip;
        public VideoAspectRatio aspectRatio = VideoAspectRatio.FitHorizontally;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount;

        bool preparing, prepared, playing, playWhenPrepared;
        double position;

        public bool isPrepared => prepared;
        public bool isPlaying => playing;

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare() { if (!prepared) preparing = true; }

        public void Play()
        {
            if (prepared) { playing = true; return; }
            Prepare();
            playWhenPrepared = true;
        }

        public void Stop() { playing = prepared = preparing = playWhenPrepared = false; position = 0; }

        double Length => source == VideoSource.VideoClip ? (clip != null ? clip.length : 0) : 0;

        void Update()
        {
            if (preparing)
            {
                preparing = false;
                bool ok = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
                if (!ok)
                {
                    playWhenPrepared = false;
                    errorReceived?.Invoke(this, source == VideoSource.VideoClip ? "No video clip set" : "No url set");
                    return;
                }
                prepared = true;
                if (playWhenPrepared) { playWhenPrepared = false; playing = true; }
                return;
            }
            if (!playing) return;
            position += Time.unscaledDeltaTime;
            double len = Length;
            if (position < len) return;
            if (isLooping && len > 0) position %= len;
            else { playing = false; position = 0; }
        }
    }
}
