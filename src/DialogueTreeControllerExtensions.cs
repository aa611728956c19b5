/*
 * Provides extension methods that move a NodeCanvas dialogue tree to a node picked by UID string.
 * JumpToNode stops the dialogue and finds the node, then starts a coroutine. One frame later the
 * coroutine stops the tree, enters that node and refreshes the graph. If running is true, it
 * restarts the graph after one more frame.
 */
using System.Collections;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;

public static class DialogueTreeControllerExtensions
{

    public static IEnumerator WaitingForJump(this DialogueTreeController controller, string nodeName, bool running)
    {
        // Waits at most one frame for the controller to start running; after that the jump
        // proceeds whether it is running or not.
        if (running && !controller.isRunning)
        {
            yield return null;
        }
        JumpToNode(controller, nodeName, running);

    }

    public static void JumpToNode(this DialogueTreeController controller, string nodeName, bool running)
    {
        // 停止当前对话
        controller.StopDialogue();
        // 激活对话树控制器
        controller.UpdateBehaviour();

        if (controller.graph == null)
        {
            Debug.LogWarning("Graph is null.");
            return;
        }

        // 查找目标节点
        var targetNode = controller.graph.allNodes.Find(n => n.UID.ToString() == nodeName);
        if (targetNode == null)
        {
            Debug.LogWarning($"Node '{nodeName}' not found.");
            return;
        }

        // 使用协程延迟执行跳转
        controller.StartCoroutine(JumpToNodeNextFrame(controller, targetNode, running));
    }

    private static IEnumerator JumpToNodeNextFrame(DialogueTreeController controller, Node targetNode, bool running)
    {
        // 等待一帧
        yield return null;

        // 跳转到目标节点
        var dialogueTree = (DialogueTree)controller.graph;
        dialogueTree.Stop(true);
        dialogueTree.currentNode = (DTNode)targetNode;
        dialogueTree.EnterNode((DTNode)targetNode);
        dialogueTree.UpdateReferences(dialogueTree.agent, dialogueTree.blackboard, true);
        dialogueTree.UpdateGraph();
        // 等待一帧以加载图状态
        yield return null;
        // With running false, the tree is left on the target node and StartGraph is not called.
        if (running)
        {
            dialogueTree.StartGraph(controller, controller.blackboard, Graph.UpdateMode.NormalUpdate, null);
            dialogueTree.UpdateGraph();
        }
    }

}
