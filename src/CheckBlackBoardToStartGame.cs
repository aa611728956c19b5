/*
 * At Start, begins the dialogue tree on the DialogueChapter-tagged object. It does so only when no
 * Load-tagged object exists and that object's Blackboard holds IsFirstGame as true.
 */
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;

public class CheckBlackBoardToStartGame : MonoBehaviour
{
    void Start()
    {
        StartGame();

    }

    public void StartGame()
    {
        if (GameObject.FindWithTag("Load") == null)
        {
            Blackboard blackboard = GameObject.FindWithTag("DialogueChapter")?.GetComponent<Blackboard>();
            // The pattern only matches a bool that is true, so a non-bool or false value skips the
            // start.
            if (blackboard != null && blackboard.GetVariable("IsFirstGame", null).value is bool value1 && value1)
            {
                Debug.Log("开始？");
                // The controller is looked up on the same GameObject as the Blackboard.
                var dialogueTreeController = blackboard.GetComponent<DialogueTreeController>();
                if (dialogueTreeController != null)
                {
                    dialogueTreeController.StartDialogue();
                    dialogueTreeController.UpdateBehaviour();

                }
            }
        }
    }
}
