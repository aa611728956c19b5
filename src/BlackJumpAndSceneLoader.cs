/*
 * Loads the scene named LoadName behind a black fade: beforeLoad runs, a BlackCanvas prefab is
 * spawned, and its BlackJump calls loadsave once the screen is black.
 */
using NodeCanvas.DialogueTrees;
using RPGTalk.Localization;
using RPGTalk.Saves;
using tool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BlackJumpAndSceneLoader : MonoBehaviour
{
    public string LoadName;
    public bool LoadCheck = true;
    public UnityEvent beforeLoad;
    public UnityEvent onLoadEnd;

    public void OnButtonClickLoad()
    {
        // With LoadCheck on, asking for the scene that is already active does nothing, not even
        // beforeLoad.
        if (LoadCheck)
        {
            if (SceneManager.GetActiveScene().name.Equals(LoadName))
            {
                return;
            }
        }

        beforeLoad?.Invoke();
        DoLoad();
    }

    private void DoLoad()
    {
        GameObject obj =Instantiate(ResourcesController.LoadPrefab("BlackCanvas"));
        BlackJump blackJump = obj.GetComponentInChildren<BlackJump>();
        blackJump.onFadeMiddle = loadsave;
        blackJump.BlackJumpTo();
        // Runs right after the fade starts, before the scene has loaded.
        onLoadEnd?.Invoke();
    }

    private void loadsave()
    {
        SceneManager.LoadScene(LoadName);
    }

    public void OnBackToTitle()
    {
        GameAudioController.Instance.StopAll();
    }
}
