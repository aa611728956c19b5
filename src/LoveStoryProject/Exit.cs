/*
 * Keeps one persistent Exit instance that intercepts Application.wantsToQuit. While CanQuit is
 * false, a quit request is cancelled and a localised yes/no dialogue is shown instead. Choosing
 * yes sets CanQuit and quits again, and that second request goes through. A newer instance
 * destroys the older instance's object and takes its place.
 */
using DG.Tweening.Plugins.Core.PathCore;
using GameProject;
using UnityEngine;
using UnityEngine.EventSystems;
using Utage;

namespace LoveStoryProject
{
    public class Exit : MonoBehaviour
    {
        public static Exit Instance;

        private bool _isShowing;
        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(Instance.gameObject);
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);

            AddEventListener();
        }

        private void AddEventListener()
        {
            Application.wantsToQuit += ApplicationOnWantsToQuit;
        }

        private void RemoveEventListener()
        {
            Application.wantsToQuit -= ApplicationOnWantsToQuit;
        }

        private void OnDestroy()
        {
            RemoveEventListener();
        }

        public bool CanQuit { get; set; }

        /// <summary>
        /// Returning false cancels this quit, and the dialogue then decides whether to quit.
        /// </summary>
        private bool ApplicationOnWantsToQuit()
        {
            Debug.Log($"ApplicationOnWantsToQuit: {CanQuit}");
            if (!CanQuit)
            {
                OnTapExit();
            }

            return CanQuit;
        }

        public virtual void OnTapExit()
        {
            // Returns early when any yes/no dialogue is open or this one is already showing, so
            // repeated quit requests do not stack dialogues.
            if (UIManager.Instance.yesNoDialogue.IsOpen || _isShowing)
                return;

            Debug.Log($"OnTapExit {CanQuit}");
            var exitMessage = LanguageLoader.GetText(LocalizeKeys.ExitGame);
            UIManager.Instance.yesNoDialogue.ShowYesNo(exitMessage,
                () =>
                {
                    Debug.Log("Quit Game.");
                    CanQuit = true;
                    _isShowing = false;
                    Application.Quit();
                },
                () =>
                {
                    CanQuit = false;
                    _isShowing = false;
                });
            _isShowing = true;
        }
    }
}
