/*
 * Listens for MMGameEvents while enabled and dispatches on the event name. Two names open
 * localised yes/no dialogues for returning to the title or quitting, two open the save or load
 * screens, and ButtonClickSe plays the button sound. Any other name is ignored.
 */
using MoreMountains.Tools;
using UnityEngine;

namespace GameProject
{
    public class GameEventListener : MonoBehaviour, MMEventListener<MMGameEvent>
    {
        public BlackJumpAndSceneLoader titleSceneLoader;
        public void OnMMEvent(MMGameEvent gameEvent)
        {
            if (gameEvent.EventName == "YesNoTitle")
            {
                var message = LanguageLoader.GetText(LocalizeKeys.ReturnToTitle);
                UIManager.Instance.yesNoDialogue.ShowYesNo(message,
                    () =>
                    {
                        UIManager.Instance.SettingController.Close();
                        this.titleSceneLoader.OnButtonClickLoad();
                    },
                    () => { });
            }
            else if (gameEvent.EventName == "YesNoExit")
            {
                var message = LanguageLoader.GetText(LocalizeKeys.ExitGame);
                UIManager.Instance.yesNoDialogue.ShowYesNo(message,
                    () =>
                    {
                        // CanQuit is set before Application.Quit so that the Exit component's
                        // wantsToQuit handler lets the quit go ahead instead of asking again; the
                        // No answer resets it to false.
                        var exit = FindObjectOfType<LoveStoryProject.Exit>();
                        exit.CanQuit = true;
                        Application.Quit();
                    },
                        () =>
                        {
                            var exit = FindObjectOfType<LoveStoryProject.Exit>();
                            exit.CanQuit = false;
                        });
            }
            else if (gameEvent.EventName == "OpenSave")
            {
                UIManager.Instance.OpenSave();
            }
            else if (gameEvent.EventName == "OpenLoad")
            {
                UIManager.Instance.OpenLoad();
            }
            else if (gameEvent.EventName == "ButtonClickSe")
            {
                ButtonAudioClick.Instance.Play("Button");
            }
        }

        /// <summary>
        /// Registration follows the enabled state, so a disabled listener receives no events.
        /// </summary>
        void OnEnable()
        {
            this.MMEventStartListening<MMGameEvent>();
        }

        void OnDisable()
        {
            this.MMEventStopListening<MMGameEvent>();
        }
    }
}
