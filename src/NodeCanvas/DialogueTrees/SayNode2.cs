/*
 * Has the selected actor speak one statement as a subtitle, optionally replacing its text with a
 * localized string looked up by key. When the key is not yet in LanguageLoader.LocalizedTexts, a
 * coroutine polls for it and speaks once it appears. On both paths the node reports Running until
 * the subtitle request calls OnStatementFinish, which marks success and continues on the first
 * out-connection. Two helpers inspect the next node's animator trigger and compare colours.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using NodeCanvas.DialogueTrees;
using System.Collections;

namespace NodeCanvas.DialogueTrees
{

    /// <summary>
    /// Make selected Actor talk using a Statement object.
    /// </summary>
    [Name("Say2")]
    [Description("Make the selected Dialogue Actor talk. You can make the text more dynamic by using variable names and actor names in square brackets\ne.g. [myVarName] or [Global/myVarName]")]
    public class SayNode2 : DTNode
    {
		//可进行多语言替换
		public bool MultipleLanguageString;
        /// <summary>
        /// Key looked up in LanguageLoader.LocalizedTexts when MultipleLanguageString is set.
        /// </summary>
        public string MultipleLanguageShow;

        [SerializeField]
        public Statement statement = new Statement("This is a dialogue text");

        public override bool requireActorSelection => true;

        protected override Status OnExecute(Component agent, IBlackboard bb)
        {
            if (MultipleLanguageString)
            {
                if (!string.IsNullOrEmpty(MultipleLanguageShow) &&
                    LanguageLoader.LocalizedTexts.TryGetValue(MultipleLanguageShow, out var localizedText))
                {
                    // The localized statement takes its text from the table and its audio from the
                    // serialized statement.
                    return ExecuteSay(bb, new Statement(localizedText, statement.audio));
                }
                else
                {
                    Debug.LogWarning($"[SayNode] 未找到多语言Key: {MultipleLanguageShow}，等待加载...");
                    // The node stays Running while waiting. The coroutine itself issues the
                    // subtitle request, so the tree advances through OnStatementFinish, as on the
                    // direct path.
                    StartCoroutine(WaitForLocalizedKey(bb));
                    return Status.Running;
                }
            }

            return ExecuteSay(bb, statement);
        }

        private IEnumerator WaitForLocalizedKey(IBlackboard bb)
        {
            string localizedText;
            // Retries every 0.1 seconds with no limit, ending only once the key is non-empty and
            // present in the table.
            while (string.IsNullOrEmpty(MultipleLanguageShow) ||
                   !LanguageLoader.LocalizedTexts.TryGetValue(MultipleLanguageShow, out localizedText))
            {
                yield return new WaitForSeconds(0.1f); // 每0.1秒尝试
            }

            // The returned status is discarded here; the node's status changes only through
            // OnStatementFinish.
            ExecuteSay(bb, new Statement(localizedText, statement.audio));
        }

        private Status ExecuteSay(IBlackboard bb, Statement finalStatement)
        {
            // 处理动态文本
            var processedStatement = finalStatement.ProcessStatementBrackets(bb, DLGTree);

            // UI 统一调用
            DialogueTree.RequestSubtitles(new SubtitlesRequestInfo(finalActor, processedStatement, OnStatementFinish));

            // Running is returned after the request is made because completion arrives later,
            // through the OnStatementFinish callback.
            return Status.Running;
        }

        /// <summary>
        /// Returns the NeedWaitingFor flag of a SetAnimatorTrigger action on the first
        /// out-connection's target node. It returns false when there is no connection, when the
        /// target is not an ActionNode, or when its action is another type.
        /// </summary>
        public bool HasNextActionNodeWith()
        {
            // 判断下一个节点类型和触发器条件
            if(outConnections != null && outConnections.Count>0)
            {
                ActionNode action = outConnections[0].targetNode as ActionNode;
                if(action != null)
                {
                    SetAnimatorTrigger trigger = action.action as SetAnimatorTrigger;
                    if(trigger != null)
                    {
                        return trigger.NeedWaitingFor;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        void OnStatementFinish()
        {
            status = Status.Success;
            // Always continues on connection 0.
            DLGTree.Continue(0);
        }

        /// <summary>
        /// Compares only red, green and blue, ignoring alpha. Each channel must differ by strictly
        /// less than the tolerance, so 0.5 against 0.505 matches while 0.5 against 0.52 does not.
        /// </summary>
        bool ColorsAreApproximatelyEqual(Color a, Color b, float tolerance = 0.01f)
        {
            return Mathf.Abs(a.r - b.r) < tolerance &&
                Mathf.Abs(a.g - b.g) < tolerance &&
                Mathf.Abs(a.b - b.b) < tolerance;
        }

    }
}
