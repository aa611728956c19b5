/*
 * Graph action that reads a named bool from a global blackboard and copies it into a bound
 * parameter.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace LoveStoryProject
{
    [Category("Custom")]
    public class GetBoolFromGlobalSave : ActionTask
    {
        public string GlobalBlackBoardKey = "GlobalSave";

        public string GlobalParamName = "hasClear";

        public BBParameter<bool> boolParam;
        Blackboard globalBlackboard;

        protected override void OnExecute()
        {
            globalBlackboard = NodeCanvas.Framework.GlobalBlackboard.Find(GlobalBlackBoardKey);
            // A missing blackboard ends the action as failed and leaves boolParam unchanged.
            if (globalBlackboard == null)
            {
                Debug.LogError($"GlobalBlackBoardKey {GlobalBlackBoardKey} not found");
                EndAction(false);
                return;
            }

            var val = globalBlackboard.GetVariableValue<bool>(GlobalParamName);

            Debug.Log($"{GlobalParamName} = {val}");
            // The value reaches the rest of the graph only through boolParam.
            boolParam.value = val;
            EndAction(true);
        }
    }
}
