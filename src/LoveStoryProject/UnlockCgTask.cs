/*
 * Graph action that passes a CG name to the system save controller's AddCg and succeeds
 * immediately; the gallery queries the same controller with sprite names.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace LoveStoryProject
{
    [Category("Custom")]
    [Description("解锁CG")]
    public class UnlockCgTask : ActionTask
    {
        public string fileName = "CG1";

        protected override void OnExecute()
        {
            SystemSaveDataController.Instance.AddCg(fileName);
            EndAction(true);
        }
    }
}
