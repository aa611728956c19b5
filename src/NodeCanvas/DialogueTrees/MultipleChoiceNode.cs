/*
 * Presents the player with a set of dialogue choices and branches the tree on the one picked. On
 * execution, each choice whose condition passes for the final actor is resolved to a statement,
 * possibly localized, and mapped to its position in the choice list. That map is sent in a
 * multiple-choice request together with the OnOptionSelected callback. The node stays Running
 * until the callback fires; the callback optionally has the actor say the chosen line, then
 * continues along the out-connection with the same index.
 */
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{

    [Name("Multiple Choice")]
    [Description("Prompt a Dialogue Multiple Choice.")]
    [Category("Branch")]
    [Color("b3ff7f")]
    [Icon("List")]
    public class MultipleChoiceNode : DTNode
    {
        [SliderField(0, 10)]
        public float availableTime;
        public bool saySelection; // say the selection aswell
        public bool ShowFrame = false;

        [Node.AutoSortWithChildrenConnections]
        [SerializeField] private List<Choice> availableChoices = new List<Choice>();

        /// <summary>
        /// There is one out-connection per choice, so a choice's list index is also the connection
        /// index passed to Continue.
        /// </summary>
        public override int maxOutConnections => availableChoices.Count;
        public override bool requireActorSelection => true;

        protected override Status OnExecute(Component agent, IBlackboard bb)
        {
            if (outConnections.Count == 0) { return Error("There are no connections to the Multiple Choice Node!"); }

            //Gatekeeper. Check and take into account available choices' conditions if any.
            var availableStatements = new Dictionary<IStatement, int>();
            for (var i = 0; i < availableChoices.Count; i++)
            {
                var choice = availableChoices[i];
                // A choice with no condition is always offered; otherwise its condition is checked
                // once against the final actor's transform.
                if (choice.condition == null || choice.condition.CheckOnce(finalActor.transform, bb))
                {
                    var statement = availableChoices[i].GetFinalStatement(bb, DLGTree);
                    // The map is keyed on the resolved statement and stores the choice's original
                    // index, so hidden choices leave gaps. With choices 0, 1 and 2 and choice 1's
                    // condition failing, the map holds indices 0 and 2, and picking the last
                    // option continues on connection 2. Assigning through the indexer means a
                    // statement equal to an earlier key replaces that key's index instead of
                    // throwing.
                    availableStatements[statement] = i;
                }
            }

            // When every choice has been filtered out there is nothing to ask, so the whole tree
            // is stopped as unsuccessful and the node fails.
            if(availableStatements.Count == 0)
            {
                DLGTree.Stop(false);
                return Status.Failure;
            }

            DialogueTree.RequestMultipleChoices(new MultipleChoiceRequestInfo(finalActor, availableStatements, availableTime, OnOptionSelected) { showLastStatement = true, ShowFrame = ShowFrame});
            return Status.Running;
        }       

        /// <summary>
        /// Receives the value stored in the availableStatements map, which is the choice's index in
        /// availableChoices, not its position among the offered options.
        /// </summary>
        void OnOptionSelected(int index)
        {
            status = Status.Success;
            // When the selection is spoken, the branch is taken only after the subtitle request
            // calls back, so the line finishes before the next node runs. Here the statement is
            // resolved again, against graphBlackboard.
            if (saySelection)
            {
                var finalSelection = availableChoices[index].GetFinalStatement(graphBlackboard, DLGTree);
                DialogueTree.RequestSubtitles(new SubtitlesRequestInfo(finalActor, finalSelection, () => DLGTree.Continue(index)));
            }
            else { DLGTree.Continue(index); }
        }

        /// <summary>
        /// A dialogue choice container
        /// </summary>
        [Serializable]
        public class Choice
        {
            public Statement statement;

            /// <summary>
            /// 是否使用多语言系统加载文本
            /// </summary>
            [Tooltip("是否使用多语言系统加载文本")]
            public bool useLocalizedText = false;

            /// <summary>
            /// 用于本地化的key
            /// </summary>
            [Tooltip("用于本地化的key")]
            public string localizationKey;

            public ConditionTask condition;

            public bool isUnfolded = true;

            public Choice() { }
            public Choice(Statement statement)
            {
                this.statement = statement;
            }

            /// <summary>
            /// 获取 Choice 的最终文本（优先使用多语言）
            /// </summary>
            public IStatement GetFinalStatement(IBlackboard bb, DialogueTree dlg)
            {
                // Localized text is used only when the flag is set and a key is given. Otherwise,
                // or when the key is not in LanguageLoader.LocalizedTexts, the serialized
                // statement is processed instead.
                if (useLocalizedText && !string.IsNullOrEmpty(localizationKey))
                {
                    if (LanguageLoader.LocalizedTexts.TryGetValue(localizationKey, out var localizedText))
                    {
                        // 保留原有 audio/meta，替换文本
                        var newStatement = new Statement(localizedText)
                        {
                            audio = statement.audio,
                            meta = statement.meta,
                            HistoryKey = localizationKey
                        };

                        // Brackets are processed on the new copy, not on the serialized statement.
                        return newStatement.ProcessStatementBrackets(bb, dlg);
                    }
                    else
                    {
                        Debug.LogWarning($"[MultipleChoiceNode] Missing localization key: '{localizationKey}', fallback to raw text.");
                    }
                }

                // fallback 到原始文本
                return statement.ProcessStatementBrackets(bb, dlg);
            }

            /// <summary>
            /// Localized choices show "[L] " plus the key and others show their raw text; the
            /// result is "&lt;Empty&gt;" when the statement or its text is null.
            /// </summary>
            public string GetPreviewText()
            {
                if (useLocalizedText && !string.IsNullOrEmpty(localizationKey))
                    return "[L] " + localizationKey;

                return statement?.text ?? "<Empty>";
            }
        }
    }
}
