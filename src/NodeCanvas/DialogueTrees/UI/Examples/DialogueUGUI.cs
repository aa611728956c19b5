// The game's own DialogueUGUI (its source is missing; written from its callers).
using System;
using System.Collections.Generic;
using System.Linq;
using LoveStoryProject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NodeCanvas.DialogueTrees.UI.Examples
{
    /// <summary>
    /// Listens to the dialogue tree's subtitle and choice requests. A line is cut into rows by
    /// SpeecController and typed out a page at a time (a page holds SpeecController.lines rows). A
    /// click or the advance key completes a page still appearing, then shows the next page or
    /// continues the tree; auto and skip modes advance by themselves. Hiding the window hides
    /// MainGameUI's bar with it until the window shows again.
    /// </summary>
    public class DialogueUGUI : MonoBehaviour
    {
        public RectTransform subtitlesGroup;
        public TextMeshProUGUI actorName;
        public SpeecController speecController;
        public RectTransform optionsGroup;
        public Button choiceButtonPrefab;      // a Button with a TextMeshProUGUI child
        public GameObject choiceFrame;
        public MainGameUI mainGameUI;

        [SerializeField] private float minCharsPerSecond = 10f;   // at MessageSpeed 0; at 1 a page shows at once
        [SerializeField] private float maxCharsPerSecond = 100f;
        [SerializeField] private float skipLineTime = 1f;         // shortened by UIManager.ToSkippedTime
        [SerializeField] private float voiceButtonGap = 20f;      // between the text's end and the replay button

        public bool autoMode { get; set; }
        public bool skipMode { get; set; }

        private SubtitlesRequestInfo _current;
        private MultipleChoiceRequestInfo _choice;
        private readonly List<Button> _buttons = new List<Button>();
        private int _firstOption = -1;
        private float _choiceTimeLeft;

        private string[] _lines = new string[0];
        private int _page;
        private int _pageLength;
        private float _shown;
        private float _waited;
        private bool _pageDone;
        private bool _currentRead;
        private string _voiceName;
        private string _loadedText;

        private bool _hidden;
        private bool _hiddenWindow;
        private bool _hiddenOptions;
        private bool _hiddenFrame;
        private int _inputBlockedFrame = -1;

        private static GameAudioController Audio => GameAudioController.Instance;
        private static SystemSaveDataController Settings => SystemSaveDataController.Instance;
        private int Rows => Math.Max(1, speecController.lines);
        private string[] PageRows => _lines.Skip(_page * Rows).Take(Rows).ToArray();
        private bool HasNextPage => (_page + 1) * Rows < _lines.Length;

        private void OnEnable()
        {
            DialogueTree.OnSubtitlesRequest += OnSubtitlesRequest;
            DialogueTree.OnMultipleChoiceRequest += OnMultipleChoiceRequest;
            DialogueTree.OnDialogueStarted += OnDialogueStarted;
            DialogueTree.OnDialogueFinished += OnDialogueFinished;
        }

        private void OnDisable()
        {
            DialogueTree.OnSubtitlesRequest -= OnSubtitlesRequest;
            DialogueTree.OnMultipleChoiceRequest -= OnMultipleChoiceRequest;
            DialogueTree.OnDialogueStarted -= OnDialogueStarted;
            DialogueTree.OnDialogueFinished -= OnDialogueFinished;
        }

        private void OnDialogueStarted(DialogueTree tree)
        {
            Unhide();
        }

        private void OnDialogueFinished(DialogueTree tree)
        {
            _current = null;
            Unhide();
            ClearChoices();
            SetWindow(false);
            if (UIManager.Instance && UIManager.Instance.Status == UIManager.UiStatus.MessageWindow)
                UIManager.Instance.Status = UIManager.UiStatus.Default;
        }

        private void OnSubtitlesRequest(SubtitlesRequestInfo info)
        {
            // The click that led here (a choice button, a Continue) must not also type this line out.
            _inputBlockedFrame = Time.frameCount;
            ClearChoices();
            _current = info;
            Unhide();
            if (UIManager.Instance)
            {
                UIManager.Instance.Status = UIManager.UiStatus.MessageWindow;
                UIManager.Instance.AddBacklog(info);
            }

            var statement = info.statement;
            string text = statement?.text ?? "";
            _voiceName = statement?.audio != null ? statement.audio.name : null;
            _currentRead = CheckRead(statement);
            if (skipMode && !_currentRead && !Settings.IsSkipUnread)
                CancelSkip();

            // A line OnLoadSaveData already showed in full is not typed out again.
            ShowLine(info.actor != null ? info.actor.name : "", text, ActorColor(info.actor), skipMode || text == _loadedText);
            _loadedText = null;

            mainGameUI.replayVoiceButton.gameObject.SetActive(_voiceName != null);
            // No voices while skipping.
            if (_voiceName != null && !skipMode && Audio)
                Audio.PlayVoice(_voiceName);
        }

        private void OnMultipleChoiceRequest(MultipleChoiceRequestInfo info)
        {
            _inputBlockedFrame = Time.frameCount;
            CancelAuto();
            CancelSkip();
            ClearChoices();
            _choice = info;
            Unhide();
            _choiceTimeLeft = info.availableTime;
            if (choiceFrame)
                choiceFrame.SetActive(info.ShowFrame);
            optionsGroup.gameObject.SetActive(true);

            foreach (var option in info.options)
            {
                int index = option.Value;
                var button = Instantiate(choiceButtonPrefab.gameObject, optionsGroup).GetComponent<Button>();
                button.gameObject.SetActive(true);
                var label = button.GetComponentInChildren<TextMeshProUGUI>();
                if (label)
                    label.text = option.Key.text;
                button.onClick.AddListener(() => SelectOption(index));
                _buttons.Add(button);
                if (_firstOption < 0)
                    _firstOption = index;
            }
        }

        private void Update()
        {
            if (UIManager.Instance && UIManager.Instance.HasUiOpen())
                return;
            bool pressed = Time.frameCount != _inputBlockedFrame &&
                           (Input.GetMouseButtonDown(0) || InputUtil.GetKeyDownReturn());

            if (_hidden)
            {
                if (pressed)
                    ShowAgain();
                return;
            }
            if (_choice != null)
            {
                // Time running out picks the first option shown.
                if (_choiceTimeLeft > 0)
                {
                    _choiceTimeLeft -= Time.deltaTime;
                    if (_choiceTimeLeft <= 0)
                        SelectOption(_firstOption);
                }
                return;
            }
            if (_current == null)
                return;
            if (skipMode && !_currentRead && !Settings.IsSkipUnread)
                CancelSkip();

            if (!_pageDone)
            {
                float speed = CharsPerSecond();
                if (pressed || skipMode || speed <= 0)
                {
                    _shown = _pageLength;
                }
                else
                {
                    _shown += speed * Time.deltaTime;
                }
                Reveal((int)_shown);
            }
            else if (pressed)
            {
                Advance();
            }
            else if (skipMode)
            {
                _waited += Time.deltaTime;
                if (_waited >= UIManager.Instance.ToSkippedTime(skipLineTime))
                    Advance();
            }
            else if (autoMode)
            {
                // The wait starts once the voice has ended.
                if (Audio && Audio.VoiceAudio.isPlaying)
                {
                    _waited = 0;
                }
                else
                {
                    _waited += Time.deltaTime;
                }
                if (_waited >= AutoWaitTime())
                    Advance();
            }
        }

        private void ShowLine(string characterName, string text, Color color, bool instant)
        {
            speecController.Init();
            SetWindow(true);
            actorName.text = characterName ?? "";
            actorName.gameObject.SetActive(!string.IsNullOrEmpty(characterName));
            speecController.setTextColor(color);
            _lines = speecController.GetStringLine(text ?? "");
            ShowPage(0, instant);
        }

        private void ShowPage(int page, bool instant)
        {
            _page = page;
            _waited = 0;
            var rows = PageRows;
            speecController.ClearInput();
            speecController.InputTextSetOffset(rows);
            _pageLength = rows.Sum(r => r.Length);
            if (rows.Length > 0)
                PlaceVoiceButton(rows[^1]);
            _shown = instant ? _pageLength : 0;
            Reveal((int)_shown);
        }

        // Shows the page's first count characters, row after row.
        private void Reveal(int count)
        {
            var rows = PageRows;
            int left = count;
            for (int i = 0; i < rows.Length; i++)
            {
                int take = Math.Max(0, Math.Min(left, rows[i].Length));
                speecController.InputText(rows[i].Substring(0, take), i);
                left -= take;
            }
            _pageDone = count >= _pageLength;
        }

        // SpeechControl centres a row in Width leaving a trailing 。 out of the measure, so the row ends at
        // that offset plus its full width.
        private void PlaceVoiceButton(string lastRow)
        {
            string measured = lastRow.EndsWith("。") ? lastRow.Substring(0, lastRow.Length - 1) : lastRow;
            float offset = (speecController.Width - speecController.GetPreferredValues(measured)) / 2;
            mainGameUI.UpdateVoicePosition(offset + speecController.GetPreferredValues(lastRow) + voiceButtonGap);
        }

        private float CharsPerSecond()
        {
            float speed = Mathf.Clamp(Settings.MessageSpeed, 0f, 1f);
            return speed >= 1f ? 0 : minCharsPerSecond + (maxCharsPerSecond - minCharsPerSecond) * speed;
        }

        // AutoPageWaitSpeed 0 waits autoPageWaitTimeMax seconds, 1 waits autoPageWaitTimeMin.
        private float AutoWaitTime()
        {
            var data = Settings.SaveData;
            float speed = Mathf.Clamp(Settings.AutoPageWaitSpeed, 0f, 1f);
            return data.autoPageWaitTimeMax + (data.autoPageWaitTimeMin - data.autoPageWaitTimeMax) * speed;
        }

        private static Color ActorColor(IDialogueActor actor)
        {
            var dialogueActor = actor as DialogueActor;
            return dialogueActor != null ? dialogueActor.dialogueColor : Color.white;
        }

        // Read state by the line's HistoryKey, or its text when it has none; this also records it.
        private static bool CheckRead(IStatement statement)
        {
            string key = (statement as Statement)?.HistoryKey;
            if (string.IsNullOrEmpty(key))
                key = statement?.text;
            return string.IsNullOrEmpty(key) || SaveDataController.Instance.CheckRead(key);
        }

        private void Advance()
        {
            if (HasNextPage)
            {
                ShowPage(_page + 1, skipMode);
                return;
            }
            if (skipMode || Settings.VoiceStopType == VoiceStopType.OnClick)
                StopPlayingVoice();

            // A line followed by an animation the tree waits for clears the stage meanwhile.
            var tree = DialogueTree.currentDialogue;
            if (tree != null && tree.currentNode is SayNode2 say && say.HasNextActionNodeWith())
                SetWindow(false);

            var info = _current;
            _current = null;
            _waited = 0;
            info.Continue(); // the tree may request the next line from inside Continue
        }

        private void SelectOption(int index)
        {
            if (_choice == null)
                return;
            var info = _choice;
            ClearChoices();
            info.SelectOption(index);
        }

        private void ClearChoices()
        {
            foreach (var button in _buttons)
            {
                if (button)
                    Destroy(button.gameObject);
            }
            _buttons.Clear();
            _choice = null;
            _firstOption = -1;
            if (optionsGroup)
                optionsGroup.gameObject.SetActive(false);
            if (choiceFrame)
                choiceFrame.SetActive(false);
        }

        private void SetWindow(bool show)
        {
            if (subtitlesGroup)
                subtitlesGroup.gameObject.SetActive(show);
        }

        // Hides the window and any choices until the next click or advance key, which only shows them again.
        public void HideMessageWindow()
        {
            if (_hidden)
                return;
            _hidden = true;
            _inputBlockedFrame = Time.frameCount;
            _hiddenWindow = subtitlesGroup && subtitlesGroup.gameObject.activeSelf;
            _hiddenOptions = optionsGroup && optionsGroup.gameObject.activeSelf;
            _hiddenFrame = choiceFrame && choiceFrame.activeSelf;
            ShowGroups(false, false, false);
            mainGameUI.Close();
        }

        private void ShowAgain()
        {
            Unhide();
            ShowGroups(_hiddenWindow, _hiddenOptions, _hiddenFrame);
        }

        // Whatever ends the hiding brings the bar back.
        private void Unhide()
        {
            if (_hidden)
                mainGameUI.Open();
            _hidden = false;
        }

        private void ShowGroups(bool window, bool options, bool frame)
        {
            SetWindow(window);
            if (optionsGroup)
                optionsGroup.gameObject.SetActive(options);
            if (choiceFrame)
                choiceFrame.SetActive(frame);
        }

        public void ReplayVoice()
        {
            if (_voiceName != null && Audio)
                Audio.PlayVoice(_voiceName);
        }

        public void StopPlayingVoice()
        {
            if (Audio)
                Audio.StopVoice();
        }

        // Turns auto mode off; the toggle follows (its handler in MainGameUI only sets autoMode and
        // sharedVariable again) and so does UIManager.sharedVariable.
        public void CancelAuto()
        {
            autoMode = false;
            mainGameUI.autoModeToggle.isOn = false;
            UIManager.Instance.sharedVariable.IsAuto = false;
        }

        public void CancelSkip()
        {
            skipMode = false;
            mainGameUI.skipModeToggle.isOn = false;
            UIManager.Instance.sharedVariable.IsSkip = false;
        }

        // After a load: shows the saved last line in full, unless the tree already shows a line of its own.
        // When the tree requests that same line again it is not typed out a second time.
        public void OnLoadSaveData(string characterName, string characterText)
        {
            Unhide();
            if (_current != null || string.IsNullOrEmpty(characterText))
                return;
            var actor = FindObjectsOfType<DialogueActor>(true).FirstOrDefault(a => a.name == characterName);
            if (UIManager.Instance)
                UIManager.Instance.Status = UIManager.UiStatus.MessageWindow;
            _voiceName = null;
            ShowLine(characterName, characterText, actor ? actor.dialogueColor : Color.white, true);
            _loadedText = characterText;
        }
    }
}
