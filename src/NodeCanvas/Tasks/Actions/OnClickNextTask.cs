using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
    [Name("OnClickNextAction")]
    [Category("Custom")]
    public class OnClickNextTask : ActionTask
    {
        private bool IsClicked;

        protected override void OnExecute()
        {
            base.OnExecute();
            // Reset on every execution so a click from an earlier run doesn't carry over.
            IsClicked = false;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // A fresh left click or Space press is needed; a button still held from before is not one.
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                IsClicked = true;
            }

            if (IsClicked)
            {
                EndAction(true);
            }
        }
    }
}
