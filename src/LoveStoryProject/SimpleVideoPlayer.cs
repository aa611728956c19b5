/*
 * Plays a video from Resources or StreamingAssets through a VideoPlayer component that is added
 * when needed. The video renders to the near plane of videoCamera, and its sound goes to the
 * object's AudioSource at the BGM volume. Play starts CoPlayVideo, which hooks the finish callback
 * and waits for it. PlayVideo prepares, plays and polls until playback stops, then FinishPlayVideo
 * removes the component and calls onVideoFinished with an error flag; errors and missing clips
 * report true.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using Utage;
using UtageExtensions;

namespace LoveStoryProject
{
    public class SimpleVideoPlayer : MonoBehaviour
    {
        public Camera videoCamera;
        public static SimpleVideoPlayer Instance;
        public string filePath;

        public bool autoPlay;
        public bool isLoop;
        
        protected VideoPlayer videoPlayer;
        /// <summary>
        /// Creates the VideoPlayer component on first access, and creates a new one once the
        /// previous component has been destroyed.
        /// </summary>
        public VideoPlayer VideoPlayer
        {
            get
            {
                if (videoPlayer == null)
                {
                    videoPlayer = gameObject.AddComponent<VideoPlayer>();
                }
                return videoPlayer;
            }
        }

        protected System.Action<bool> onVideoFinished;
        private Camera _mainCamera;

        public void Awake()
        {
            Instance = this;
            _mainCamera = videoCamera;

            if (autoPlay)
            {
                Play();
            }
        }

        public void Play(string url, bool loop, System.Action<bool> onFinished)
        {
            this.filePath = url;
            this.isLoop = loop;
            this.onVideoFinished = onFinished;

            Play();
        }

        public void Play()
        {
            StartCoroutine(CoPlayVideo());
        }


        private IEnumerator CoPlayVideo()
        {
            
            // The added handler sets _playNext when onVideoFinished fires, which ends the wait
            // loop below.
            onVideoFinished += x =>
            {
                _playNext = true;
            };
            string filePath = this.filePath;
            PlayVideoClip(filePath, isLoop);
            
            _playNext = false;
            // Polls once per frame until the finish handler fires.
            while (!_playNext)
            {
                yield return null;
            }

            OnLogoPlayEnd();
        }

        private void OnLogoPlayEnd()
        {
        }

        public void PlayStreamingClip(string videoFile, bool looping = true)
        {
            // Reading the property first creates the component, so the field used on the following
            // lines is assigned. The URL joins the file name to the StreamingAssets path, so
            // intro.mp4 becomes streamingAssetsPath/intro.mp4.
            VideoPlayer.source = VideoSource.Url;
            videoPlayer.targetCamera = _mainCamera;
            videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            videoPlayer.url = Path.Combine(Application.streamingAssetsPath, videoFile);
            videoPlayer.isLooping = looping;
            videoPlayer.errorReceived += VideoPlayerOnErrorReceived;

            StartCoroutine(PlayVideo());
        }
        
        public void PlayVideoClip(string videoFile, bool looping = true)
        {
            VideoPlayer.source = VideoSource.VideoClip;

            // videoFile is a Resources path without an extension; the cast gives null when nothing
            // is found or the asset is not a VideoClip.
            var videoClip = Resources.Load(videoFile) as VideoClip;
            if (videoClip == null)
            {
                // A missing clip is reported through the finish callback with true, and nothing plays.
                VideoPlayerOnErrorReceived(VideoPlayer, "Cannot find video clip " + videoFile);
                return;
            }
            VideoPlayer.clip = videoClip;
            
            videoPlayer.targetCamera = _mainCamera;
            videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            videoPlayer.isLooping = looping;
            // FitInside fits the whole video inside the camera view without cropping.
            videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
            videoPlayer.errorReceived += VideoPlayerOnErrorReceived;

            StartCoroutine(PlayVideo());
        }

        private void VideoPlayerOnErrorReceived(VideoPlayer source, string message)
        {
            FinishPlayVideo(true);
            Debug.LogError("Play video error: " + message);
        }
        
        private IEnumerator PlayVideo()
        {
            // Expects an AudioSource on the same object. The single audio track is sent there at
            // the BGM volume, which is read once when playback starts.
            var audioSource = videoPlayer.GetComponent<AudioSource>();
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            var trackCount = 1;
            videoPlayer.controlledAudioTrackCount = (ushort)trackCount;
            videoPlayer.EnableAudioTrack(0, true);
            videoPlayer.SetTargetAudioSource(0, audioSource);
            audioSource.volume = SystemSaveDataController.Instance.BgmVolume;

            videoPlayer.Prepare();

            // Waits each frame until Prepare finishes, then waits while the video is playing; a
            // looping video stays in the second loop until it is stopped.
            while (!videoPlayer.isPrepared)
            {
                yield return null;
            }

            videoPlayer.Play();

            while (videoPlayer.isPlaying)
            {
                yield return null;
            }

            FinishPlayVideo(false);
        }

        private void FinishPlayVideo(bool error)
        {
            // Removes the component before calling the callback, so the next play gets a new
            // VideoPlayer through the property.
            gameObject.RemoveComponent<VideoPlayer>(true);
            onVideoFinished(error);
        }

        public void StopVideo()
        {
            Debug.Log("Stop video");
            if (videoPlayer == null)
                return;
            
            if (videoPlayer.isPlaying)
            {
                StopCoroutine(PlayVideo());
                videoPlayer.Stop();
            }
        }

        /// <summary>
        /// Cleared by CoPlayVideo when it starts waiting and set by the finish handler.
        /// </summary>
        private bool _playNext = true;
    }
}
