/*
 * NodeCanvas action where StopMusic true calls PauseMusic, a 1 s fade to silence followed by a
 * pause, and false calls ContinueMusic. The action ends with success at once without waiting for
 * the fade, and fails when no GameAudioController exists.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using DG.Tweening;



namespace NodeCanvas.Tasks.Actions
{
    [Category("Audio")]
    [Description("Stop music or sound effect with fade out using GameAudioController.")]
    public class MusicController : ActionTask
    {
        [Tooltip("True to stop background music, false to stop sound effect.")]
        public bool StopMusic = true;

        protected override void OnExecute()
        {
            if (GameAudioController.Instance == null)
            {
                Debug.LogWarning("StopAudioTask: GameAudioController.Instance is null.");
                EndAction(false);
                return;
            }
            if (StopMusic)
            {
                GameAudioController.Instance.PauseMusic();
            }
            else
            {
                GameAudioController.Instance.ContinueMusic();
            }
            EndAction();
        }
    }
}
