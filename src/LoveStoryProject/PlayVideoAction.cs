/*
 * Graph action that plays folder/fileName (by default Video/fileName) through the shared video
 * player and keeps running until the player's finish callback, which records the video and ends
 * the action.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using UnityEngine.UI;

namespace LoveStoryProject
{
    [Name("PlayVideoAction", 0)]
    [Category("Custom")]
    public class PlayVideoAction : ActionTask
    {
        public string folder = "Video";

        public string fileName;

        public bool loop;

        private bool canSkip;

        protected override void OnExecute()
        {
            base.OnExecute();
            // Skipping is enabled by CheckVideo on the same fileName that OnFinished later passes
            // to AddVideo.
            canSkip = SystemSaveDataController.Instance.CheckVideo(fileName);

            if (SimpleVideoPlayer.Instance != null)
            {
                SimpleVideoPlayer.Instance.Play(folder + "/" + fileName, loop, OnFinished);
            }
            else
            {
                Debug.LogError("SimpleVideoPlayer.Instance is null");
                EndAction(false);
            }
        }

        private void OnFinished(bool success)
        {
            // The success flag is ignored: the video is recorded and the action succeeds either
            // way.
            SystemSaveDataController.Instance.AddVideo(fileName);
            EndAction(true);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // With skipping enabled, a left-button press stops playback.
            if (canSkip && InputUtil.GetMouseButtonDown(0))
            {
                SimpleVideoPlayer.Instance.StopVideo();
            }
        }

        protected override void OnStop(bool interrupted)
        {
            base.OnStop(interrupted);
            // Without this, an interrupted action would leave the video playing.
            if (interrupted && SimpleVideoPlayer.Instance != null)
            {
                SimpleVideoPlayer.Instance.StopVideo();
            }
        }
    }
}
