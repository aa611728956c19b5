/*
 * Graph action that appends one backlog entry built from the actor name and text fields, then
 * finishes successfully at once without waiting.
 */
using LoveStoryProject;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace LoveStoryProject
{
    [Category("Custom")]
    [Description("添加Backlog")]
    public class AddBacklogTask : ActionTask
    {
        public string ActorName = "";
        public string Text = "";

        protected override void OnExecute()
        {
            BacklogData data = new BacklogData();
            data.Name = ActorName;
            data.Text = Text;
            UIManager.Instance.backlog.AddLog(data);
            EndAction(true);
        }
    }
}
