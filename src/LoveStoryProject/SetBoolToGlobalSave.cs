/*
 * Graph action that writes a bool to a named global blackboard variable and saves the blackboard;
 * the "hasClear" variable is also mirrored into the system save data.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace LoveStoryProject
{
    [Category("Custom")]
    public class SetBoolToGlobalSave : ActionTask
    {
        public string GlobalBlackBoardKey = "GlobalSave";

        public string GlobalParamName = "hasClear";

        public bool value = false;
        Blackboard globalBlackboard;

        protected override void OnExecute()
        {
            globalBlackboard = NodeCanvas.Framework.GlobalBlackboard.Find(GlobalBlackBoardKey);
            // A missing blackboard fails the action without writing anything.
            if (globalBlackboard == null)
            {
                Debug.LogError($"GlobalBlackBoardKey {GlobalBlackBoardKey} not found");
                EndAction(false);
                return;
            }
            globalBlackboard.SetVariableValue(GlobalParamName, value);
            globalBlackboard.Save();

            // Only this name is copied to IsClear and written out; other names stay in the
            // blackboard alone.
            if (GlobalParamName.Equals("hasClear"))
            {
                SystemSaveDataController.Instance.IsClear = value;
                SystemSaveDataController.Instance.WriteSystemSaveData();
            }
            EndAction(true);
        }
    }
}
