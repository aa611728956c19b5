using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
    // 延时
    [Name("DelayAction")]
    [Category("Custom")]

    public class DelayAction : ActionTask
    {
        public float delayTime = 1f; // 延时时间（单位：秒）
        private float timer = 0f; // 计时器
        private float skippedDelayTime;

        // 在任务开始时重置计时器
        protected override void OnExecute()
        {
            timer = 0f; // 重置计时器
            // Converted on each execution from the configured delayTime, which stays as set.
            skippedDelayTime = UIManager.Instance.ToSkippedTime(delayTime);
        }

        // 更新计时器，当计时器超过延时时间时结束动作
        protected override void OnUpdate()
        {
            // Uses scaled time, so Time.timeScale stretches or freezes the delay.
            timer += Time.deltaTime; // 增加计时器的时间
            if (timer >= skippedDelayTime)
            {
                EndAction(true); // 结束动作，并标记为成功
            }
        }

        // 任务停止时，重置计时器
        protected override void OnStop()
        {
            timer = 0f;
        }
    }
}
