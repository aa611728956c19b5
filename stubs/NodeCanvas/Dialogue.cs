// Stand-in for NodeCanvas.DialogueTrees actors, statements and the subtitle/choice request infos sent to the dialogue UI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    public interface IDialogueActor
    {
        string name { get; }
        Transform transform { get; }
    }

    /// <summary>A speaker: a display name kept apart from its GameObject's name, and the colour of its text.</summary>
    public class DialogueActor : MonoBehaviour, IDialogueActor
    {
        [SerializeField] protected string _name;
        [SerializeField] protected Color _dialogueColor = Color.white;
        /// <summary>String-table key of the display name (used by OnChangeLanguageTo).</summary>
        public string nameKey;

        /// <summary>Display name (defaults to the GameObject's name). nameKey follows it: kept while its text is the name,
        /// else the current table's key for the name (none for a name not in the table).</summary>
        public new string name
        {
            get => string.IsNullOrEmpty(_name) ? gameObject.name : _name;
            set
            {
                if (nameKey == null || !LanguageLoader.LocalizedTexts.TryGetValue(nameKey, out var text) || text != value)
                    nameKey = LanguageLoader.LocalizedTexts.FirstOrDefault(e => e.Value == value).Key;
                _name = value;
            }
        }

        public Color dialogueColor => _dialogueColor;

        public void SetDialogueColor(Color color) => _dialogueColor = color;

        /// <summary>Takes the display name from the current language table when nameKey is there.</summary>
        public void OnChangeLanguageTo()
        {
            if (!string.IsNullOrEmpty(nameKey) && LanguageLoader.LocalizedTexts.TryGetValue(nameKey, out var text))
                name = text;
        }
    }

    public interface IStatement
    {
        string text { get; }
        AudioClip audio { get; }
    }

    [Serializable]
    public class Statement : IStatement
    {
        static readonly Regex Brackets = new Regex(@"\[([^\[\]]+)\]");

        [SerializeField] private string _text = string.Empty;
        [SerializeField] private AudioClip _audio;
        [SerializeField] private string _meta = string.Empty;
        [SerializeField] private string _historyKey;

        public Statement() { }
        public Statement(string text) { _text = text; }
        public Statement(string text, AudioClip audio) { _text = text; _audio = audio; }
        public Statement(string text, AudioClip audio, string meta) { _text = text; _audio = audio; _meta = meta; }

        public string text { get => _text; set => _text = value; }
        public AudioClip audio { get => _audio; set => _audio = value; }
        public string meta { get => _meta; set => _meta = value; }
        /// <summary>Key identifying the line for read history (game addition).</summary>
        public string HistoryKey { get => _historyKey; set => _historyKey = value; }

        /// <summary>A copy with [name] replaced by an actor's name or a variable of bb, and [Board/name] by a variable of that GlobalBlackboard.</summary>
        public IStatement ProcessStatementBrackets(IBlackboard bb, DialogueTree dialogue)
        {
            var result = Brackets.Replace(_text ?? string.Empty, m => Lookup(m.Groups[1].Value, bb, dialogue) ?? m.Value);
            return new Statement(result, _audio, _meta) { HistoryKey = _historyKey };
        }

        static string Lookup(string key, IBlackboard bb, DialogueTree dialogue)
        {
            var actor = dialogue?.ActorByName(key);
            if (actor != null) return actor.name;
            var v = GlobalBlackboard.Locate(key, bb, out var varName)?.GetVariable(varName);
            return v == null ? null : v.value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>A line for the UI to show; the UI calls Continue once when the line is done.</summary>
    public class SubtitlesRequestInfo
    {
        public IDialogueActor actor;
        public IStatement statement;
        public Action Continue;

        public SubtitlesRequestInfo(IDialogueActor actor, IStatement statement, Action callback)
        {
            this.actor = actor;
            this.statement = statement;
            var done = false;
            Continue = () => { if (done) return; done = true; callback?.Invoke(); };
        }
    }

    /// <summary>Choices for the UI: options maps each statement to the index passed to SelectOption.</summary>
    public class MultipleChoiceRequestInfo
    {
        public Dictionary<IStatement, int> options;
        /// <summary>Seconds to choose (0 = no limit).</summary>
        public float availableTime;
        public bool showLastStatement;
        /// <summary>Game flag: show the choice frame.</summary>
        public bool ShowFrame;
        public Action<int> SelectOption;

        public MultipleChoiceRequestInfo(IDialogueActor actor, Dictionary<IStatement, int> options, float availableTime, Action<int> callback)
        {
            this.options = options;
            this.availableTime = availableTime;
            var done = false;
            SelectOption = i => { if (done) return; done = true; callback?.Invoke(i); };
        }
    }
}
