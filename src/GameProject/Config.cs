/*
 * Runs a settings screen. Open fades the canvas in, rereads the system save data and copies it
 * into sliders and toggle groups. Close writes the save data back and fades out. The isInit flag
 * is false while LoadValues pushes stored values into the controls, so any setter or handler
 * called during that push returns early instead of writing the values back or playing sounds. Once
 * loaded, each handler writes one setting into SystemSaveDataController, recolours its toggle
 * group through ConfigToggle and raises a ButtonClickSe event.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LoveStoryProject;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;

namespace GameProject
{
    /// <summary> コンフィグUIマネージャ </summary>
    public class Config : MonoBehaviour
    {
        /// <summary>表示、非表示切り替え用（フェードイン、アウト)</summary>
        public CanvasGroup canvasGroup;
        
        /// <summary>
        /// Each control below may be left unassigned in the inspector; LoadValues checks every one
        /// for null before using it.
        /// </summary>
        [SerializeField]
        protected Slider sliderMessageSpeed;

        [SerializeField]
        protected Slider sliderAutoBrPageSpeed;
        
        [SerializeField]
        protected Slider sliderSoundMasterVolume;

        [SerializeField]
        protected Slider sliderBgmVolume;

        [SerializeField]
        protected Slider sliderSeVolume;

        [SerializeField]
        protected Slider sliderVoiceVolume;

        [SerializeField]
        protected HLToggleGroupIndexed languageToggleGroup;

        [SerializeField]
        protected HLToggleGroupIndexed fullscreenToggleGroup;

        [SerializeField]
        protected HLToggleGroupIndexed windowModeTypeToggleGroup;

        [SerializeField]
        protected HLToggleGroupIndexed radioButtonsVoiceStopType;
        
        [SerializeField] 
        protected HLToggleGroupIndexed skipUnreadToggleGroup;

        
        /// <summary>システムセーブファイルのデータ </summary>
        protected SystemSaveDataController systemSaveDataController;
        /// <summary>
        /// Fetches SystemSaveDataController.Instance on first use and caches it. The global::
        /// prefix makes the name resolve to the type rather than to this property.
        /// </summary>
        public SystemSaveDataController SystemSaveDataController
        {
            get
            {
                if (systemSaveDataController == null)
                {
                    systemSaveDataController = global::SystemSaveDataController.Instance;
                }
                return systemSaveDataController;
            }
        }


        /// <summary>メッセージウィンドウの文字表示速度、set専用</summary>
        public virtual float MessageSpeed
        {
            // Ignored until LoadValues has finished, so a value pushed into the slider while
            // loading is not written straight back into the save data.
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.MessageSpeed = value;
            }
        }

        /// <summary>自動改ページの文字表示速度、set専用</summary>
        public virtual float AutoBrPageSpeed
        {
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.AutoPageWaitSpeed = value;
            }
        }

        /// <summary>
        /// Master volume, set only; like the other setters here it does nothing while IsInit is
        /// false.
        /// </summary>
        public virtual float SoundMasterVolume
        {
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.SoundMasterVolume = value;
            }
        }

        /// <summary>BGMの全体ボリューム、set専用</summary>
        public virtual float BgmVolume
        {
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.BgmVolume = value;
            }
        }

        /// <summary>SEの全体ボリューム、set専用</summary>
        public virtual float SfxVolume
        {
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.SfxVolume = value;
            }
        }

        /// <summary>ボイスの全体ボリューム、set専用</summary>
        public virtual float VoiceVolume
        {
            set
            {
                if (!IsInit)
                {
                    return;
                }
                SystemSaveDataController.VoiceVolume = value;
            }
        }

        /// <summary>初期化オブジェクトが有効かどうか</summary>
        public virtual bool IsInit
        {
            get { return isInit; }
            set { isInit = value; }
        }
        /// <summary>
        /// False from creation until the first Open completes LoadValues, and false again during
        /// every reload.
        /// </summary>
        protected bool isInit;

        /// <summary>Activeで有効、非表示かを見る、get専用</summary>
        public bool IsOpen
        {
            get
            {
                // Follows activeSelf, so it stays true through the fade-out until the tween's
                // OnComplete deactivates the object.
                return gameObject.activeSelf;
            }
        }

        //----------------------------------------------------------------
        // 表示、非表示の処理

        /// <summary>表示</summary>
        public void Open()
        {
            // Kills any running fade, such as a Close still in progress, without completing it, so
            // that fade's OnComplete cannot deactivate the object after this Open.
            canvasGroup.DOKill();
            // Starts fully transparent and fades linearly to 1 over 0.3 seconds; raycasts are
            // blocked only once the fade has finished, so clicks reach the controls only after it
            // ends.
            canvasGroup.alpha = 0;
            //操作無効にする
            canvasGroup.blocksRaycasts = false;
            gameObject.SetActive(true);
            canvasGroup.DOFade(1, 0.3f)
                .SetEase(Ease.Linear)
                .OnComplete(()=> {
                    //操作可能にする 
                    canvasGroup.blocksRaycasts = true;
                });

            //呼び出すたびにスライダー、トグルボタンの数値を更新
            LoadValues();
        }

        /// <summary>
        /// Rereads the save file and copies each stored setting into its control with isInit set to
        /// false. Handlers fired by these assignments therefore return early, and
        /// PlayToggleGroupFeedbacks only recolours toggles without playing feedback. isInit becomes
        /// true as the last step.
        /// </summary>
        private void LoadValues()
        {
            isInit = false;

            this.SystemSaveDataController.ReadSystemSaveData();
            
            if (languageToggleGroup)
            {
                languageToggleGroup.CurrentIndex = GetLanguageIndex(SystemSaveDataController.LangCode);
                PlayToggleGroupFeedbacks(languageToggleGroup);
            }

            if (windowModeTypeToggleGroup)
            {
                windowModeTypeToggleGroup.CurrentIndex = GetWindowModeIndex(SystemSaveDataController.WindowModeType);
                PlayToggleGroupFeedbacks(windowModeTypeToggleGroup);
            }
      
            if (fullscreenToggleGroup)
            {
                // Index 1 means on and 0 means off; OnFullScreenModeChanged and
                // OnSkipUnreadChanged use the same mapping in reverse.
                fullscreenToggleGroup.CurrentIndex = SystemSaveDataController.IsFullscreen ? 1 : 0;
                PlayToggleGroupFeedbacks(fullscreenToggleGroup);
            }

            if (skipUnreadToggleGroup)
            {
                skipUnreadToggleGroup.CurrentIndex = SystemSaveDataController.IsSkipUnread ? 1 : 0;
                PlayToggleGroupFeedbacks(skipUnreadToggleGroup);
            }

            if (sliderMessageSpeed)
            {
                sliderMessageSpeed.value = SystemSaveDataController.MessageSpeed;
            }

            if (sliderAutoBrPageSpeed)
            {
                sliderAutoBrPageSpeed.value= SystemSaveDataController.AutoPageWaitSpeed;
            }

            LoadSoundValues();

            isInit = true;
        }

        /// <summary>
        /// True while the restore-defaults yes/no dialogue is showing; Update ignores right clicks
        /// during that time.
        /// </summary>
        private bool hasDialogueOpen;

        /// <summary>
        /// Called from LoadValues while isInit is false, so toggle recolouring here also skips the
        /// feedback animation.
        /// </summary>
        protected virtual void LoadSoundValues()
        {
            if (sliderSoundMasterVolume)
            {
                sliderSoundMasterVolume.value = SystemSaveDataController.SoundMasterVolume;
            }

            if (sliderBgmVolume)
            {
                sliderBgmVolume.value = SystemSaveDataController.BgmVolume;
            }

            if (sliderSeVolume)
            {
                sliderSeVolume.value = SystemSaveDataController.SfxVolume;
            }

            if (sliderVoiceVolume)
            {
                sliderVoiceVolume.value = SystemSaveDataController.VoiceVolume;
            }

            if (radioButtonsVoiceStopType)
            {
                // OnNextVoice maps to index 0 and every other stop type to 1, matching
                // OnTapRadioButtonVoiceStopType.
                radioButtonsVoiceStopType.CurrentIndex = SystemSaveDataController.VoiceStopType == VoiceStopType.OnNextVoice ? 0 : 1;
                PlayToggleGroupFeedbacks(radioButtonsVoiceStopType);
            }
        }

        private void Update()
        {
            // A right click closes the screen, but only after loading has completed and never
            // while the defaults dialogue is open.
            if (!isInit || hasDialogueOpen)
                return;

            if (InputUtil.GetMouseButtonDown((int)MouseButton.Right))
            {
                OnTapBack();
            }
        }


        /// <summary>非表示</summary>
        public void Close()
        {
            //SystemSaveのセーブを呼ぶ
            SystemSaveDataController.WriteSystemSaveData();
            
            // Settings are written before the fade starts. The fade-out mirrors Open: input is
            // blocked at once, alpha runs from 1 to 0 over 0.3 seconds, and the object is
            // deactivated only when the tween completes. An Open during this fade kills the tween,
            // so the deactivation does not happen.
            canvasGroup.DOKill();
            canvasGroup.alpha = 1f;
            //操作無効にする
            canvasGroup.blocksRaycasts = false;
            canvasGroup.DOFade(0, 0.3f)
                .SetEase(Ease.Linear)
                .OnComplete(()=> {
                    //コンフィグ画面を非表示
                    gameObject.SetActive(false); 
                });
        }

        /// <summary>
        /// Same as Close; Update calls it on a right click.
        /// </summary>
        public void OnTapBack()
        {
            Close();
        }

        /// <summary>
        /// Asks for confirmation. Yes resets the shared save data to its defaults and reloads every
        /// control through LoadValues; either answer clears hasDialogueOpen.
        /// </summary>
        public void OnTapDefaults()
        {
            if (!IsInit)
                return;

            var message = LanguageLoader.GetText(LocalizeKeys.RestoreDefaults);
            UIManager.Instance.yesNoDialogue.ShowYesNo(message, () =>
                {
                    var systemSaveData = global::SystemSaveDataController.Instance;
                    systemSaveData.ResetDefaults();
                    LoadValues();
                    this.hasDialogueOpen = false;
                },
                () =>
                {
                    this.hasDialogueOpen = false;
                });
            // Set once the dialogue has been shown, so Update stops reacting to right clicks until
            // one of the callbacks clears it.
            this.hasDialogueOpen = true;
        }

        /// <summary> 言語モードの切り替え </summary>
        public virtual void OnLanguageChanged(int index)
        {
            // Index 0 selects LanguageChoice.zh and index 1 selects en. Any other index leaves the
            // language unchanged but still plays feedback and notifies the handlers.
            if (!IsInit)
            {
                return;
            }

            if (index == 0)
            {
                Debug.Log("Change Language to Chinese.");
                SystemSaveDataController.LangCode = LanguageChoice.zh;
            }
            else if (index == 1)
            {
                Debug.Log("Change Language to English.");
                SystemSaveDataController.LangCode = LanguageChoice.en;
            }
            
            PlayToggleGroupFeedbacks(languageToggleGroup);
            PlayButtonClickSe();
            
            // Inactive objects are included, so hidden UI also refreshes its text for the new
            // language.
            const bool includeInactive = true;
            var onLangaugeHanddles = FindObjectsOfType<OnLangaugeHanddle>(includeInactive);
            foreach (var onLangaugeHanddle in onLangaugeHanddles)
            {
                onLangaugeHanddle.OnChangeLangaugeHanddle();
            }
        }
        
        /// <summary>
        /// Recolours every toggle in the group by its isOn state. A toggle's feedback plays only
        /// when isInit is true, which means a user change rather than loading. Each toggle must
        /// carry a ConfigToggle component.
        /// </summary>
        private void PlayToggleGroupFeedbacks(HLToggleGroupIndexed toggleGroup)
        {
            foreach (var toggle in toggleGroup.toggles)
            {
                toggle.GetComponent<ConfigToggle>().OnToggleValueChanged(toggle.isOn, isInit);
            }
        }

        private void PlayButtonClickSe()
        {
            // GameEventListener answers this event name by playing the button sound.
            var gameEvent = new MMGameEvent("ButtonClickSe");
            MMEventManager.TriggerEvent(gameEvent);
        }

        /// <summary>
        /// Reverse of OnLanguageChanged: en gives 1 and every other code gives 0.
        /// </summary>
        private int GetLanguageIndex(LanguageChoice langCode)
        {
            return langCode switch
            {
                LanguageChoice.en => 1,
                _ => 0
            };
        }

        /// <summary>
        /// Index 0 stops the voice at the next voice and index 1 stops it on click; any other index
        /// leaves the setting unchanged.
        /// </summary>
        public virtual void OnTapRadioButtonVoiceStopType(int index)
        {
            if (!IsInit)
                return;

            if (index == 0)
            {
                SystemSaveDataController.VoiceStopType = VoiceStopType.OnNextVoice;
            }
            else if (index == 1)
            {
                SystemSaveDataController.VoiceStopType = VoiceStopType.OnClick;
            }
            PlayToggleGroupFeedbacks(radioButtonsVoiceStopType);
            PlayButtonClickSe();
        }

        public virtual void OnFullScreenModeChanged(int index)
        {
            if (!IsInit)
                return;

            if (index == 0)
            {
                SystemSaveDataController.IsFullscreen = false;
            }
            else if (index == 1)
            {
                SystemSaveDataController.IsFullscreen = true;
            }
            PlayToggleGroupFeedbacks(fullscreenToggleGroup);
            PlayButtonClickSe();
        }

        public virtual void OnWindowModeChanged(int index)
        {
            if (!IsInit)
                return;
            // Indices 0, 1 and 2 select the 720p, 900p and 1080p window sizes.
            if (index == 0)
            {
                SystemSaveDataController.WindowModeType = WindowModeType.Window720p;
            }
            else if (index == 1)
            {
                SystemSaveDataController.WindowModeType = WindowModeType.Window900p;
            }
            else if (index == 2)
            {
                SystemSaveDataController.WindowModeType = WindowModeType.Window1080p;
            }

            // A window size leaves fullscreen, in the save as on the toggle.
            SystemSaveDataController.IsFullscreen = false;
            fullscreenToggleGroup.CurrentIndex = 0;
            
            PlayToggleGroupFeedbacks(windowModeTypeToggleGroup);
            PlayButtonClickSe();
        }

        /// <summary>
        /// Converts a stored window mode into its toggle index. Fullscreen shares index 2 with
        /// Window1080p, and any unlisted value gives 0.
        /// </summary>
        private int GetWindowModeIndex(WindowModeType windowModeType)
        {
            int index = 0;
            switch (windowModeType)
            {
                case WindowModeType.Window720p:
                    index = 0;
                    break;
                case WindowModeType.Window900p:
                    index = 1;
                    break;
                case WindowModeType.Window1080p:
                    index = 2;
                    break;
                case WindowModeType.Fullscreen:
                    index = 2;
                    break;
            }

            return index;
        }

        /// <summary>
        /// Index 1 sets IsSkipUnread to true and index 0 sets it to false; any other index leaves
        /// it unchanged.
        /// </summary>
        public virtual void OnSkipUnreadChanged(int index)
        {
            if (!isInit)
            {
                return;
            }
            
            if (index == 0)
            {
                SystemSaveDataController.IsSkipUnread = false;
            }
            else if (index == 1)
            {
                SystemSaveDataController.IsSkipUnread = true;
            }
            PlayToggleGroupFeedbacks(skipUnreadToggleGroup);
            PlayButtonClickSe();
        }
    }
}
