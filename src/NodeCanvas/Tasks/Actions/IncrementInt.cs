/*
 * Adds increment to a blackboard int and ends with success in the same call; a value of 5 with the
 * default increment 1 becomes 6, and a negative increment subtracts.
 */
using UnityEngine;


using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{

    [Category("Custom")]
    [Description("增加一个 BlackBoard 中的 int 类型变量的值")]

    public class IncrementInt : ActionTask
    {
        public int increment=1; // 增加的值
        [BlackboardOnly] // 限制 BBParameter 仅使用黑板变量
        public BBParameter<int> targetValue;
        protected override void OnExecute()
        {
            targetValue.value+=increment; // 增加 targetValue 的值
            EndAction(true); // 结束动作并标记为成功
        }
    }
}
