/*
 * Waits until LanguageLoader.loaded is true, then starts the dialogue tree on the
 * DialogueChapter-tagged object unless a Load-tagged object exists. Unlike
 * CheckBlackBoardToStartGame, it never reads IsFirstGame.
 */
using System.Collections;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using UnityEngine;

public class StartPlayTag : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        StartCoroutine(StartGame());
    }

    public IEnumerator StartGame()
    {
        // Polls once per frame, so if loaded never becomes true the coroutine never ends.
        while (!LanguageLoader.loaded)
        {
            yield return null;
        }

        if (GameObject.FindWithTag("Load") == null)
        {

            Debug.Log("开始？");
            // A DialogueChapter-tagged object must exist by this point.
            var dialogueTreeController = GameObject.FindWithTag("DialogueChapter").GetComponent<DialogueTreeController>();
            if (dialogueTreeController != null)
            {
                dialogueTreeController.StartDialogue();
                dialogueTreeController.UpdateBehaviour();
            }
        }
    }
}
