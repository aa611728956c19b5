/*
 * Moves to the next level behind a black fade: once the BlackCanvas prefab's BlackJump reaches
 * full black, ClearSceneData.LoadLevel gets SceneNext and DayName, with no check against the
 * current scene.
 */
using NodeCanvas.DialogueTrees;
using RPGTalk.Localization;
using RPGTalk.Saves;
using UnityEngine;

public class SceneBlackJump : MonoBehaviour
{
    public string SceneNext;
    public string DayName;
    public void DoLoad()
    {
        GameObject obj =Instantiate(ResourcesController.LoadPrefab("BlackCanvas"));
        BlackJump blackJump = obj.GetComponentInChildren<BlackJump>();
        blackJump.onFadeMiddle = JumpTo;
        blackJump.BlackJumpTo();
    }

    private void JumpTo()
    {
        ClearSceneData.LoadLevel(SceneNext,DayName);
    }
}
